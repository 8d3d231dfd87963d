/*
 * Runs a two-step sink interaction that only responds while the player stands at one waypoint. The
 * first selection works only if the inventory holds the handle item: it spawns a handle under a
 * mount transform and consumes the item. The second selection turns the water on, plays audio and
 * fades fog onto a mirror. Each step advances the puzzle state and writes it to PersistentData,
 * and Start reads that state back to rebuild the handle, water and fog without replaying
 * subtitles. Highlighting toggles an optional highlight object and reports to GameInstance.
 */
using UnityEngine;
using System.Collections;

using TMPro;

//attach to parent object of the sink handle and the sink items that make the water flow

public class SinkPuzzle : MonoBehaviour, IPuzzle, ISelectable
{
	private PuzzleState _CurrentState;
	[SerializeField] private GameObject _OnHighlightGameObject;
	[SerializeField] private Material _IconHighlightedMaterial;
	[SerializeField] private string _UniqueName = string.Empty;
	
	private GameObject _SinkHandle;
	/// <summary>
	/// Inventory key checked and consumed on insertion; it is separate from the Resources path in
	/// _SinkHandleToSpawnPrefabName.
	/// </summary>
	[SerializeField] private string _SinkHandlePrefabName;
	/// <summary>
	/// Path passed to Resources.Load when the handle is spawned.
	/// </summary>
	[SerializeField] private string _SinkHandleToSpawnPrefabName;
	[SerializeField] private Transform _SinkHandlePosition;
	[SerializeField] private Waypoint _AssociatedWaypoint;
	
	[SerializeField] private FaucetStates _TempFaucet;
	
	[SerializeField] private Transform _CustomSubtitlePosition;
	[SerializeField] private Renderer _MirrorFogRenderer;
	
	[SerializeField] private AudioSource _SinkHandleAudioSource;
	[SerializeField] private AudioSource _WaterRunningAudioSource;
	
	[SerializeField] private TextMeshPro _SubtitleObject;
	
	public void OnSelected()
	{		
		// Selections from any other waypoint are ignored, so every branch below needs the
		// associated waypoint.
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
			if(_CurrentState == PuzzleState.NotStarted)
			{
				// Without the handle item nothing happens and the state stays NotStarted.
				if(Inventory.Instance.HasPrefab(_SinkHandlePrefabName))
				{
					SpawnHandle();
					Inventory.Instance.HandleObjectUsed(_SinkHandlePrefabName);
					_CurrentState = PuzzleState.Started;
					// Saving right after the state change lets Start respawn the handle on the
					// next load.
					PersistentData.Instance.UpdatePuzzle(this);
					// The object is activated here because TryShowCustomSubtitleObject only sets
					// text and fade; its result is ignored, so when another subtitle is up no new
					// text appears.
					_SubtitleObject.gameObject.SetActive(true);
					GameInstance.Instance.Subtitles.TryShowCustomSubtitleObject("SinkHandleInserted0", 3f, _SubtitleObject);
				}
			}
			else if(_CurrentState == PuzzleState.Started)
			{
				DoSinkVisuals();
				_WaterRunningAudioSource.Play();
				_SinkHandleAudioSource.Play();
				_SubtitleObject.gameObject.SetActive(true);
				GameInstance.Instance.Subtitles.TryShowCustomSubtitleObject("SinkTurnedOn", 3, _SubtitleObject);
				// Once Completed, later selections match neither branch and do nothing.
				_CurrentState = PuzzleState.Completed;
				PersistentData.Instance.UpdatePuzzle(this);
			}
		}
	}
	
	/// <summary>
	/// Shared by the live selection and the load path; it sets the faucet and fog, and leaves the
	/// audio to the caller.
	/// </summary>
	public void DoSinkVisuals()
	{
		_TempFaucet.StateOfFaucet = FaucetStates.State.On;
		StartCoroutine(FadeUpFog());
	}
	
	private IEnumerator FadeUpFog()
	{
		yield return new WaitForSeconds(2f);
		
		// After a two-second wait, alpha rises by 0.02 every 0.1 s from 0 until it passes 0.31:
		// about 16 steps (0, 0.02 ... 0.30) over roughly 1.6 s, ending near 0.3 alpha.
		float currentTime = 0f;
		while(currentTime <= 0.31f)
		{
			// Renderer.material gives this renderer its own material instance, so only this mirror
			// is tinted.
			_MirrorFogRenderer.material.SetColor("_Color", new Color(1f, 1f, 1f, currentTime));
			yield return new WaitForSeconds(0.1f);
			currentTime += 0.02f;
		}
	}
	
	/// <summary>
	/// Shows the follow-up inspection subtitle, then removes itself from
	/// HandleSubtitleFinishedShowing, so each subscription fires it once.
	/// </summary>
	public void ShowSecondInspectionSubtitle()
	{
		GameInstance.Instance.Subtitles.TryShowSubtitle("BathroomSinkInspection1", 2f, _CustomSubtitlePosition);
		GameInstance.Instance.HandleSubtitleFinishedShowing -= ShowSecondInspectionSubtitle;
	}
	
	public void WhileSelected()
	{
		
	}
	
	public void OnUnSelected()
	{
		
	}
	
	public void OnHighlighted()
	{
		//it will trigger highlights for all, check current waypoint
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
			GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);
			
			// The highlight object is only shown before completion, but OnUnHighlighted hides it
			// in any state.
			if(_CurrentState != PuzzleState.Completed && _OnHighlightGameObject != null)
			{
				_OnHighlightGameObject.SetActive(true);
			}
		}
	}
	
	public void WhileHighlighted()
	{
		
	}
	
	public void OnUnHighlighted()
	{
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
			if(_OnHighlightGameObject != null)
			{
				_OnHighlightGameObject.SetActive(false);
			}
			
			GameInstance.Instance.HandleInteractorUnHighlighted();
		}
	}
	
	public PuzzleState GetCurrentState()
	{
		return _CurrentState;
	}
	
	public string GetName()
	{
		return _UniqueName;
	}
	
	private void SpawnHandle()
	{
		//look in resources for prefab
		GameObject goToSpawn = (GameObject)Resources.Load(_SinkHandleToSpawnPrefabName);
		
		// If the prefab is missing, nothing spawns and _SinkHandle keeps its previous value.
		if(goToSpawn == null)
		{
			Debug.LogError("Prefab " + _SinkHandleToSpawnPrefabName + " is missing from resources");
			return;
		}
		
		_SinkHandle = Instantiate(goToSpawn);
		
		//attach to sink
		_SinkHandle.transform.parent = _SinkHandlePosition;
		// Reparenting keeps the world position, so the local position is zeroed to snap the handle
		// onto the mount point; rotation is left as spawned.
		_SinkHandle.transform.localPosition = Vector3.zero;
	}
	
	void Start()
	{
		// Restores the saved state rather than starting from NotStarted.
		PuzzleState stateFromData = PersistentData.Instance.GetPuzzleState(this);
		HandlePuzzleStateFromData(stateFromData);
	}
	
	private void HandlePuzzleStateFromData(PuzzleState inPuzzleState)
	{
		// The state is set without UpdatePuzzle, since it came from PersistentData.
		_CurrentState = inPuzzleState;
		
		//if already started, spawn handle
		if(_CurrentState != PuzzleState.NotStarted)
		{
			SpawnHandle();
		}
		
		//if completed, do the sink visuals, and add waterrunning audio
		if(_CurrentState == PuzzleState.Completed)
		{
			// On load only the water audio restarts; the handle sound and subtitles belong to the
			// live selection.
			DoSinkVisuals();
			_WaterRunningAudioSource.Play();
		}
	}
	
	void Update()
	{
		
	}
}

/*
 * Runs a locked door that opens in two steps, with its progress saved through PersistentData as
 * Unstarted, Started or Completed. Start reads the saved state and rebuilds the scene to match it.
 * OnSelected acts only while the player stands at _AssociatedWaypoint. On the first selection, if
 * the key is in the inventory, it uses the key up, puts a copy in the keyhole and moves the state
 * to Started; without the key the handle only rattles. The next selection moves the state to
 * Completed, opens the door and turns on the bathroom scare.
 */
using UnityEngine;

public class BathroomDoorHandle : MonoBehaviour, IPuzzle, ISelectable
{
	#region Editor Properties

	[SerializeField]
	private string					_UniqueName = string.Empty;

	[SerializeField]
	private GameObject				_OnHighlightGameObject;

	[SerializeField]
	private Material				_IconSelectionMaterial;

	[SerializeField]
	private Material				_IconHighlightedMaterial;

	[SerializeField]
	private Transform				_KeyHolePosition;

	[SerializeField]
	private AudioSource				_DoorOpenAudioSource;

	[SerializeField]
	private AudioSource				_DoorHandleRattleAudioSource;

	[SerializeField]
	private AudioClip				_KeyInsertClip;

	[SerializeField]
	private AudioClip				_DoorRattleClip;

	[SerializeField]
	private Transform				_CustomSubtitleLocation;

	[SerializeField]
	private Animation				_DoorOpenAnim;

	[SerializeField]
	private string					_KeyPrefabName;

	[SerializeField]
	private Waypoint				_AssociatedWaypoint;

	[SerializeField]
	private string					_KeyToSpawnPrefabName;

	[SerializeField]
	private AudioSource				_ShoweringLoopSource;

	[SerializeField]
	private GameObject				_BathroomScare;

	#endregion

	#region Private Variables

	/// <summary>
	/// Updated here in memory, then pushed to PersistentData through UpdatePuzzle after every
	/// change, so GetCurrentState and the save file agree.
	/// </summary>
	PuzzleState						_CurrentState;

	#endregion

	#region Unity Callbacks

	void Start()
	{
		// The state is read only once, here, so a change made elsewhere to the saved state is not
		// picked up until the scene starts again.
		PuzzleState state = PersistentData.Instance.GetPuzzleState(this);
		HandlePuzzleStateFromData(state);
	}

	void HandlePuzzleStateFromData(PuzzleState inPuzzleState)
	{
		_CurrentState = inPuzzleState;

		// Unstarted has no case, so the door stays as placed in the scene with no key shown.
		// Completed spawns the key again so it still shows in the keyhole, and plays the open
		// animation without the door sound.
		switch(inPuzzleState)
		{
			case PuzzleState.Started:
				SpawnKey();
				break;

			case PuzzleState.Completed:
				SpawnKey();

				_OnHighlightGameObject.SetActive(false);
				_DoorOpenAnim.Play();
				break;
		}
	}

	#endregion

	#region IPuzzle Implemenation Functions

	public PuzzleState GetCurrentState()
	{
		return _CurrentState;
	}

	#endregion

	#region ISelectable Implemenation Functions
	
	public string GetName()
	{
		return _UniqueName;
	}

    public void OnSelected()
    {
		// A selection from any other waypoint does nothing, so the door can only be worked from
		// its own spot.
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
			switch(_CurrentState)
			{
				case PuzzleState.Completed:
					break;

				case PuzzleState.Started:
					GameInstance.Instance.HandleInteractorHighlighted(_IconSelectionMaterial);
					// The state is set before UpdatePuzzle so that the saved value is Completed.
					_CurrentState = PuzzleState.Completed;
        			PersistentData.Instance.UpdatePuzzle(this);

					_OnHighlightGameObject.SetActive(false);
					_DoorOpenAnim.Play();
					_DoorOpenAudioSource.Play();
                    // Sets the cutoff of the AudioLowPassFilter on the shower loop's GameObject to
                    // 10000 Hz, letting more of its high frequencies through once the door is
                    // open. The filter component has to be there.
                    _ShoweringLoopSource.GetComponent<AudioLowPassFilter>().cutoffFrequency = 10000f;

					_BathroomScare.SetActive(true);
					break;

				case PuzzleState.Unstarted:
					GameInstance.Instance.HandleInteractorHighlighted(_IconSelectionMaterial);
					// The key is spawned before HandleObjectUsed removes it from the inventory,
					// and the state only moves to Started on this branch.
					if(Inventory.Instance.HasPrefab(_KeyPrefabName))
					{
						SpawnKey();
						Inventory.Instance.HandleObjectUsed(_KeyPrefabName);
						_CurrentState = PuzzleState.Started;
        				PersistentData.Instance.UpdatePuzzle(this);
						_DoorHandleRattleAudioSource.clip = _KeyInsertClip;
						_DoorHandleRattleAudioSource.Play();

						GameInstance.Instance.Subtitles.TryShowSubtitle("BathroomDoorOpened", 2.0f, _CustomSubtitleLocation, false);
					}
					else
					{
						_DoorHandleRattleAudioSource.clip = _DoorRattleClip;
						_DoorHandleRattleAudioSource.Play();

						GameInstance.Instance.Subtitles.TryShowSubtitle("BathroomDoorLocked", 2.0f, _CustomSubtitleLocation, false);
					}
					break;
			}			
		}
    }

	void SpawnKey()
	{
		// Resources.Load returns null when nothing is at that path; then only an error is logged,
		// no key appears, and the caller goes on as normal.
		GameObject keyFab = Resources.Load<GameObject>(_KeyToSpawnPrefabName);

		if(keyFab == null)
		{
			Debug.LogError("Prefab " + _KeyToSpawnPrefabName + " is missing from resources");
		}
		else
		{
			GameObject newKey = GameObject.Instantiate(keyFab);
			// Parenting to the keyhole and zeroing the local position puts the key at the keyhole.
			// The prefab's own rotation is kept.
			newKey.transform.parent = _KeyHolePosition;
			newKey.transform.localPosition = Vector3.zero;
		}
	}

    public void WhileSelected()
    {
    }

    public void OnUnSelected()
    {
    }

    public void OnHighlighted()
    {
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
			GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);

            // Once the door is Completed the highlight object stays hidden, matching the
            // SetActive(false) done when it opened.
            if (_CurrentState != PuzzleState.Completed && _OnHighlightGameObject != null)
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
		// Unhighlighting checks the same waypoint as highlighting, so the pair stays matched while
		// the player stays put.
		if(GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
		{
            if (_CurrentState != PuzzleState.Completed && _OnHighlightGameObject != null)
            {
                _OnHighlightGameObject.SetActive(false);
            }			
    		GameInstance.Instance.HandleInteractorUnHighlighted();
		}
    }
    #endregion

}

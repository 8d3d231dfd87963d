/*
 * Slides a rug from one transform to another, only once, and only after the bathroom scare has
 * been seen. Start reads PersistentData to pick one of three setups: before the scare the rug
 * cannot be selected; after it, either the rug is already moved and is snapped to its end, or it
 * is left free to move. A selection made from the required waypoint starts the slide coroutine and
 * marks the rug as moved. When the slide ends, the coroutine tells AddMosiacPiecesFromInventory.
 */
using UnityEngine;
using System.Collections;

public class BathroomRugSlide : MonoBehaviour, ISelectable
{
	#region Editor Properties
	[SerializeField]
	private Transform			_StartLocation;

	[SerializeField]
	private Transform			_EndLocation;

	[SerializeField]
	private GameObject			_HighlightedGameObject;

	[SerializeField]
	private float 				_SlideTime = 1.0f;

	[SerializeField]
	private Collider			_Collider;

	[SerializeField]
	private Transform			_SubtitlePosition;

	[SerializeField]
	private string				_OnMoveSubtitleKey = string.Empty;

	[SerializeField]
	private MosiacPuzzle		_MosiacPuzzle;
	[SerializeField]
	private Waypoint			_WaypointRequirement;
	[SerializeField]
	private AddMosiacPiecesFromInventory	_AddMosiacPieces;
	[SerializeField]
	private AudioSource			_AudioSource;
	[SerializeField]
	private AudioClip			_RugSlide;

	#endregion

	bool						_CanSelect;
	#region Unity Callbacks
	// Use this for initialization
	void Start () 
	{
		// Only the after-scare, not-yet-moved branch sets this to true, so highlighting and
		// selecting stay off in the other two cases.
		_CanSelect = false;
		if(PersistentData.Instance.StoryProgress >= LinearStoryProgress.PostBathroomScare)
		{
			if(PersistentData.Instance.RugMoved)
			{
				// A rug restored as already moved does not call HandleRugMoved here; that call
				// happens only at the end of a live slide.
				transform.position = _EndLocation.position;
				_Collider.enabled = false;
			}
			else
			{
				_CanSelect = true;
			}
		}
		else
		{
			_Collider.enabled = true;
		}
	}
	 
	// Update is called once per frame
	void Update () 
	{
		
	}
	#endregion

	IEnumerator MoveRug() 
	{
		float elapsedTime = 0.0f;
		_AudioSource.clip = _RugSlide;
		_AudioSource.Play();
		while (elapsedTime < _SlideTime) 
		{
			// Ease-out curve: sin(t·π/2) runs 0 to 1 as t runs 0 to 1 over the slide time, so
			// halfway gives about 0.71.
			float param = Mathf.Sin(elapsedTime / _SlideTime * Mathf.PI * 0.5f);
			// Position comes from the start and end transforms each frame, not from the current
			// position, so the path does not drift.
			this.transform.position = Vector3.Lerp(_StartLocation.position, _EndLocation.position, param);
			elapsedTime += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		// Runs once, after the loop ends, so anything hooked to HandleRugMoved waits for the full
		// slide time.
		_AddMosiacPieces.HandleRugMoved();
	}

	#region ISelectable implementation

	public void OnSelected ()
	{
		if(_CanSelect && GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _WaypointRequirement)
		{
			StartCoroutine(MoveRug());
			// Saved as soon as the slide starts, so a scene reload in the middle of the slide
			// brings the rug back at its end position.
			PersistentData.Instance.RugMoved = true;
			_Collider.enabled = false;
			_CanSelect = false;
			_HighlightedGameObject.SetActive(false);
		}
	}
	public void WhileSelected ()
	{
	}
	public void OnUnSelected ()
	{
	}
	public void OnHighlighted ()
	{
		if(_CanSelect && GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _WaypointRequirement)
		{
			_HighlightedGameObject.SetActive(true);
		}
	}
	public void WhileHighlighted ()
	{
	}
	public void OnUnHighlighted ()
	{
		// Hides the highlight with no checks, so it always clears even after the rug has moved.
		_HighlightedGameObject.SetActive(false);
	}
	#endregion
}

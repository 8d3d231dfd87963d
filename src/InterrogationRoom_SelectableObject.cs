/*
 * Moves an object between its resting pose and an inspection pose when the player selects it. A
 * click while Unselected starts TransitionToSelected; Update interpolates position, scale and
 * rotation over _InpectionTransitionTime, then snaps to the inspection transform, enters Selected,
 * hooks into the player's exit action and raises OnTransitionedToSelection. The app button or that
 * exit action starts TransitionToUnselected, which runs the same interpolation back to the pose
 * captured in Start and raises OnTransitionedToUnSelected. Highlight calls show or hide an
 * indicator object and a shared interactor icon.
 */
using System;
using UnityEngine;

public class InterrogationRoom_SelectableObject : MonoBehaviour, IFromSpawner, ISelectable
{
	public enum State
	{
		Unselected,
		TransitionToSelected,
		Selected,
		TransitionToUnselected,
	}

	public Action OnObjectSelected = null;
	public Action OnTransitionedToSelection = null;
	public Action OnTransitionedToUnSelected = null;


    [SerializeField] private Material _IconHighlightedMaterial = null;
    [SerializeField] private GameObject _OnHighlightedGameObject = null;
    [SerializeField] private Transform _CustomSubtitleLocation = null;
    [SerializeField] private float _InpectionTransitionTime = 1.5f;
    [SerializeField] private float _InspectionScale = 1.0f;
    [SerializeField] private Transform _InspectionTransform = null;

    [SerializeField] private AudioClip _OnInspectedAudioClip = null;
    [SerializeField] private AudioClip _OnSetDownAudioClip = null;
    [SerializeField] private AudioClip _OnPageTurnAudioClip = null;
    [SerializeField] private AudioSource _AudioSource = null;

    private float _TransitionStartTime = 0;

    private ObjectStatePrefabSpawner _PrefabSpawner = null;

    private State _CurrentState;

    private bool isSelectionAvailable = true;

    private Vector3 _StartPosition = Vector3.zero;
    private Quaternion _StartRotation = Quaternion.identity;

    private Vector3 _OriginalScale = Vector3.one;

    private Vector3 _InspectionLocation = Vector3.zero;

    private InterrogationRoom_Player _PlayerRef = null;

    /// <summary>
    /// A spawner's subtitle location replaces the serialized one only when it is not null.
    /// </summary>
    public void SetSpawnedFrom(ObjectStatePrefabSpawner inSpawner)
    {
        _PrefabSpawner = inSpawner;
        if (inSpawner.SubtitleLocation != null)
        {
            _CustomSubtitleLocation = inSpawner.SubtitleLocation;
        }
    }

    // Use this for initialization
    void Start ()
    {
		_OriginalScale = transform.localScale;
		_PlayerRef = FindObjectOfType<InterrogationRoom_Player>();
		// The resting pose is captured once here, so a return always goes to where the object
		// stood at Start, even if it was moved afterwards.
		_StartPosition = transform.position;
		_StartRotation = transform.rotation;
	}

    void Update()
    {
        switch (_CurrentState)
        {
            case State.TransitionToSelected:
                {
                    // Fraction of the transition done. 0.75 s into 1.5 s gives 0.5. A transition
                    // time of zero gives infinity or NaN, which fails the check and puts the object
                    // in place at once.
                    float lerpValue = (Time.time - _TransitionStartTime) / _InpectionTransitionTime;
                    if (lerpValue <= 1.0f)
                    {
                        transform.position = Vector3.Lerp(_StartPosition, _InspectionTransform.position, lerpValue);
						transform.localScale = Vector3.Lerp(_OriginalScale, _OriginalScale * _InspectionScale, lerpValue);
						transform.rotation = Quaternion.Slerp(_StartRotation, _InspectionTransform.rotation, lerpValue);
                    }
                    else
                    {
                        // The last interpolated frame can stop short of 1, so the end pose is set
                        // exactly before the state changes.
                        isSelectionAvailable = true;
                        lerpValue = 1.0f;
                        transform.position = _InspectionTransform.position;
                        transform.localScale = _OriginalScale * _InspectionScale;
                        transform.rotation = _InspectionTransform.rotation;
                        _CurrentState = State.Selected;
						// Added here and removed in HandleTryingToExitSelectionItem, so the
						// player's exit action reaches this object only from reaching Selected
						// until its return begins.
						_PlayerRef.HandleTryingToExitSelectionItem += HandleTryingToExitSelectionItem;
						if (OnTransitionedToSelection != null )
						{
							OnTransitionedToSelection.Invoke();
						}
                    }
                }
                break;

            case State.TransitionToUnselected:
                {
                    // Same timing as the way in, run from the inspection pose back to the resting
                    // pose; at 0.75 s of 1.5 s the object is halfway back.
                    float lerpValue = (Time.time - _TransitionStartTime) / _InpectionTransitionTime;
                    if (lerpValue <= 1.0f)
                    {
                        transform.position = Vector3.Lerp(_InspectionTransform.position, _StartPosition, lerpValue);
                        transform.localScale = Vector3.Lerp(_OriginalScale * _InspectionScale, _OriginalScale, lerpValue);
                        transform.rotation = Quaternion.Slerp(_InspectionTransform.rotation, _StartRotation, lerpValue);
                    }
                    else
                    {
                        isSelectionAvailable = true;
                        lerpValue = 1.0f;
                        transform.position = _StartPosition;
                        transform.localScale = _OriginalScale;
                        transform.rotation = _StartRotation;
                        _CurrentState = State.Unselected;
                        if (OnTransitionedToUnSelected != null)
                        {
                            OnTransitionedToUnSelected.Invoke();
                        }
                    }
                }
                break;
            case State.Selected:
                // The controller's app button starts the return.
                if (GvrController.AppButtonDown)
                {
                    HandleTryingToExitSelectionItem();
                }
                break;
        }
    }

	/// <summary>
	/// Unsubscribes first, then restarts the timer so the return interpolation begins from zero;
	/// reached from the app button or the player's exit action.
	/// </summary>
	public void HandleTryingToExitSelectionItem()
	{
		_PlayerRef.HandleTryingToExitSelectionItem -= HandleTryingToExitSelectionItem;
		_CurrentState = State.TransitionToUnselected;
		_TransitionStartTime = Time.time;
	}

    /// <summary>
    /// Only an Unselected object reacts; clicks during a transition or while inspected are ignored.
    /// </summary>
    public void OnSelected()
    {
        if (isSelectionAvailable)
        {
            switch (_CurrentState)
            {
                case State.Unselected:
                {
                    if (_OnHighlightedGameObject != null)
                    {
                        _OnHighlightedGameObject.SetActive(false);
                    }

                    _CurrentState = State.TransitionToSelected;

                    if (OnObjectSelected != null)
                    {
                        OnObjectSelected.Invoke();
                    }

                    // Puts the player into Selection state before the move begins, storing its
                    // prior state for the exit.
                    _PlayerRef.HandleObjectSelected();

                    _TransitionStartTime = Time.time;
                }
                break;
            }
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
        if (_IconHighlightedMaterial != null)
        {
            GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);
        }

        // The indicator is shown only while the object rests, so hovering over an inspected object
        // does not show it.
        if (_CurrentState == State.Unselected && _OnHighlightedGameObject != null)
        {
            _OnHighlightedGameObject.SetActive(true);
        }
    }

    public void WhileHighlighted()
    {
    }

    public void OnUnHighlighted()
    {
        if (_IconHighlightedMaterial != null)
        {
            GameInstance.Instance.HandleInteractorUnHighlighted();
        }

        // Hidden in any state, so moving the ray off always clears the indicator.
        if (_OnHighlightedGameObject != null)
        {
            _OnHighlightedGameObject.SetActive(false);
        }
    }
    public State CurrentState { get { return _CurrentState; } }
}

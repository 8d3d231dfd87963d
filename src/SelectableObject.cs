/*
 * Moves an inspectable object from its resting spot to an inspection point and back, using a state
 * machine that Update runs each frame. When its guards pass, OnSelected starts the clock, enters
 * TransitioningToUse and claims GameInstance's selected slot. Update then interpolates position,
 * scale and sometimes rotation over _TransitionTime and settles in InUse or InSecondaryUse. While
 * in use, swipes turn the object in 90-degree steps, inspectors can take it to a child rotation
 * and back, and completed puzzles can carry it to a secondary rotation. GameInstance's
 * leaving-examined event starts the return trip, and that handler is added on selection and
 * removed at origin.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Hooks for highlight and selection changes; SelectableObject, SelectableStationaryObject and
/// SimpleOpenCloseSelectable all leave WhileHighlighted, WhileSelected and OnUnSelected empty.
/// </summary>
public interface ISelectable
{
    void OnHighlighted();
    void WhileHighlighted();
    void OnUnHighlighted();
    void OnSelected();
    void WhileSelected();
    void OnUnSelected();

}

public class SelectableObject : MonoBehaviour, ISelectable
{
    /// <summary>
    /// Phases of the Update state machine. AtOrigin is the only state in which OnSelected and
    /// OnHighlighted act. The Transition and Transitioning states interpolate by (Time.time -
    /// _TransitionStartTime) / _TransitionTime and change state once that reaches 1;
    /// TransitioningToOriginalRotation does so through its event handler.
    /// </summary>
    public enum State
    {
        AtOrigin,
        TransitioningToUse,
        InUse,
        TransitionToChildObjectInUse,
        ChildObjectInUse,
        TransitionToSecondaryUse,
        InSecondaryUse,
        TransitioningToOrigin,
        TransitioningToOriginalRotation
    }

    /// <summary>
    /// Snapshot of the object's name, state and secondary flag. JsonUtility writes its public
    /// fields, so the state enum comes out as its integer value; for example, InUse becomes 2.
    /// </summary>
    [System.Serializable]
    public class SerializableSelectableObject
    {
        public bool IsInSecondaryState;
        public SelectableObject.State State;
        public string Name;

        public SerializableSelectableObject(SelectableObject inObject)
        {
            Name = inObject._UniqueName;
            State = inObject.CurrentState;
            IsInSecondaryState = inObject.IsInSecondaryState;
        }

        public string ToJSON()
        {
            return JsonUtility.ToJson(this);
        }
    }

    /// <summary>
    /// Each GameObject here is searched for an ILerpReciever, which receives the progress t on the
    /// way out and 1 - t on the way back, so it can animate in step with the object.
    /// </summary>
    [SerializeField] private List<GameObject> _TransitionObjects = new List<GameObject>();
    [SerializeField] private float _TransitionTime = 1.0f;
    [SerializeField] private Vector3 _TransitionOffset = Vector3.zero;
    [SerializeField] private bool _CanRotateWhenInUse = true;
    [SerializeField] private bool _TransitionToSecondaryUseOnPuzzleCompletion = true;
    [SerializeField] private Vector3 _SecondaryObjectRotation = Vector3.zero;
    /// <summary>
    /// Disabled in Start, enabled once the object reaches InUse or InSecondaryUse, and disabled
    /// again when the return trip begins.
    /// </summary>
    [SerializeField] private List<Collider> _InteractorColliders = new List<Collider>();
    /// <summary>
    /// Turned off when the object arrives in use, and back on once it has settled at origin.
    /// </summary>
    [SerializeField] private List<Collider> _OnInUseCollidersToDisable = new List<Collider>();
    [SerializeField] private Transform _CustomInteractionCursorTransform = null;
    [SerializeField] private Transform _CustomInteractionTransform = null;
    [SerializeField] private Transform _CustomSubtitlePosition = null;
    [SerializeField] private TextMeshPro _CustomSubtitleObject = null;
    [SerializeField] private List<GameObject> _OnObjectInteractors = new List<GameObject>();
    /// <summary>
    /// Each must carry an IPuzzle component; when every one reports Completed while the object is
    /// InUse, the puzzles-completed event fires.
    /// </summary>
    [SerializeField] private List<GameObject> _PuzzlesForSecondaryStateTransition = new List<GameObject>();
    [SerializeField] private LookAt _InUseLookAtComponent = null;
    [SerializeField] private string _UniqueName;
    [SerializeField] private Vector3 _OriginalRotation = Vector3.zero;
    [SerializeField] private Waypoint _AssociatedWaypoint = null;
    [SerializeField] private Transform _OriginalLocation = null;
    [SerializeField] private GameObject _OnHighlightedInWorldObject = null;
    /// <summary>
    /// Multiplies the scale at the inspection point. The base is the scale captured at selection
    /// when _UseOriginalScaleOnInspection is set, and unit scale otherwise; for example, factor 2
    /// with an original scale of 0.5 ends at 1 with the flag and at 2 without it.
    /// </summary>
    [SerializeField] private float _InUseScaleFactor = 1.0f;
    [SerializeField] private bool _UseOriginalScaleOnInspection = false;
    [SerializeField] private bool _CanExitUsingAppButton = true;
    [SerializeField] private AudioSource _SelectionAudioSource = null;
    [SerializeField] private AudioClip _OnSelectAudioClip = null;
    [SerializeField] private AudioClip _SetDownAudioClip = null;
    /// <summary>
    /// Turned off on arrival in InSecondaryUse and back on when the return trip starts.
    /// </summary>
    [SerializeField] private List<Collider> _SecondaryUseCollidersToDisable = new List<Collider>();
    [SerializeField] private string _OnInspectionSubtitleKey = string.Empty;
    [SerializeField] private string _OnPuzzlesCompletedSubtitleKey = string.Empty;

    /// <summary>
    /// World rotation saved before a rotation transition or the return trip; it is the start of
    /// those slerps and the target when coming back from a child inspector.
    /// </summary>
    private Quaternion _LastInteractionRotation = Quaternion.identity;
    private Vector3 _InteractionRotation = Vector3.zero;
    private Vector3 _ChildObjectRotation = Vector3.zero;
    private List<SelectableInteractor> _ChildSelectableInteractors = new List<SelectableInteractor>();
    private List<IPuzzle> _PuzzleForSecondaryInterfaces = new List<IPuzzle>();
    /// <summary>
    /// Included in the snapshot. Once the InSecondaryUse state sets it, it stays set, so later
    /// selections fly in with the secondary rotation and settle straight into InSecondaryUse.
    /// </summary>
    public bool IsInSecondaryState = false;
    /// <summary>
    /// True while a swipe rotation or an inspector-return rotation coroutine runs; swipes are
    /// ignored until the coroutine clears it.
    /// </summary>
    private bool _IsRotating;
    private float _TransitionStartTime = 0.0f;
    private State _State = State.AtOrigin;
    /// <summary>
    /// State that HandleObjectReturnedToOriginalRotation restores once
    /// TransitioningToOriginalRotation finishes.
    /// </summary>
    private State _PostRotationState = State.AtOrigin;
    private SelectableInspector _CurrentlySelectedInspector = null;
    private Vector3 _OriginalScale = Vector3.one;
    /// <summary>
    /// Set by TransitionToChildObjectNoRotate so that the next HandleLeavingObjectInspector skips
    /// restoring the rotation; it is cleared there.
    /// </summary>
    private bool _ClockHack;
    /// <summary>
    /// Yaw in degrees that swipe rotations step from. It is reset from the interaction rotation on
    /// selection, from the actual local yaw on arrival, and from _OriginalRotation after
    /// TransitioningToOriginalRotation.
    /// </summary>
    private float _LocalRot;

    // Use this for initialization
    public void Start()
    {
        // Interactor colliders stay off until the object is in use, so they take no hits while it
        // rests.
        foreach (Collider collider in _InteractorColliders)
        {
            collider.enabled = false;
        }

        // Clearing first means a repeated Start does not double the list; each interactor is
        // linked back to this object through ParentObject.
        _ChildSelectableInteractors.Clear();
        foreach (GameObject objectInteractor in _OnObjectInteractors)
        {
            SelectableInteractor interactor = objectInteractor.GetComponent(typeof(SelectableInteractor)) as SelectableInteractor;
            if (interactor == null)
            {
                Debug.LogError("Looking for a game object with a SelectableInteractor on it. " + objectInteractor.name + " doesn't have one.");
            }

            interactor.ParentObject = this;
            _ChildSelectableInteractors.Add(interactor);
        }

        _PuzzleForSecondaryInterfaces.Clear();
        foreach (GameObject puzzleForSecondaryInterface in _PuzzlesForSecondaryStateTransition)
        {
            IPuzzle puzzleInterface = puzzleForSecondaryInterface.GetComponent(typeof(IPuzzle)) as IPuzzle;
            if (puzzleInterface == null)
            {
                Debug.LogError("Transition puzzle objects must implement IPuzzle interface " + puzzleForSecondaryInterface.name + " does not");
            }

            _PuzzleForSecondaryInterfaces.Add(puzzleInterface);
        }

        // The swipe handler is only subscribed when rotation is allowed, and OnControllerSwipe
        // checks the flag again.
        if (_CanRotateWhenInUse)
        {
            GameInstance.Instance.ControllerSwipeEvent += OnControllerSwipe;
        }

        if (_CustomSubtitleObject != null)
        {
            _CustomSubtitleObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slerps the local rotation between two explicit Euler angles over inTime seconds, one step
    /// per frame, then clears _IsRotating so the next swipe is accepted.
    /// </summary>
    public IEnumerator RotateToFrom(Vector3 inOldRotation, Vector3 inNewRotation, float inTime)
    {
        Quaternion fromRot = Quaternion.Euler(inOldRotation);
        Quaternion toRot = Quaternion.Euler(inNewRotation);
        float elapsedTime = 0.0f;
        while (elapsedTime < inTime)
        {
            transform.localRotation = Quaternion.Slerp(fromRot, toRot, elapsedTime / inTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        Debug.Log("Rotating is false and localRot = " + _LocalRot);
        _IsRotating = false;
    }

    /// <summary>
    /// Like RotateToFrom, but starts from the current local rotation; HandleLeavingObjectInspector
    /// uses it to restore the pre-inspector rotation in 0.33 s.
    /// </summary>
    public IEnumerator RotateTo(Vector3 inNewRotation, float inTime)
    {
        Quaternion fromRot = transform.localRotation;
        Quaternion toRot = Quaternion.Euler(inNewRotation);
        float elapsedTime = 0.0f;
        while (elapsedTime < inTime)
        {
            transform.localRotation = Quaternion.Slerp(fromRot, toRot, elapsedTime / inTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        _IsRotating = false;
    }

    

    /// <summary>
    /// Acts only in InUse with no rotation running, turning in 90-degree yaw steps around a fixed
    /// -90 pitch. A negative swipe from 0 gives -90, wrapped to 270, and slerps from (-90, 360, 0)
    /// to (-90, 270, 0). A positive swipe from 360 gives 450, wrapped to 90, and slerps from (-90,
    /// 0, 0) to (-90, 90, 0).
    /// </summary>
    public void OnControllerSwipe(SwipeType inSwipeType)
    {
        if (_State == State.InUse)
        {
            if (_CanRotateWhenInUse && !_IsRotating)
            {
                _IsRotating = true;
                Debug.Log(_LocalRot);
                switch (inSwipeType)
                {
                        case SwipeType.HorizontalNegative:
                        _LocalRot -= 90.0f;
                        if (_LocalRot < 0)
                        {
                            _LocalRot = 270.0f;
                        }
                        Debug.Log(_LocalRot);
                        StartCoroutine(RotateToFrom(new Vector3(-90, _LocalRot + 90, 0), new Vector3(-90, _LocalRot, 0), 0.66f));
                        break;
                    case SwipeType.HorizontalPositive:
                        _LocalRot += 90.0f;
                        if (_LocalRot > 360)
                        {
                            _LocalRot = 90.0f;
                        }
                        StartCoroutine(RotateToFrom(new Vector3(-90, _LocalRot - 90, 0), new Vector3( -90, _LocalRot, 0 ), 0.66f));
                        break;
                }
            }
        }
    }

    public void OnSelected()
    {
        // Selection proceeds only when the player stands at this object's waypoint, the object
        // rests at origin, no other object is selected and no inventory item is being inspected;
        // OnHighlighted uses the same checks.
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint)
        {
            return;
        }

        if (_State != State.AtOrigin)
        {
            return;
        }

        if (GameInstance.Instance.CurrenlySelectedObject != null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(GameInstance.Instance.CurrentlyInspectedInventoryItem))
        {
            return;
        }

        _TransitionStartTime = Time.time;
        if (_CustomInteractionTransform != null)
        {
            // Without a custom interaction transform, _InteractionRotation keeps its previous
            // value, which is zero at first.
            _InteractionRotation = _CustomInteractionTransform.localRotation.eulerAngles;
        }

        _LocalRot = _InteractionRotation.y;
        if (_OnHighlightedInWorldObject != null)
        {
            _OnHighlightedInWorldObject.SetActive(false);
        }
        // The scale is captured now so the trips out and back can use it as their base when
        // _UseOriginalScaleOnInspection is set.
        _OriginalScale = transform.localScale;
        _State = State.TransitioningToUse;
        // Claiming the global selected slot makes the guards above reject other objects until
        // HandleLeavingObjectExamined clears it.
        GameInstance.Instance.CurrenlySelectedObject = this;
        if (GameInstance.Instance.HandleObjectBeingExamined != null)
        {
            GameInstance.Instance.HandleObjectBeingExamined(UniqueName);
        }
        
        if (_OnInspectionSubtitleKey != string.Empty)
        {
           GameInstance.Instance.Subtitles.TryShowSubtitle(_OnInspectionSubtitleKey, 2.0f, _CustomSubtitlePosition);
        }
        if (_SelectionAudioSource != null && _OnSelectAudioClip != null)
        {
            _SelectionAudioSource.clip = _OnSelectAudioClip;
            _SelectionAudioSource.Play();
        }

        // Added once per selection and removed in Update when the object reaches origin, so the
        // handler does not pile up across selections.
        GameInstance.Instance.HandleLeavingObjectExamined += HandleLeavingObjectExamined;
    }

    // If we want to restore anything that one would normally only get when entering and leaving an object via "HandleLeavingObjectInspector"
    // this should be the best place for that, because it will always happen
    private void HandleLeavingObjectExamined(string InSelectableObjectName)
    {
        // Capturing the current rotation and restarting the clock gives TransitioningToOrigin its
        // start point, whichever in-use state the object was in.
        GameInstance.Instance.CurrenlySelectedObject = null;
        _LastInteractionRotation = transform.rotation;
        _TransitionStartTime = Time.time;
        _State = State.TransitioningToOrigin;
        foreach (Collider collider in _SecondaryUseCollidersToDisable)
        {
            collider.enabled = true;
        }
        foreach (Collider collider in _InteractorColliders)
        {
            collider.enabled = false;
        }
    }

    //if we want to do anything that is specific to leaving an inspector or child object, this should be the spot
    //no guarantees that this will happen. This function will not be called if you go direct from an Inspector to a different object
    //use HandleLeavingObjectExamined for bookkeeping that needs to happen no matter what.
    private void HandleLeavingObjectInspector()
    {
        // Back in InUse, the object slerps from its child rotation to the rotation saved in
        // HandleInspectorSelected, blocks swipes through _IsRotating until that finishes, and
        // reactivates the inspector it deactivated.
        _State = State.InUse;
        if (!_ClockHack)
        {
            StartCoroutine(RotateTo(_LastInteractionRotation.eulerAngles, 0.33f));
            _IsRotating = true;
            if (_CurrentlySelectedInspector != null)
            {
                _CurrentlySelectedInspector.Activate();
                _CurrentlySelectedInspector = null;
            }
        }
        else
        {
            _ClockHack = false;
        }
        // This pairs with the single subscription made on each entry to ChildObjectInUse.
        GameInstance.Instance.HandleLeavingObjectInspector -= HandleLeavingObjectInspector;
    }

    public void WhileSelected()
    {
    }

    public void OnUnSelected()
    {
    }

    public void OnHighlighted()
    {
        // With no highlight object there is nothing to show, so the remaining guards are skipped.
        if (_OnHighlightedInWorldObject == null)
        {
            return;
        }

        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint)
        {
            return;
        }

        if (_State != State.AtOrigin)
        {
            return;
        }

        if (GameInstance.Instance.CurrenlySelectedObject != null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(GameInstance.Instance.CurrentlyInspectedInventoryItem))
        {
            return;
        }

        _OnHighlightedInWorldObject.SetActive(true);
    }

    public void WhileHighlighted()
    {
        
    }

    public void OnUnHighlighted()
    {
        if (_OnHighlightedInWorldObject == null)
        {
            return;
        }

        // The highlight is left alone once the object has left origin, because OnSelected already
        // hid it.
        if (_State != State.AtOrigin)
        {
            return;
        }

        _OnHighlightedInWorldObject.SetActive(false);
    }

    private void OnTransitionToUseCompleted()
    {
    }

    private void OnTransitionToOriginCompleted()
    {
    }

    //This funky piece of code was needed to make it so that the change from child object rotation didn't create an undesired undo of the object rotation
    //when pressing the app button. Simply put: if you go from an in-use object to a child object and press the app button, I want you to exit the
    //child object but retain the object rotation.  This function can be thought of as "jump, but clear the rotation transition request"
    public void TransitionToChildObjectNoRotate()
    {
        // Only acts from InUse; in any other state nothing changes.
        if (_State == State.InUse)
        {
            _State = State.ChildObjectInUse;
            GameInstance.Instance.HandleLeavingObjectInspector += HandleLeavingObjectInspector;
            _ClockHack = true;
        }
    }

    public void HandleInspectorSelected(SelectableInspector inInspector, Vector3 inRotation)
    {
        // Ignored unless InUse. It saves the world rotation so HandleLeavingObjectInspector can
        // return to it; Update then slerps toward inRotation and subscribes to the
        // leaving-inspector event only on arrival.
        if (_State == State.InUse)
        {
            _State = State.TransitionToChildObjectInUse;
            _LastInteractionRotation = transform.rotation;
            _TransitionStartTime = Time.time;
            _ChildObjectRotation = inRotation;
            _CurrentlySelectedInspector = inInspector;

            if (_CurrentlySelectedInspector != null)
            {
                _CurrentlySelectedInspector.DeActivate();
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // In each transition, t is elapsed seconds over _TransitionTime; for example, with 1.5 s,
        // 0.75 s in gives 0.5. Unity's Lerp and Slerp clamp t, so frames past the end hold the
        // final pose.
        switch (_State)
        {
            case State.TransitioningToUse:
                {
                    float t = (Time.time - _TransitionStartTime) / _TransitionTime;
                    // Both ends are read every frame, so the target follows the interaction
                    // location if it moves.
                    transform.position = Vector3.Lerp(_OriginalLocation.position, InteractionLocation + _TransitionOffset, t);

                    if (_UseOriginalScaleOnInspection)
                    {
                        transform.localScale = Vector3.Lerp(_OriginalScale, _OriginalScale * _InUseScaleFactor, t);
                    }
                    else
                    {
                        transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * _InUseScaleFactor, t);
                    }

                    // With free rotation disallowed, the object eases to the fixed interaction
                    // rotation; in secondary state, to the secondary rotation in world space;
                    // otherwise it keeps its rotation.
                    if (!_CanRotateWhenInUse)
                    {
                        transform.localRotation = Quaternion.Slerp(Quaternion.Euler(_OriginalRotation), Quaternion.Euler(_InteractionRotation), t);
                    }
                    else if (IsInSecondaryState)
                    {
                        transform.rotation = Quaternion.Slerp(Quaternion.Euler(_OriginalRotation), Quaternion.Euler(_SecondaryObjectRotation), t);
                    }

                    if (_InUseLookAtComponent != null)
                    {
                        _InUseLookAtComponent.enabled = true;
                    }

                    // On arrival, swipe yaw starts from the actual local yaw and the colliders
                    // swap: interactor colliders go on, in-use blockers go off, and the secondary
                    // ones go off in secondary state.
                    if (t >= 1.0f)
                    {
                        // Setting t to exactly 1 gives the lerp receivers below the final value.
                        t = 1.0f;
                        _LocalRot = transform.localRotation.eulerAngles.y;
                        _State = IsInSecondaryState ? State.InSecondaryUse : State.InUse;

                        if (IsInSecondaryState)
                        {
                            foreach (Collider collider in _SecondaryUseCollidersToDisable)
                            {
                                collider.enabled = false;
                            }
                        }

                        OnTransitionToUseCompleted();
                        foreach (Collider collider in _InteractorColliders)
                        {
                            collider.enabled = true;
                        }
                        foreach (Collider collider in _OnInUseCollidersToDisable)
                        {
                            collider.enabled = false;
                        }
                    }

                    foreach (GameObject gameObject in _TransitionObjects)
                    {
                        ILerpReciever lerpReciever = gameObject.GetComponent(typeof(ILerpReciever)) as ILerpReciever;
                        if (lerpReciever != null)
                        {
                            lerpReciever.HandleLerp(t);
                        }
                    }

                    break;
                }
            case State.InUse:
                // The app button only exits when that is allowed and no inventory item is open;
                // the set-down sound plays before the player is asked to exit.
                if (GvrController.AppButtonDown)
                {
                    if (_CanExitUsingAppButton && string.IsNullOrEmpty(GameInstance.Instance.CurrentlyInspectedInventoryItem))
                    {
                        if (_SelectionAudioSource != null && _SetDownAudioClip!= null)
                        {
                            _SelectionAudioSource.clip = _SetDownAudioClip;
                            _SelectionAudioSource.Play();
                        }
                        GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
                    }
                }
                // Runs on every InUse frame; CheckForPuzzlesCompleted decides when the object
                // leaves this state.
                CheckForPuzzlesCompleted();
                break;
            case State.TransitionToChildObjectInUse:
                {
                    float t = (Time.time - _TransitionStartTime) / _TransitionTime;
                    Quaternion endRotation = Quaternion.Euler(_ChildObjectRotation);
                    transform.rotation = Quaternion.Slerp(_LastInteractionRotation, endRotation, t);

                    if (t >= 1.0f)
                    {
                        t = 1.0f;
                        _State = State.ChildObjectInUse;
                        // The subscription happens only on arrival, so leaving the inspector
                        // mid-transition does not reach HandleLeavingObjectInspector.
                        GameInstance.Instance.HandleLeavingObjectInspector += HandleLeavingObjectInspector;
                    }
                }
                break;
            case State.ChildObjectInUse:
                if (GvrController.AppButtonDown)
                {
                    if (_CanExitUsingAppButton && string.IsNullOrEmpty(GameInstance.Instance.CurrentlyInspectedInventoryItem))
                    {
                        GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
                    }
                }
                break;
            case State.TransitionToSecondaryUse:
                {
                    float t = (Time.time - _TransitionStartTime) / _TransitionTime;
                    Quaternion endRotation = Quaternion.Euler(_SecondaryObjectRotation);
                    transform.rotation = Quaternion.Slerp(_LastInteractionRotation, endRotation, t);

                    if (t >= 1.0f)
                    {
                        t = 1.0f;
                        _State = State.InSecondaryUse;

                        foreach (Collider collider in _SecondaryUseCollidersToDisable)
                        {
                            collider.enabled = false;
                        }
                    }
                }
                break;
            case State.InSecondaryUse:
                if (GvrController.AppButtonDown)
                {
                    if (_CanExitUsingAppButton && string.IsNullOrEmpty(GameInstance.Instance.CurrentlyInspectedInventoryItem))
                    {
                        GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
                    }
                }
                // Set every frame here, which is what makes the secondary state persist for later
                // selections.
                IsInSecondaryState = true;

                break;
            case State.TransitioningToOrigin:
                {

                    if (_InUseLookAtComponent != null)
                    {
                        _InUseLookAtComponent.enabled = false;
                    }

                    float t = (Time.time - _TransitionStartTime) / _TransitionTime;
                    // These are the outbound endpoints reversed; rotation returns to the world
                    // rotation of _OriginalLocation, not to _OriginalRotation.
                    transform.position = Vector3.Lerp(InteractionLocation + _TransitionOffset, _OriginalLocation.position, t);
                    transform.rotation = Quaternion.Slerp(_LastInteractionRotation, _OriginalLocation.rotation, t);

                    if (_UseOriginalScaleOnInspection)
                    {
                        transform.localScale = Vector3.Lerp(_OriginalScale * _InUseScaleFactor, _OriginalScale, t);
                    }
                    else
                    {
                        transform.localScale = Vector3.Lerp(Vector3.one * _InUseScaleFactor, Vector3.one, t);
                    }

                    if (t >= 1.0f)
                    {
                        t = 1.0f;
                        OnTransitionToOriginCompleted();
                        
                        foreach (Collider collider in _OnInUseCollidersToDisable)
                        {
                            collider.enabled = true;
                        }

                        if (GameInstance.Instance.HandleObjectTransitionToOrigin != null)
                        {
                            GameInstance.Instance.HandleObjectTransitionToOrigin(UniqueName);
                        }

                        // Removing the handler here closes the subscription made in OnSelected.
                        GameInstance.Instance.HandleLeavingObjectExamined -= HandleLeavingObjectExamined;

                        _State = State.AtOrigin;
                        _IsRotating = false;
                    }

                    foreach (GameObject gameObject in _TransitionObjects)
                    {
                        ILerpReciever lerpReciever = gameObject.GetComponent(typeof(ILerpReciever)) as ILerpReciever;
                        if (lerpReciever != null)
                        {
                            // Receivers get 1 - t, so they run their outbound animation backwards.
                            lerpReciever.HandleLerp(1.0f - t);
                        }
                    }

                    break;
                }
            case State.TransitioningToOriginalRotation:
                {
                    float t = (Time.time - _TransitionStartTime) / _TransitionTime;
                    Quaternion endRotation = Quaternion.Euler(_OriginalRotation);
                    transform.rotation = Quaternion.Slerp(_LastInteractionRotation, endRotation, t);

                    // Completion raises GameInstance's event; the handler subscribed in
                    // TransitionToOriginalRotation restores _PostRotationState and unsubscribes
                    // during that call, which moves the object out of this state.
                    if (t >= 1.0f)
                    {
                        _LocalRot = _OriginalRotation.y;
                        if (GameInstance.Instance.HandleObjectReturnedToOriginalRotation != null)
                        {
                            GameInstance.Instance.HandleObjectReturnedToOriginalRotation();
                        }
                    }
                }
                break;
        }
    }

    public bool AllPuzzlesCompleted
    {
        get
        {
            // Stops at the first puzzle that is not Completed; an empty list yields true, which is
            // why CheckForPuzzlesCompleted checks Count first.
            bool allPuzzlesCompleted = true;
            foreach (IPuzzle puzzleInterface in _PuzzleForSecondaryInterfaces)
            {
                PuzzleState currentState = puzzleInterface.GetCurrentState();
                if (currentState != PuzzleState.Completed)
                {
                    allPuzzlesCompleted = false;
                    break;
                }
            }

            return allPuzzlesCompleted;
        }
    }

    public void CheckForPuzzlesCompleted()
    {
        if (_PuzzleForSecondaryInterfaces.Count > 0)
        {
            // Pressing N also counts as completion. Switching to TransitionToSecondaryUse leaves
            // InUse and stops repeat firing; with that option off, the object stays InUse and the
            // event fires on each frame the condition holds.
            if (AllPuzzlesCompleted || Input.GetKeyDown(KeyCode.N))
            {
                if (GameInstance.Instance.HandlePuzzlesCompleted != null)
                {
                    GameInstance.Instance.HandlePuzzlesCompleted(UniqueName);
                }
                if (_TransitionToSecondaryUseOnPuzzleCompletion)
                {
                    _LastInteractionRotation = transform.rotation;
                    _State = State.TransitionToSecondaryUse;
                    _TransitionStartTime = Time.time;
                }
            }
        }
    }

    /// <summary>
    /// Starts a slerp from the current world rotation to _OriginalRotation; the temporary
    /// subscription moves the object to inPostRotationState when the completion event fires.
    /// </summary>
    public void TransitionToOriginalRotation(State inPostRotationState)
    {
        _TransitionStartTime = Time.time;
        _LastInteractionRotation = transform.rotation;
        _PostRotationState = inPostRotationState;
        GameInstance.Instance.HandleObjectReturnedToOriginalRotation += HandleObjectReturnedToOriginalRotation;
        _State = State.TransitioningToOriginalRotation;
    }

    #region EVENT_HANDLERS

    private void HandleObjectReturnedToOriginalRotation()
    {
        _State = _PostRotationState;
        GameInstance.Instance.HandleObjectReturnedToOriginalRotation -= HandleObjectReturnedToOriginalRotation;
    }
    #endregion EVENT_HANDLERS

    #region PUBLIC_INTERFACE
    public Vector3 InteractionCursorLocation
    {
        get
        {
            // The cursor point falls back to the interaction point when no custom transform is
            // set.
            return _CustomInteractionCursorTransform != null ? _CustomInteractionCursorTransform.position : InteractionLocation;
        }
    }

    public Vector3 InteractionLocation
    {
        get
        {
            // Without a custom transform, the object goes to the current player's inspection
            // point, which is read fresh on each access.
            return _CustomInteractionTransform != null ? _CustomInteractionTransform.position : GameInstance.Instance.CurrentPlayer.InspectionPoint.position;
        }
    }

    public Transform CustomSubtitlePosition
    {
        get
        {
            return _CustomSubtitlePosition;
        }
    }

    public string UniqueName
    {
        get
        {
            return _UniqueName;
        }
    }

    public State CurrentState
    {
        get
        {
            return _State;
        }
    }

    
    #endregion PUBLIC_INTERFACE
}

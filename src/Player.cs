/*
 * Drives the player through a small state machine in which Update dispatches on CurrentState to
 * moving between waypoints, aiming at selectable objects, puzzle or object inspection, and the
 * inventory room. GameInstance events registered in Start begin moves and switch states, while
 * PreviousState records where to return when the inventory or an inspection closes. Whichever of
 * the flashlight, puzzle interactor or inventory interactor is active supplies the selection ray
 * through RayGiver, so state switches toggle those objects and swap RayGiver. Arriving at a
 * waypoint saves its name through PersistentData, and Start uses that name to place the player on
 * the next run.
 */
using UnityEngine;
using UnityEngine.VR;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Moves start only from Stationary, and Moving ignores selection input until arrival.
    /// </summary>
    public enum State
    {
        Stationary,
        Moving,
        Inventory,
        Puzzle,
        InspectingObject
    }

    public State CurrentState { get; private set; }
    /// <summary>
    /// Set on entering the inventory or an inventory-item inspection, and read on leaving to pick
    /// which tools to restore.
    /// </summary>
    public State PreviousState { get; private set; }

    [SerializeField]
    private AudioClip _Ambience;

    [SerializeField]
    private SubtitleManager _SubtitleManager;

    [SerializeField]
    private Waypoint _StartWaypoint;
    [SerializeField]
    private Transform _InspectionPoint;
    [SerializeField]
    private Transform _InventoryItemInspectionPoint;
    [SerializeField]
    private Transform _InspectionBlackoutSphereSpawnTransform;
    [SerializeField]
    private GameObject _InspectionBlackoutSpherePrefab;
    [SerializeField]
    private GameObject _Flashlight;
    [SerializeField]
    private GameObject _PuzzleInteractor;
    [SerializeField]
    private GameObject _PuzzleInteractorCursor;
    [SerializeField]
    private GameObject _InventoryInteractor;
    [SerializeField]
    private MeshRenderer _PuzzleCursorRender;
    [SerializeField]
    private Material _DefaultPuzzleCursorMaterial;
    [SerializeField]
    private Material _ExitPuzzleCursorMaterial;
    [SerializeField]
    private Transform _InventorySpawnPoint;
    [SerializeField]
    private InventoryInterface _InventoryPrefab;
    [SerializeField]
    private Light _InspectionLight;
    [SerializeField]
    private Transform _InspectionSubtitleSpawnPoint;
    [SerializeField]
    private AudioSource _NonSpatializedSource;

    [SerializeField]
    private AudioClip _GoToInventoryClip;
    [SerializeField]
    private AudioClip _ComeFromInventoryClip;
    [SerializeField]
    private AudioClip _PuzzleWinClip;
    [SerializeField]
    private AudioClip _AddToInventoryClip;


    /// <summary>
    /// Move target and start point, with _MoveToPos flattened to the player's height so only x and
    /// z change.
    /// </summary>
    private Waypoint _MoveToWaypoint;
    private Vector3 _MoveToPos = new Vector3();
    private Vector3 _MoveStartPos = new Vector3();

    private float _TimeOfMoveStart;
    private float _MoveTime;

    /// <summary>
    /// When set, Start always uses _StartWaypoint and ignores the saved waypoint.
    /// </summary>
    [SerializeField]
    private bool _UseWaypointOverride = false;

    private void Awake()
    {
        GameInstance.Instance.Reset();

        // Registering after Reset means this player is the current one whatever Reset does.
        GameInstance.Instance.CurrentPlayer = this;
    }

    // Use this for initialization
    void Start()
    {
        if (!this._UseWaypointOverride)
        {
            // A saved name that matches no waypoint returns null and falls back to the serialized
            // start.
            Waypoint startWaypoint = FindWaypoint(PersistentData.Instance.LastWaypointName);
            this.CurrentWaypoint = startWaypoint != null ? startWaypoint : _StartWaypoint;
            // A disabled BathroomWaypoint1 is swapped for BathroomWaypoint5.
            if (!this.CurrentWaypoint.IsEnabled && this.CurrentWaypoint.name == "BathroomWaypoint1")
            {
                this.CurrentWaypoint = FindWaypoint("BathroomWaypoint5");
            }
        }
        else
        {
            this.CurrentWaypoint = _StartWaypoint;
        }
        // Only x and z come from the waypoint; the player's own height is kept.
        this.transform.position = new Vector3(CurrentWaypoint.transform.position.x, this.transform.position.y, CurrentWaypoint.transform.position.z);

        GameInstance.Instance.HandleMoveTo += TryToMoveToLocation;
        GameInstance.Instance.HandleMoveStart += HandleMoveStart;
        GameInstance.Instance.HandleObjectBeingExamined += HandleObjectBeingExamined;
        GameInstance.Instance.HandleInteractorSelected += HandleInteractorSelected;
        GameInstance.Instance.HandleInteractorUnSelected += HandleInteractorUnSelected;
        GameInstance.Instance.HandleInteractorHighlighted += HandleInteratorHighlighted;
        GameInstance.Instance.HandleInteractorUnHighlighted += HandleInteractorUnHighlighted;
        GameInstance.Instance.HandleInventoryObjectBeingExamined += HandleInventoryObjectBeingExamined;
        GameInstance.Instance.HandleInventoryObjectAdded += HandleInventoryObjectAdded;

        // The flashlight item is added once, so a fresh save has it too.
        if (!Inventory.Instance.HasPrefab("FlashlightInventoryItem"))
        {
            Inventory.Instance.AddToInventory("FlashlightInventoryItem");
        }

        // The flashlight supplies the selection ray until a puzzle or the inventory swaps it.
        RayGiver = _Flashlight.GetComponent(typeof(IRayGiver)) as IRayGiver;

        _FlashlightFunctionality = _Flashlight.GetComponent<Flashlight>();

        _PuzzleInteractor.SetActive(false);
        _InventoryInteractor.SetActive(false);
        _InspectionLight.gameObject.SetActive(false);

        Debug.Log(LocalizationManager.Instance.Get("GameTitle"));
        Debug.Log(LocalizationManager.Instance.Get("Developer"));
    }

    private Waypoint FindWaypoint(string inName)
    {
        // Searches only the waypoints listed by the WaypointActivator found in the scene; names
        // compare exactly.
        WaypointActivator wActivator = GameObject.FindObjectOfType<WaypointActivator>();

        foreach (Waypoint item in wActivator.Waypoints)
        {
            if (item.name == inName)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// While true, UpdateSelectableHandling skips its raycast and keeps the current item, so a
    /// click held during a puzzle stays on that item even if the ray drifts off it.
    /// </summary>
    public bool BlockRayCast;

    private void HandleInteractorSelected(Material inCursorMaterial)
    {
        if (CurrentState == State.Puzzle)
        {
            BlockRayCast = true;
        }
    }

    private void HandleInteractorUnSelected(Material inCursorMaterial)
    {
        if (CurrentState == State.Puzzle)
        {
            BlockRayCast = false;
        }
    }

    private void HandleInteratorHighlighted(Material inCursorMaterial)
    {
    }

    /// <summary>
    /// Resets the puzzle cursor to its default look when the ray leaves an interactor during a
    /// puzzle.
    /// </summary>
    private void HandleInteractorUnHighlighted()
    {
        if (CurrentState == State.Puzzle)
        {
            _PuzzleCursorRender.material = _DefaultPuzzleCursorMaterial;
        }
    }

    private GameObject _InspectionBlackoutSphere;

    private Flashlight _FlashlightFunctionality;

    private void HandleInventoryObjectBeingExamined(string inInventoryObjectName)
    {
        // Only from Stationary are the blackout sphere, light and puzzle interactor brought up;
        // HandleObjectBeingExamined has already shown the interactor and light in Puzzle.
        if (CurrentState == State.Stationary)
        {
            _InspectionBlackoutSphere = Instantiate(_InspectionBlackoutSpherePrefab);
            // The sphere sits at height zero under the player's x and z.
            _InspectionBlackoutSphere.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            _Flashlight.SetActive(false);
            _PuzzleInteractor.SetActive(true);
            _InspectionLight.gameObject.SetActive(true);
        }

        GameInstance.Instance.CurrentlyInspectedInventoryItem = inInventoryObjectName;
        PreviousState = CurrentState;
        CurrentState = State.InspectingObject;
    }

    /// <summary>
    /// Ends an inventory-item inspection: if it began during a puzzle the puzzle tools stay as they
    /// are, otherwise the blackout, light and interactor are removed and the flashlight returns.
    /// </summary>
    private void HandleInventoryObjectAdded(string inInventoryPrefabName)
    {
        if (PreviousState == State.Puzzle)
        {
        }
        else
        {

            if (_InspectionBlackoutSphere != null)
            {
                Destroy(_InspectionBlackoutSphere);
            }
            _Flashlight.SetActive(true);
            _PuzzleInteractor.SetActive(false);
            _InspectionLight.gameObject.SetActive(false);
        }
        GameInstance.Instance.CurrentlyInspectedInventoryItem = string.Empty;
        CurrentState = PreviousState;
        // The inventory opens only from Stationary, so an item added inside it closes back to that.
        PreviousState = State.Stationary;
    }

    private void HandleObjectBeingExamined(string inSelectableObjectName)
    {
        if (CurrentState == State.Stationary)
        {
            // Only a Stationary player enters a puzzle, so examine events during a puzzle are
            // ignored.
            CurrentState = State.Puzzle;

            // The final puzzle object is examined without the blackout sphere.
            if (inSelectableObjectName != "FinalPuzzleSelectableObject")
            {
                _InspectionBlackoutSphere = Instantiate(_InspectionBlackoutSpherePrefab);
                _InspectionBlackoutSphere.transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            }
            _Flashlight.SetActive(false);
            _PuzzleInteractor.SetActive(true);
            // The cursor is pushed along its pivot's local z by the player-to-cursor-location
            // distance, e.g. 3 units away gives local z 3, placing it at the object's depth.
            float interactionCursorDistance = (GameInstance.Instance.CurrentPlayer.transform.position - GameInstance.Instance.CurrenlySelectedObject.InteractionCursorLocation).magnitude;
            _PuzzleInteractorCursor.transform.localPosition = new Vector3(_PuzzleInteractorCursor.transform.localPosition.x, _PuzzleInteractorCursor.transform.localPosition.y, interactionCursorDistance);
            _InspectionLight.gameObject.SetActive(true);
            RayGiver = _PuzzleInteractor.GetComponent(typeof(IRayGiver)) as IRayGiver;
        }
    }

    /// <summary>
    /// Move duration is distance over GameInstance.MovementSpeed, e.g. 6 units at speed 2 gives 3
    /// seconds, which MovingUpdate interpolates over.
    /// </summary>
    private void GoToWaypoint(Waypoint inWaypoint)
    {
        _MoveToWaypoint = inWaypoint;
        _MoveToPos = _MoveToWaypoint.transform.position;
        _MoveToPos.y = this.transform.position.y;
        _MoveStartPos = this.transform.position;
        Vector3 dirLength = _MoveToPos - this.transform.position;
        float dist = dirLength.magnitude;
        this._MoveTime = dist / GameInstance.Instance.MovementSpeed;
        _TimeOfMoveStart = Time.time;
        CurrentState = State.Moving;
    }

    private void TryToMoveToLocation(Waypoint inLocation)
    {
        // Move requests are ignored unless the player is Stationary, so a move in progress is not
        // redirected.
        if (CurrentState == State.Stationary)
        {
            GoToWaypoint(inLocation);
        }
    }

    private void HandleMoveStart()
    {
        if (CurrentState == State.Stationary)
        {
            // Takes the first queued waypoint; MovingUpdate dequeues the rest one by one on each
            // arrival.
            Waypoint nextSpot = GameInstance.Instance.WayPointQueue.Dequeue();
            GoToWaypoint(nextSpot);
        }
    }

    public Waypoint CurrentWaypoint { get; private set; }

    [SerializeField]
    private LayerMask _RaycastMask;

    /// <summary>
    /// The selectable under the ray, kept across frames so highlight and unhighlight calls come in
    /// pairs.
    /// </summary>
    private ISelectable _CurrentlySelectedItem;
    public Transform InspectionPoint
    {
        get
        {
            return _InspectionPoint;
        }
    }

    public Transform InventoryItemInspectionPoint
    {
        get
        {
            return _InventoryItemInspectionPoint;
        }
    }

    public Transform InteractionCursorPivot
    {
        get
        {
            return _PuzzleInteractor.transform;
        }
    }

    public Transform InspectionSubtitleSpawnPoint
    {
        get
        {
            return _InspectionSubtitleSpawnPoint;
        }
    }

    public GameObject InteractionCursor
    {
        get
        {
            return _PuzzleInteractorCursor;
        }
    }

    public SubtitleManager Subtitles
    {
        get
        {
            return _SubtitleManager;
        }
    }

    /// <summary>
    /// Raycasts against _RaycastMask to decide which selectable is highlighted, then forwards
    /// button input to it. Missing everything, a null collider or a hit without ISelectable
    /// unhighlights and clears the current item.
    /// </summary>
    private void UpdateSelectableHandling(Ray inSelectionRay)
    {
        if (!BlockRayCast)
        {
            RaycastHit hit;

            if (Physics.Raycast(inSelectionRay, out hit, float.PositiveInfinity, _RaycastMask.value))
            {
                if (hit.collider && hit.collider.gameObject)
                {
                    ISelectable selectedItem = hit.collider.gameObject.GetComponent(typeof(ISelectable)) as ISelectable;
                    if (selectedItem != null)
                    {
                        if (_CurrentlySelectedItem == null)
                        {
                            _CurrentlySelectedItem = selectedItem;
                            _CurrentlySelectedItem.OnHighlighted();
                        }
                        else if (_CurrentlySelectedItem != null)
                        {
                            // While the click is held the highlight cannot move to another item,
                            // so a drag keeps its target.
                            if (selectedItem == _CurrentlySelectedItem && GvrController.ClickButton == false)
                            {
                                _CurrentlySelectedItem.WhileHighlighted();
                            }
                            else if (selectedItem != _CurrentlySelectedItem && GvrController.ClickButton == false)
                            {
                                _CurrentlySelectedItem.OnUnHighlighted();
                                _CurrentlySelectedItem = selectedItem;
                                _CurrentlySelectedItem.OnHighlighted();
                            }
                        }
                    }
                    else
                    {
                        if (_CurrentlySelectedItem != null)
                        {
                            _CurrentlySelectedItem.OnUnHighlighted();
                            _CurrentlySelectedItem = null;
                        }
                    }
                }
                else
                {
                    if (_CurrentlySelectedItem != null)
                    {
                        _CurrentlySelectedItem.OnUnHighlighted();
                        _CurrentlySelectedItem = null;
                    }
                }
            }
            else
            {
                if (_CurrentlySelectedItem != null)
                {
                    _CurrentlySelectedItem.OnUnHighlighted();
                    _CurrentlySelectedItem = null;
                }
            }
        }

        // Input is forwarded even while BlockRayCast freezes the raycast; down, up and held are
        // checked separately, so one frame can deliver OnSelected and WhileSelected together.
        if (_CurrentlySelectedItem != null)
        {
            // Controller click, left mouse button and Space all count as the same click.
            if (GvrController.ClickButtonDown || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            {
                _CurrentlySelectedItem.OnSelected();
            }

            if (GvrController.ClickButtonUp || Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Space))
            {
                _CurrentlySelectedItem.OnUnSelected();
            }

            if (GvrController.ClickButton || Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))
            {
                _CurrentlySelectedItem.WhileSelected();
            }
        }
    }

    public IRayGiver RayGiver { get; private set; }

    private void StationaryUpdate()
    {
        // Selection and opening the inventory work only while the flashlight is on.
        if (_FlashlightFunctionality.On)
        {
            UpdateSelectableHandling(RayGiver.GetRay());
            CheckForOpenInventory();
        }
    }

    private void MovingUpdate()
    {
        float facingDirectionTime = Time.time - _TimeOfMoveStart;
        // t is the fraction of _MoveTime elapsed; Vector3.Lerp clamps it, so a frame past the end
        // still lands on the target, e.g. 3.1 s into a 3 s move gives t about 1.03.
        float t = facingDirectionTime / _MoveTime;
        this.transform.position = Vector3.Lerp(_MoveStartPos, _MoveToPos, t);

        if (t >= 1)
        {
            CurrentWaypoint = _MoveToWaypoint;
            // Each arrival is saved at once, so a restart puts the player on the last waypoint
            // reached.
            PersistentData.Instance.LastWaypointName = CurrentWaypoint.name;

            // Queued waypoints chain straight into the next move without passing through
            // Stationary.
            if (GameInstance.Instance.WayPointQueue.Count > 0)
            {
                GoToWaypoint(GameInstance.Instance.WayPointQueue.Dequeue());
            }
            else
            {
                CurrentState = State.Stationary;
                _MoveToPos = Vector3.zero;
                _MoveStartPos = Vector3.zero;
                _TimeOfMoveStart = 0;
                _MoveTime = 0;
            }
        }
    }

    public void TryToExitCurrentlySelectedItem()
    {
        // A child inspector is closed first; only an item InUse or InSecondaryUse is fully left,
        // restoring the flashlight, its ray and Stationary. Nothing happens with no selected
        // object.
        if (GameInstance.Instance.CurrenlySelectedObject != null)
        {
            if (GameInstance.Instance.CurrenlySelectedObject.CurrentState == SelectableObject.State.ChildObjectInUse)
            {
                GameInstance.Instance.HandleLeavingObjectInspector();
            }
            else if (GameInstance.Instance.CurrenlySelectedObject.CurrentState == SelectableObject.State.InUse || GameInstance.Instance.CurrenlySelectedObject.CurrentState == SelectableObject.State.InSecondaryUse)
            {
                CurrentState = State.Stationary;
                if (_InspectionBlackoutSphere != null)
                {
                    Destroy(_InspectionBlackoutSphere);
                }
                // Listeners are told the object's UniqueName after the state is already
                // Stationary.
                GameInstance.Instance.HandleLeavingObjectExamined(GameInstance.Instance.CurrenlySelectedObject.UniqueName);
                _Flashlight.SetActive(true);
                _PuzzleInteractor.SetActive(false);
                _InspectionLight.gameObject.SetActive(false);
                RayGiver = _Flashlight.GetComponent(typeof(IRayGiver)) as IRayGiver;
            }
        }
    }

    private void ObjectInspectionUpdate()
    {
        Ray ray = RayGiver.GetRay();
        UpdateSelectableHandling(ray);

        // The cursor is forced back to the default material every inspection frame.
        _PuzzleCursorRender.material = _DefaultPuzzleCursorMaterial;
    }

    private void PuzzleUpdate()
    {
        Ray ray = RayGiver.GetRay();
        UpdateSelectableHandling(ray);
    }

    // Update is called once per frame
    void Update()
    {
        // One per-state update runs each frame; the recenter check and Escape run in every state.
        switch (CurrentState)
        {
            case State.Stationary:
                StationaryUpdate();
                break;

            case State.Moving:
                MovingUpdate();
                break;

            case State.Puzzle:
                PuzzleUpdate();
                break;

            case State.InspectingObject:
                ObjectInspectionUpdate();
                break;

            case State.Inventory:
                InventoryUpdate();
                break;
        }

        //Update controller src
        UpdateControllerStatus();
        UpdateForRecenter();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Ring buffer of the head's right vector over the last five frames.
    /// </summary>
    int bufferIx;
    Vector3[] rightBuffer = new Vector3[5];

    void UpdateForRecenter()
    {
        if (GvrController.Recentered)
        {
            // bufferIx points at the oldest sample, from five frames earlier; it is flattened to
            // the horizontal and the body turns by the rotation from world right to it.
            Vector3 right = rightBuffer[bufferIx];
            right.y = 0;
            right.Normalize();

            transform.rotation *= Quaternion.FromToRotation(Vector3.right, right);
        }

        rightBuffer[bufferIx] = InputTracking.GetLocalRotation(VRNode.Head) * Vector3.right;
        // Wraps 0 to 4, e.g. index 4 becomes (4 + 1) % 5 = 0.
        bufferIx = (bufferIx + 1) % rightBuffer.Length;
    }

    private void InventoryUpdate()
    {
        UpdateSelectableHandling(RayGiver.GetRay());

        if (GvrController.AppButtonDown || Input.GetKeyDown(KeyCode.I))
        {
            GameInstance.Instance.InventoryRoomReference.gameObject.SetActive(false);

            _NonSpatializedSource.clip = _ComeFromInventoryClip;
            _NonSpatializedSource.Play();

            // From Puzzle the puzzle interactor returns; the inventory interactor is switched off
            // only in the Stationary branch.
            if (PreviousState == State.Puzzle)
            {
                _Flashlight.SetActive(false);
                _PuzzleInteractor.SetActive(true);
                RayGiver = _PuzzleInteractor.GetComponent(typeof(IRayGiver)) as IRayGiver;
                if (GameInstance.Instance.HandleLeavingInventory != null)
                {
                    GameInstance.Instance.HandleLeavingInventory();
                }
            }
            else if (PreviousState == State.Stationary)
            {
                _Flashlight.SetActive(true);
                _PuzzleInteractor.SetActive(false);
                _InventoryInteractor.SetActive(false);
                RayGiver = _Flashlight.GetComponent(typeof(IRayGiver)) as IRayGiver;
                if (GameInstance.Instance.HandleLeavingInventory != null)
                {
                    GameInstance.Instance.HandleLeavingInventory();
                }
            }

            HandleInventoryClosed();
        }
    }

    private void CheckForOpenInventory()
    {
        if (GvrController.AppButtonDown || Input.GetKeyDown(KeyCode.I))
        {
            GameInstance.Instance.InventoryRoomReference.gameObject.SetActive(true);
            // The player jumps to the room's player position, keeping its own height;
            // HandleInventoryClosed returns it to CurrentWaypoint.
            Vector3 newPosition = GameInstance.Instance.InventoryRoomReference.PlayerPosition.position;
            newPosition.y = this.transform.position.y;
            this.transform.position = newPosition;

            PreviousState = CurrentState;
            CurrentState = State.Inventory;

            // A new inventory wheel is spawned on each opening and given _InventorySpawnPoint as
            // its InventoryWheelParent.
            GameObject inventoryObject = (GameObject)Instantiate(_InventoryPrefab.gameObject, _InventorySpawnPoint.transform.position, Quaternion.identity);
            InventoryInterface inventoryInterface = inventoryObject.GetComponent<InventoryInterface>();
            inventoryInterface.InventoryWheelParent = _InventorySpawnPoint;
            _Flashlight.SetActive(false);
            _InventoryInteractor.SetActive(true);
            RayGiver = _InventoryInteractor.GetComponent(typeof(IRayGiver)) as IRayGiver;
            _NonSpatializedSource.clip = _GoToInventoryClip;
            _NonSpatializedSource.Play();
        }
    }

    private void HandleInventoryClosed()
    {
        CurrentState = PreviousState;
        // Marks Inventory as the state just left; the held item reference is dropped without an
        // OnUnHighlighted call.
        PreviousState = State.Inventory;
        Vector3 newPosition = CurrentWaypoint.transform.position;
        newPosition.y = this.transform.position.y;
        this.transform.position = newPosition;
        _CurrentlySelectedItem = null;
    }

    void UpdateControllerStatus()
    {
        GvrConnectionState connectionState = GvrController.State;

        if (connectionState == GvrConnectionState.Connected)
        {
            return;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Both sounds share one non-spatialized source, so starting one cuts off any clip still
    /// playing on it.
    /// </summary>
    public void PlayPuzzleWinAudio()
    {
        _NonSpatializedSource.clip = _PuzzleWinClip;
        _NonSpatializedSource.Play();
    }

    public void PlayAddToInventorySound()
    {
        _NonSpatializedSource.clip = _AddToInventoryClip;
        _NonSpatializedSource.Play();
    }
}

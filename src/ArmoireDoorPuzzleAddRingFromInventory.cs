using UnityEngine;

/// <summary>
/// Socket for the missing ring; placing it starts the door puzzle and turns on ring 1.
/// </summary>
public class ArmoireDoorPuzzleAddRingFromInventory : MonoBehaviour, ISelectable
{
    [SerializeField] private GameObject _OnHighlightGameObject;
    [SerializeField] private Material _IconSelectionMaterial;
    [SerializeField] private Material _IconHighlightedMaterial;

    [SerializeField] private ArmoireDoorPuzzle _DoorPuzzle;
    [SerializeField] private Collider _Collider;
    [SerializeField] private string _RingInventoryName = string.Empty;
    [SerializeField] private Waypoint _AssociatedWaypoint;
    [SerializeField] private TMPro.TextMeshPro _SubtitleObject;
    [SerializeField] private AudioSource _AudioSource;
    [SerializeField] private AudioClip _InsertClip;


    private void Start()
    {
        HandlePuzzleState();
    }

    private void Update()
    {

    }

    private void HandlePuzzleState()
    {
        PuzzleState currentState = PersistentData.Instance.GetPuzzleState(_DoorPuzzle);
        // Any state from Started onward, Completed included, depends on the enum order, and turns
        // the socket off.
        if (currentState >= PuzzleState.Started)
        {
            _Collider.enabled = false;
        }
    }

    public void OnSelected()
    {
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint && Inventory.Instance.HasPrefab(_RingInventoryName))
        {
            Inventory.Instance.HandleObjectUsed(_RingInventoryName);
            _DoorPuzzle.StartPuzzle();
            HandlePuzzleState();

            _AudioSource.clip = _InsertClip;
            _AudioSource.Play();
        }
        else
        {
            _SubtitleObject.gameObject.SetActive(true);
            // The subtitle object is activated first so the custom subtitle has something visible
            // to show.
            GameInstance.Instance.Subtitles.TryShowCustomSubtitleObject("ArmoireCircularPuzzleNoPiece", 5, _SubtitleObject, _DoorPuzzle.SubtitlePosition != null);
        }
    }

    /// <summary>
    /// Not used. Just there for ISelectable compliance
    /// </summary>
    public void WhileSelected() { }

    public void OnUnSelected()
    {

    }

    //==========================================================================
    //IHighlightable

    /// <summary>
    /// OnHighlighted
    ///     Called when an object has been highlighted
    /// </summary>
    public void OnHighlighted()
    {
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
        {
            GameInstance.Instance.HandleInteractorHighlighted(_IconHighlightedMaterial);
            if (_OnHighlightGameObject != null)
            {
                _OnHighlightGameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// WhileHighlighted
    ///     Called each frame when an object is highlighted
    /// </summary>
    public void WhileHighlighted()
    {
        //Not Used
        //Recommended to use WhileHighlighted instead of Update for more direct usage for highlighted specific behavior
    }

    /// <summary>
    /// OnUnHighlighted
    ///     Called once when the ray intersection of this object is no longer being touched by the GazeTap Ray
    /// </summary>
    public void OnUnHighlighted()
    {
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint)
        {
            if (_OnHighlightGameObject != null)
            {
                _OnHighlightGameObject.SetActive(false);
            }

            GameInstance.Instance.HandleInteractorUnHighlighted();
        }
    }
}

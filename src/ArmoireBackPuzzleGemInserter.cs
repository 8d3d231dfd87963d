using UnityEngine;

/// <summary>
/// Slot for a found gem; using the gem from the matching waypoint starts the back-door puzzle.
/// </summary>
public class ArmoireBackPuzzleGemInserter : MonoBehaviour, ISelectable
{
    [System.Serializable]
    public class ArmoirePuzzleGemMatcher
    {
        public ArmoireBackDoorPuzzleRotatorPiece PuzzlePiece;
        public string InventoryItemName = string.Empty;
    }
    [SerializeField] ArmoirePuzzleGemMatcher _GemToMatch;
    [SerializeField] private GameObject _OnHighlightGameObject;
    [SerializeField] private Material _IconSelectionMaterial;
    [SerializeField] private Material _IconHighlightedMaterial;
    [SerializeField] private Collider _Collider;
    [SerializeField] private Waypoint _AssociatedWaypoint;
    [SerializeField] private ArmoireBackDoorPuzzle _PuzzleParent;
    [SerializeField] private AudioSource _BackPuzzleAudioSource;
    [SerializeField] private AudioClip _InsertAudioClip;
    
    public void Start()
    {
        HandlePuzzleState();
    }

    public void OnSelected()
    {
        // Needs the right waypoint and the item in the inventory; otherwise a hint subtitle shows
        // for 4 seconds.
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint == _AssociatedWaypoint && Inventory.Instance.HasPrefab(_GemToMatch.InventoryItemName))
        {
            Inventory.Instance.HandleObjectUsed(_GemToMatch.InventoryItemName);
            // The puzzle is started before the state check, so HandlePuzzleState sees Started and
            // turns off this slot's collider.
            _PuzzleParent.StartPuzzle();
            _PuzzleParent.GetComponent<Collider>().enabled = true;
            _BackPuzzleAudioSource.clip = _InsertAudioClip;
            _BackPuzzleAudioSource.Play();
            HandlePuzzleState();
        }
        else
        {
            GameInstance.Instance.Subtitles.TryShowSubtitle("ArmoireBackPuzzleMissingPiece", 4, _PuzzleParent.SubtitlePosition, false);
        }
    }

    /// <summary>
    /// Started disables the inserter, and any other state, Completed included, disables the
    /// puzzle's collider.
    /// </summary>
    public void HandlePuzzleState()
    {
        PuzzleState currentState = PersistentData.Instance.GetPuzzleState(_PuzzleParent);
        if (currentState == PuzzleState.Started)
        {
            _Collider.enabled = false;
        }
        else
        {
            _PuzzleParent.GetComponent<Collider>().enabled = false;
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
        // Ignored from other waypoints, so the icon and highlight object only show when the slot
        // can be used.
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
        // The same waypoint check as on highlight keeps each pair balanced, though a waypoint
        // change in between would leave the highlight on.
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

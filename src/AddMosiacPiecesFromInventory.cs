using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slot the moved rug uncovers; the mosaic pieces from the inventory go in here, and with all
/// of them in the mosaic completes.
/// </summary>
public class AddMosiacPiecesFromInventory : MonoBehaviour, ISelectable
{
    [SerializeField] private GameObject _OnHighlightGameObject;
    [SerializeField] private Material _IconHighlightedMaterial;

    [SerializeField] private MosiacPuzzle _MosiacPuzzle;
    [SerializeField] private Collider _Collider;
    [SerializeField] private List<string> _MosiacPieceInventoryNames = new List<string>();
    [SerializeField] private Waypoint _AssociatedWaypoint;

    private void Start()
    {
        // The slot is open only under the moved rug and until the mosaic is done.
        _Collider.enabled = PersistentData.Instance.RugMoved && PersistentData.Instance.GetPuzzleState(_MosiacPuzzle) != PuzzleState.Completed;
    }

    /// <summary>
    /// Called by BathroomRugSlide once the rug has slid off the slot.
    /// </summary>
    public void HandleRugMoved()
    {
        _Collider.enabled = true;
    }

    public void OnSelected()
    {
        if (GameInstance.Instance.CurrentPlayer.CurrentWaypoint != _AssociatedWaypoint)
        {
            return;
        }

        bool allEntered = true;
        foreach (string pieceName in _MosiacPieceInventoryNames)
        {
            if (Inventory.Instance.HasPrefab(pieceName))
            {
                Inventory.Instance.HandleObjectUsed(pieceName);
                PersistentData.Instance.SetMosiacPiecesUsed(pieceName);
            }
            allEntered &= PersistentData.Instance.GetMosiacPieceEntered(pieceName);
        }

        if (allEntered)
        {
            _Collider.enabled = false;
            _MosiacPuzzle.StartPuzzle();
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

    public void WhileHighlighted()
    {
    }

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

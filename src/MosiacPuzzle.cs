/*
 * Runs a tile-swap puzzle that is won when each slot of the current piece array holds the same
 * piece as the winning array. While a piece is held, Update raycasts from the player into the
 * piece layer and moves a highlight to the piece under the ray. A piece only shows that highlight
 * when its type matches the held piece. HandleMoveMade checks for a win and saves it; the
 * completion event then sends the player out of the object. Once that transition ends, the
 * collider is turned off and the win animations play, and a saved completion replays those
 * animations at Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class MosiacPuzzle : MonoBehaviour, IPuzzle
{

    /// <summary>
    /// Set and cleared by the pieces in OnSelected and HandleDeSelection, which only allow a
    /// selection while this is null, so one piece is held at a time.
    /// </summary>
    public MosiacPuzzlePiece CurrentlySelectedPiece;
    /// <summary>
    /// A layer number, not a mask: released pieces are put back on this layer, and Update shifts it
    /// into a mask.
    /// </summary>
    public int PieceSelectionLayerMask;
    [SerializeField]
    private Transform _CustomSubtitlePosition;
    [SerializeField]
    private Collider _SelectableObjectCollider;
    [SerializeField]
    private SelectableObject _SelectableObjectParent;
    [SerializeField]
    private AudioSource _AudioSource;
    [SerializeField]
    private string _UniqueName = string.Empty;
    [SerializeField]
    private MosiacPuzzlePiece[] _CurrentPuzzlePieceLocations = new MosiacPuzzlePiece[28];
    [SerializeField]
    private MosiacPuzzlePiece[] _WinningPuzzlePieceLocations = new MosiacPuzzlePiece[28];
    [SerializeField]
    private List<Animation> _OnWinAnimations = new List<Animation>();
    private PuzzleState _CurrentState;

    /// <summary>
    /// The piece currently showing the swap highlight, or null when none is.
    /// </summary>
    private MosiacPuzzlePiece _CurrentMosiacPuzzlePiece;

    // Use this for initialization
    void Start ()
    {
        // Kept off until EnableCollider is called.
        _SelectableObjectCollider.enabled = false;
        PuzzleState pState = PersistentData.Instance.GetPuzzleState(this);
        if(pState == PuzzleState.Completed)
        {
            _SelectableObjectCollider.enabled = false;
            foreach (Animation anim in  _OnWinAnimations)
            {
                anim.Play();
            }
        }
	}

    public void EnableCollider()
    {
        _SelectableObjectCollider.enabled = true;
    }

    // Update is called once per frame
    void Update () {
        if(_CurrentState == PuzzleState.Started && CurrentlySelectedPiece != null)
        {
            Ray ray = GameInstance.Instance.CurrentPlayer.RayGiver.GetRay();
            RaycastHit hit;
            // The field holds the pieces' layer number (see HandleDeSelection), so the mask is built from it.
            if(Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << PieceSelectionLayerMask))
            {
                if(hit.collider != null && hit.collider.gameObject != null)
                {
                    MosiacPuzzlePiece mpp = hit.collider.gameObject.GetComponent(typeof(MosiacPuzzlePiece)) as MosiacPuzzlePiece;
                    if(mpp != null)
                    {
                        //If this is the currently highlighted piece, break
                        //If this isn't the currently highlighted piece but it's not null (Meaning we're back to back highlighting)
                        //Turn off the other highlight
                        if(_CurrentMosiacPuzzlePiece == null)
                        {
                            _CurrentMosiacPuzzlePiece = mpp;
                            _CurrentMosiacPuzzlePiece.HandleSwapHighlight();
                        }
                        else if (_CurrentMosiacPuzzlePiece != null && mpp != _CurrentMosiacPuzzlePiece)
                        {
                            // Moving straight from one piece to another clears the old highlight
                            // before taking the new one; hitting the same piece again changes
                            // nothing.
                            _CurrentMosiacPuzzlePiece.HandleSwapUnHighlight();
                            _CurrentMosiacPuzzlePiece = mpp;
                            _CurrentMosiacPuzzlePiece.HandleSwapHighlight();
                        }
                    }
                    else
                    {
                        //We hit something but it's not a piece, turn off our last highlighted
                        if(_CurrentMosiacPuzzlePiece != null)
                        {
                            _CurrentMosiacPuzzlePiece.HandleSwapUnHighlight();
                            _CurrentMosiacPuzzlePiece = null;
                        }
                    }
                }
            }
        }
	}

    //Check current locations against win locations
    public void HandleMoveMade()
    {
        bool hasWon = true;
        // Slots are compared by reference, so a win needs the exact same piece object in each
        // slot, not just one of the same type; a single mismatch is enough to lose.
        for(int i = 0; i < _CurrentPuzzlePieceLocations.Length; i++)
        {
            if (_CurrentPuzzlePieceLocations[i] != _WinningPuzzlePieceLocations[i])
            {
                hasWon = false;
            }
        }
        if(hasWon)
        {
            _CurrentState = PuzzleState.Completed;
            // The saved state is what makes Start replay the win animations on a later load.
            PersistentData.Instance.UpdatePuzzle(this);
        }
    }

    public void HandlePuzzlesCompleted(string inObjectName)
    {
        // Reacts only to the completion event for its own SelectableObject, and unsubscribes
        // itself so it runs once.
        if (_SelectableObjectParent && _SelectableObjectParent.UniqueName == inObjectName)
        {
            GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
            GameInstance.Instance.HandlePuzzlesCompleted -= HandlePuzzlesCompleted;
            GameInstance.Instance.CurrentPlayer.TryToExitCurrentlySelectedItem();
            // The win actions wait until the object has returned to its origin, which
            // WinningTransitionComplete handles.
            GameInstance.Instance.HandleObjectTransitionToOrigin += WinningTransitionComplete;
        }
    }

    private void WinningTransitionComplete(string inSelectableObjectName)
    {
        if (_SelectableObjectParent.UniqueName == inSelectableObjectName)
        {
            GameInstance.Instance.HandleObjectTransitionToOrigin -= WinningTransitionComplete;
            _SelectableObjectCollider.enabled = false;
            foreach (Animation anim in _OnWinAnimations)
            {
                anim.Play();
            }
        }
    }

    public void StartPuzzle()
    {
        // Completes the puzzle at once: it marks the state, plays the win audio, saves, and runs
        // the win actions directly without waiting for a transition.
        _CurrentState = PuzzleState.Completed;
        GameInstance.Instance.CurrentPlayer.PlayPuzzleWinAudio();
        PersistentData.Instance.UpdatePuzzle(this);
        WinningTransitionComplete(_SelectableObjectParent.UniqueName);
    }

    public PuzzleState GetCurrentState()
    {
        return _CurrentState;
    }

    public string GetName()
    {
        return _UniqueName;
    }
    public Transform SubtitlePosition { get { return _CustomSubtitlePosition; } }
}

/*
 * A puzzle tile that the player picks up, carries at the interaction cursor and turns in 90-degree
 * steps with horizontal swipes. Selection goes through the parent MosiacPuzzle's
 * CurrentlySelectedPiece, so a piece can only be taken while none is held. The piece subscribes to
 * swipe events only while it is held. Other pieces take the swap highlight only when their type
 * matches the held piece.
 */
using System.Collections;
using UnityEngine;

public class MosiacPuzzlePiece : MonoBehaviour, ISelectable
{

    public enum PieceType
    {
        Small,
        Large,
        Corner
    }

    bool _IsRotating = false;
    bool _IsSelected = false;
    bool _IsSwapHighlighted = false;

    /// <summary>
    /// Z angle in degrees tracked by the piece itself and kept between 0 and 360 by DoRotation.
    /// </summary>
    float _CurrentRotation = 0;

    [SerializeField]
    private PieceType _Type;
    [SerializeField]
    private float _InitialRotaion = 0;
    [SerializeField]
    private MosiacPuzzle _PuzzleParent;
    [SerializeField]
    private Material _PuzzleSwapHighlightMaterial;
    [SerializeField]
    private Material _DefaultMaterial;
    [SerializeField]
    private Renderer _Renderer;

    protected float _RotationTime = 0.66f;

    // Use this for initialization
    void Start () {
        _CurrentRotation = _InitialRotaion;
    }

    private void Update()
    {
        if (_IsSelected)
        {
            transform.position = GameInstance.Instance.CurrentPlayer.InteractionCursor.transform.position;
        }
    }

    private IEnumerator DoRotation(bool inIsClockwise)
    {
        _IsRotating = true;
        Quaternion fromRot = Quaternion.Euler(0f, 0f, _CurrentRotation);
        // Clockwise adds 90. Examples: 270 clockwise gives 360, which is kept; 360 clockwise gives
        // 450, which wraps to 90; 0 counter-clockwise gives -90, which becomes 270.
        float rotMod = inIsClockwise ? 90f : -90f;
        float newZ = _CurrentRotation + rotMod;
        if(newZ > 360f)
        {
            newZ = rotMod;
        }
        else if(newZ < 0)
        {
            newZ = 360 + newZ;
        }
        _CurrentRotation = newZ;
        Quaternion toRot = Quaternion.Euler(0f, 0f, _CurrentRotation);
        float elapsedTime = 0.0f;
        // Slerps over _RotationTime (0.66 s) and then snaps to the exact target, because the last
        // frame's fraction is below 1.
        while (elapsedTime < _RotationTime)
        {
            transform.localRotation = Quaternion.Slerp(fromRot, toRot, (elapsedTime / _RotationTime));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.localRotation = toRot;
        _IsRotating = false;
    }

    private void HandleControllerSwipe(SwipeType inSwipeType)
    {
        // Swipes that arrive during a turn are ignored, so turns cannot overlap.
        if(!_IsRotating)
        {
            switch (inSwipeType)
            {
                case SwipeType.HorizontalNegative:
                    {
                        StartCoroutine(DoRotation(true));
                    }
                    break;
                case SwipeType.HorizontalPositive:
                    {
                        StartCoroutine(DoRotation(false));
                    }
                    break;
            }
        }
    }

    public void OnSelected()
    {
        if(_PuzzleParent.CurrentlySelectedPiece == null)
        {
            _IsSelected = true;
            GameInstance.Instance.ControllerSwipeEvent += HandleControllerSwipe;
            // Moves the held piece off the piece-selection layer so the puzzle's raycast stops
            // hitting the carried piece.
            gameObject.layer = 0;
            _PuzzleParent.CurrentlySelectedPiece = this;
        }
    }

    public void HandleSwapHighlight()
    {
        MosiacPuzzlePiece mpp = _PuzzleParent.CurrentlySelectedPiece;
        if(mpp != null && mpp.TypeOfPiece == TypeOfPiece)
        {
            _Renderer.material = _PuzzleSwapHighlightMaterial;
            _IsSwapHighlighted = true;
        }
    }

    public void HandleSwapUnHighlight()
    {
        _Renderer.material = _DefaultMaterial;
        _IsSwapHighlighted = false;
    }

    public void HandleDeSelection()
    {
        gameObject.layer = _PuzzleParent.PieceSelectionLayerMask;
        _IsSelected = false;
        GameInstance.Instance.ControllerSwipeEvent -= HandleControllerSwipe;
        _PuzzleParent.CurrentlySelectedPiece = null;
    }

    public void WhileSelected()
    {
    }

    public void OnUnSelected()
    {
    }

    public PieceType TypeOfPiece { get { return _Type; } }

    //Swap Highlighting
    public void OnHighlighted()
    {
        // Shows the highlight only when nothing is held; unlike HandleSwapHighlight, it does not
        // set _IsSwapHighlighted.
        if (_PuzzleParent.CurrentlySelectedPiece == null)
        {
            _Renderer.material = _PuzzleSwapHighlightMaterial;
        }
    }
    public void WhileHighlighted()
    {

    }
    public void OnUnHighlighted()
    {
    }
}

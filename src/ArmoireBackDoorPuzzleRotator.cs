/*
 * Animates one puzzle wheel and keeps its piece array in step. While the wheel is highlighted, a
 * horizontal swipe starts a 90 degree turn about local X and shifts _Pieces one slot the same way.
 * The shared parent's IsWheelRotating flag is set when the turn starts and cleared after the move
 * is reported, which blocks overlapping turns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArmoireBackDoorPuzzleRotator : MonoBehaviour, ISelectable
{
    /// <summary>
    /// Holds the current X angle in degrees, which DoRotation keeps between 0 and 360.
    /// </summary>
    protected float _LocalRot = 0;
    [SerializeField] protected ArmoireBackDoorPuzzle _PuzzleParent;
    [SerializeField] protected AudioSource _PuzzleAudioSource;
    [SerializeField] protected AudioClip _RotationAudioClip;
    /// <summary>
    /// Seconds each 90 degree turn takes to animate.
    /// </summary>
    protected float _RotationTime = 0.66f;
    /// <summary>
    /// Holds four slots by default; index order is ring order for the one-slot shifts.
    /// </summary>
    [SerializeField] protected ArmoireBackDoorPuzzleRotatorPiece[] _Pieces = new ArmoireBackDoorPuzzleRotatorPiece[4];
    [SerializeField] private ArmoireBackDoorPuzzleRotatorPiece.Color _WinningColor = ArmoireBackDoorPuzzleRotatorPiece.Color.Blue;
  
    void Start()
    {
        
    }
  
    void Update()
    {
        
    }

    //==========================================================================
    //ISelectable functions for when the object is selected
    public void OnSelected()
    {
        
    }

    public void WhileSelected()
    {
        
    }

    public void OnUnSelected()
    {
        
    }

    //==========================================================================
    //ISelectable Functions for when the Object is Highlighted
    public virtual void OnHighlighted()
    {
        GameInstance.Instance.ControllerSwipeEvent += HandleSwipeEvent;
        for (int i = 0; i < _Pieces.Length; i++)
        {
            ArmoireBackDoorPuzzleRotatorPiece puzzlePiece = _Pieces[i];
            puzzlePiece.GetComponent<MeshRenderer>().material = _PuzzleParent.PieceSelectedMaterial;
        }
    }

    public void WhileHighlighted()
    {
        
    }

    public virtual void OnUnHighlighted()
    {
        GameInstance.Instance.ControllerSwipeEvent -= HandleSwipeEvent;

        for (int i = 0; i < _Pieces.Length; i++)
        {
            ArmoireBackDoorPuzzleRotatorPiece puzzlePiece = _Pieces[i];
            puzzlePiece.GetComponent<MeshRenderer>().material = _PuzzleParent.DefaultMaterial;
        }
    }

    private IEnumerator DoRotation(bool inIsClockwise)
    {
        if(_PuzzleAudioSource != null)
        {
            _PuzzleAudioSource.clip = _RotationAudioClip;
            _PuzzleAudioSource.Play();
        }
        // This is set before the first yield, so it is already true when StartCoroutine returns to
        // RotatePieces.
        _PuzzleParent.IsWheelRotating = true;
        Quaternion fromRot = Quaternion.Euler(_LocalRot, 0, 0);

        float rotMod = inIsClockwise ? 90 : -90;
        float newX = _LocalRot + rotMod;

        Debug.Log("OldRot X is " + _LocalRot + " NewRotX is " + newX);

        // Wrap examples: 360 + 90 = 450 becomes 90, and 0 - 90 = -90 becomes 270. 270 + 90 stays
        // at 360, which is the same pose as 0.
        if (newX > 360)
        {
            newX = rotMod;
        }
        else if (newX < 0)
        {
            newX = 360 + newX;
        }
        _LocalRot = newX;

        Debug.Log("NewNewZ is " + _LocalRot);
        Quaternion toRot = Quaternion.Euler(_LocalRot, 0, 0);

        float elapsedTime = 0.0f;
        // Slerps for _RotationTime seconds, then snaps to the exact target, because the last frame
        // stops short of t = 1.
        while (elapsedTime < _RotationTime)
        {
            transform.localRotation = Quaternion.Slerp(fromRot, toRot, elapsedTime / _RotationTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.localRotation = Quaternion.Euler(_LocalRot, 0, 0);

        // The move is reported before the flag clears, so the parent's handler still sees a wheel
        // as rotating.
        _PuzzleParent.HandleMoveFinished();
        _PuzzleParent.IsWheelRotating = false;
    }

    private void RotatePieces(bool inIsClockwise)
    {
        if (!_PuzzleParent.IsWheelRotating)
        {
            // Pieces shared with the center rotator may be parented to it; taking them back makes
            // them turn with this wheel.
            foreach (ArmoireBackDoorPuzzleRotatorPiece piece in _Pieces)
            {
                piece.transform.parent = transform;
            }
            StartCoroutine(DoRotation(inIsClockwise));

            //Do the actual pieces switch
            ArmoireBackDoorPuzzleRotatorPiece[] newPieces = new ArmoireBackDoorPuzzleRotatorPiece[_Pieces.Length];
            if (inIsClockwise)
            {
                for (int i = 0; i < _Pieces.Length; i++)
                {
                    // Clockwise moves each piece up one slot, so [A,B,C,D] becomes [D,A,B,C].
                    // Counter clockwise gives [B,C,D,A].
                    int nextIndex = (i + 1) % _Pieces.Length;
                    newPieces[nextIndex] = _Pieces[i];
                }
                System.Array.Copy(newPieces, _Pieces, _Pieces.Length);
            }
            else
            {
                for (int i = 0; i < _Pieces.Length; i++)
                {
                    int nextIndex = (i + 1) % _Pieces.Length;
                    newPieces[i] = _Pieces[nextIndex];
                }
                System.Array.Copy(newPieces, _Pieces, _Pieces.Length);
            }
        }
    }

    /// <summary>
    /// Only the two horizontal directions turn the wheel; every other swipe type is ignored.
    /// </summary>
    private void HandleSwipeEvent(SwipeType inSwipeType)
    {
        switch (inSwipeType)
        {
            case SwipeType.HorizontalNegative:
                {
                    //Rotate Counter Clockwise
                    RotatePieces(false);


                    break;
                }
            case SwipeType.HorizontalPositive:
                {
                    //Rotate Clockwise
                    RotatePieces(true);


                    break;
                }
        }
    }

    /// <summary>
    /// Returns Wheter or not Winning pieces are present on this wheel
    /// </summary>
    public virtual bool HasWinningPieces
    {
        get
        {
            // Starts true, so an empty array counts as winning. Any piece of another colour makes
            // the result false.
            bool hasWinningPieces = true;
            foreach (ArmoireBackDoorPuzzleRotatorPiece piece in _Pieces)
            {
                if (!piece.PieceColor.Equals(_WinningColor))
                {
                    hasWinningPieces = false;
                }
            }
            return hasWinningPieces;
        }
    }

 

    public void UpdatePiece(int inIndex, ArmoireBackDoorPuzzleRotatorPiece inRotatorPiece)
    {
        // An out-of-range index is logged and ignored rather than thrown.
        if(inIndex < 0 || inIndex >= _Pieces.Length)
        {
            Debug.LogError("Piece being update from a bad index: " + inIndex);
            return;
        }
        _Pieces[inIndex] = inRotatorPiece;
    }

    public ArmoireBackDoorPuzzleRotatorPiece[] Pieces
    {
        // Returns the array itself, not a copy, so writes through it change this wheel's pieces.
        get { return _Pieces; }
    }
}

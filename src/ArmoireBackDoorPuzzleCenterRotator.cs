/*
 * Turns a ring of pieces owned by other rotators. Each slot pointer names a rotator and an index
 * in its Pieces array. A swipe gathers those pieces into _Pieces, parents them to this transform,
 * animates a 90 degree turn and writes the shifted order back into the owners' arrays. Unlike the
 * base wheel, highlighting recolours only the pointed-to pieces and subscribes only the center
 * swipe handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArmoireBackDoorPuzzleCenterRotator : ArmoireBackDoorPuzzleRotator
{
    /// <summary>
    /// List order is ring order: pieces shift one slot per turn in this order. RotatePieces indexes
    /// _Pieces by slot, so _Pieces must hold at least this many entries.
    /// </summary>
    [SerializeField] private List<ArmoireRotatorSlotPointer> _SlotPointers = new List<ArmoireRotatorSlotPointer>();
    
    [System.Serializable]
    private class ArmoireRotatorSlotPointer
    {
        public ArmoireBackDoorPuzzleRotator Rotator;
        public int Index;
    }

    public override void OnHighlighted()
    {
        // The base OnHighlighted is not called, so the base swipe handler is never subscribed for
        // this wheel.
        GameInstance.Instance.ControllerSwipeEvent += HandleCenterSwipeEvent;


        foreach (ArmoireRotatorSlotPointer pointers in _SlotPointers)
        {
            ArmoireBackDoorPuzzleRotatorPiece puzzlePiece = pointers.Rotator.Pieces[pointers.Index];
            puzzlePiece.GetComponent<MeshRenderer>().material = _PuzzleParent.PieceSelectedMaterial;
        }
    }

    public override void OnUnHighlighted()
    {
        GameInstance.Instance.ControllerSwipeEvent -= HandleCenterSwipeEvent;

        foreach (ArmoireRotatorSlotPointer pointers in _SlotPointers)
        {
            ArmoireBackDoorPuzzleRotatorPiece puzzlePiece = pointers.Rotator.Pieces[pointers.Index];
            puzzlePiece.GetComponent<MeshRenderer>().material = _PuzzleParent.DefaultMaterial;
        }
    }

    private void HandleCenterSwipeEvent(SwipeType inSwipeType)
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

    private void RotatePieces(bool inIsClockwise)
    {
        if (!_PuzzleParent.IsWheelRotating)
        {
            // _Pieces is refilled from the owners on every turn, because the owning rotators may
            // have shifted their own arrays since the last center turn.
            for (int i = 0; i < _SlotPointers.Count; i++)
            {
                _Pieces[i] = _SlotPointers[i].Rotator.Pieces[_SlotPointers[i].Index];
            }

            foreach (ArmoireBackDoorPuzzleRotatorPiece piece in _Pieces)
            {
                // The pieces may still be parented to their own rotator. Moving them under this
                // transform makes them swing with the center turn.
                piece.transform.parent = transform;
            }
            StartCoroutine(DoRotation(inIsClockwise));

            //Do the actual pieces switch
            ArmoireBackDoorPuzzleRotatorPiece[] newPieces = new ArmoireBackDoorPuzzleRotatorPiece[_Pieces.Length];
            if (inIsClockwise)
            {
                for (int i = 0; i < _Pieces.Length; i++)
                {
                    // Clockwise moves each piece up one slot, so with four slots [A,B,C,D] becomes
                    // [D,A,B,C].
                    int nextIndex = (i + 1) % _Pieces.Length;
                    newPieces[nextIndex] = _Pieces[i];
                }
                System.Array.Copy(newPieces, _Pieces, _Pieces.Length);
            }
            else
            {
                for (int i = 0; i < _Pieces.Length; i++)
                {
                    // Counter clockwise fills each slot from the next one, so [A,B,C,D] becomes
                    // [B,C,D,A].
                    int nextIndex = (i + 1) % _Pieces.Length;
                    newPieces[i] = _Pieces[nextIndex];
                }
                System.Array.Copy(newPieces, _Pieces, _Pieces.Length);
            }

            for (int i = 0; i < _SlotPointers.Count; i++)
            {
                // This writes into each owner's array, which Pieces returns directly, so the
                // owner's later turns and win checks see the moved pieces. The arrays change at
                // once, while the animation is still running.
                _SlotPointers[i].Rotator.Pieces[_SlotPointers[i].Index] = newPieces[i];
            }
        }
    }

    private IEnumerator DoRotation(bool inIsClockwise)
    {
        if (_PuzzleAudioSource != null)
        {
            _PuzzleAudioSource.clip = _RotationAudioClip;
            _PuzzleAudioSource.Play();
        }
        _PuzzleParent.IsWheelRotating = true;
        Quaternion fromRot = Quaternion.Euler(_LocalRot, 0, 0);

        float rotMod = inIsClockwise ? 90 : -90;
        float newX = _LocalRot + rotMod;
        if (newX > 360)
        {
            newX = rotMod;
        }
        else if (newX < 0)
        {
            newX = 360 + newX;
        }
        _LocalRot = newX;

        Quaternion toRot = Quaternion.Euler(_LocalRot, 0, 0);

        float elapsedTime = 0.0f;
        while (elapsedTime < _RotationTime)
        {
            transform.localRotation = Quaternion.Slerp(fromRot, toRot, elapsedTime / _RotationTime);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        transform.localRotation = Quaternion.Euler(_LocalRot, 0, 0);

        _PuzzleParent.HandleMoveFinished();
        _PuzzleParent.IsWheelRotating = false;
    }

    void Start()
    {

    }

    void Update()
    {

    }


}

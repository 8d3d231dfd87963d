/*
 * Builds the jewel box with two slide pieces on a 3 by 2 board, drags them with a held click to
 * see which moves the board allows, and checks that moving the winner out opens the lock. The box,
 * its home marker and its inspection view are all turned -90 degrees about x, and the stored
 * original rotation matches, so the box keeps that turn while in use. Board cells are given as
 * Vector2 coordinates, with each column one Cell apart in local x.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jewel box's slide blocks, dragged with the cursor on a 3 by 2 board turned so
    /// that the board's rows run up the screen.
    /// </summary>
    public class SlideBlockTests : PuzzleTest
    {
        /// <summary>
        /// Local distance between neighbouring board columns.
        /// </summary>
        private const float Cell = 0.0308f;

        private SlideBlockPuzzle _Puzzle;
        private GameObject _Winner;
        private GameObject _Blocker;
        private GameObject _WinnerParent;
        private Animation _Lock;

        private GameObject Piece(GameObject inBox, string inName, int inX)
        {
            // Column x maps to local x = -x * Cell. Winner at column 1 starts at -0.0308, and
            // Blocker at column 2 starts at -0.0616.
            GameObject piece = Part(inBox, inName, new Vector3(-inX * Cell, 0, 0));
            piece.transform.localScale = Vector3.one * 0.02f;
            Add<SlideBlockPuzzlePiece>(piece, ("_InitialPositions", new List<Vector2> { new Vector2(inX, 0) }), ("_OptionalWaypointRequirement", _A));
            return piece;
        }

        private void BuildJewelBox()
        {
            GameObject box = BuildPuzzleObject("JewelBox", 1f);
            Quaternion turned = Quaternion.Euler(-90, 0, 0);
            box.transform.rotation = turned;
            GameObject.Find("JewelBoxHome").transform.rotation = turned;
            Transform view = Make("JewelBoxView", _InspectionPoint.position).transform;
            view.rotation = turned;
            Host.SetField(_Object, "_CustomInteractionTransform", view);
            Host.SetField(_Object, "_OriginalRotation", new Vector3(-90, 0, 0));
            _Winner = Piece(box, "Winner", 1);
            _Blocker = Piece(box, "Blocker", 2);
            _WinnerParent = Make("WinnerParent");
            _Lock = AnimationWith(Make("JewelBoxLock"), "LockOpen");
            _Puzzle = Add<SlideBlockPuzzle>(box, ("_WinnerPiece", _Winner.GetComponent<SlideBlockPuzzlePiece>()), ("_PuzzleName", "SlideBlocks"), ("_ParentObject", _Object),
                ("_WinnerPieceLocation", new List<Vector2> { new Vector2(0, 0) }), ("_BoardWidth", 3), ("_BoardHeight", 2),
                ("_PuzzlePieces", new List<SlideBlockPuzzlePiece> { _Winner.GetComponent<SlideBlockPuzzlePiece>(), _Blocker.GetComponent<SlideBlockPuzzlePiece>() }),
                ("_PuzzlePieceMoveAudioClips", new List<AudioClip> { Clip("Slide") }), ("_PuzzlePieceMoveAudioSource", box.AddComponent<AudioSource>()),
                ("_LockAnimation", _Lock), ("_WinnerPieceParent", _WinnerParent));
        }

        private void DragWinner(Vector3 inOffset)
        {
            HoldAndMove(_Winner.transform.position, inOffset);
        }

        [Fact]
        public void WinnerPieceSlidesWhereFreeThenOutAndTheLockOpens()
        {
            Load("House", BuildJewelBox);
            TakeIntoUse();
            Vector3 start = _Winner.transform.localPosition;

            // A drag toward the blocker and a downward drag both leave the winner where it was.
            DragWinner(new Vector3(-0.045f, 0, 0));
            DragWinner(new Vector3(0, -0.045f, 0));
            Assert.Equal(start, _Winner.transform.localPosition);
            Vector3 blockerStart = _Blocker.transform.localPosition;
            // The blocker is on the board's last column, so dragging it further out leaves it in
            // place, and the puzzle stays Unstarted.
            HoldAndMove(_Blocker.transform.position, new Vector3(-0.045f, 0, 0));
            Assert.Equal(blockerStart, _Blocker.transform.localPosition);
            Assert.Equal(PuzzleState.Unstarted, _Puzzle.GetCurrentState());

            // Dragging the other way moves the winner one cell, from -0.0308 to local x 0. That is
            // column 0, the winner's exit location, and the subtitle appears.
            DragWinner(new Vector3(0.045f, 0, 0));
            Assert.Equal(start.x + Cell, _Winner.transform.localPosition.x);
            Assert.Equal("Swipe to turn the box. Something inside rattles.", SubtitleShown);

            // From the exit cell, a downward drag takes the winner out. Completed is saved, the
            // piece moves under WinnerParent and its collider turns off. About a second later the
            // lock plays while the box stays in use.
            DragWinner(new Vector3(0, -0.045f, 0));
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Puzzle));
            Assert.Same(_WinnerParent.transform, _Winner.transform.parent);
            Assert.False(_Parts[0].enabled);
            Run(1.1f);
            Assert.True(_Lock.isPlaying);
            Assert.Equal(SelectableObject.State.InUse, _Object.CurrentState);

            Load("House", BuildJewelBox);
            // After the reload the winner is already under WinnerParent and the lock is playing,
            // so the completion is restored from the save.
            Host.Frame(FrameTime);
            Assert.Same(_WinnerParent.transform, _Winner.transform.parent);
            Assert.True(_Lock.isPlaying);
        }
    }
}

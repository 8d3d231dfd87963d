/*
 * Tests the music slider puzzle and the music box that holds it. BuildMusicBox makes the box a
 * selectable puzzle object in the house with one knob. The knob has five stops at local heights
 * 0.1 to -0.1, and stop index 1 (0.05) is the winning one. The slider and knob are linked both
 * ways: the knob through _PuzzleParent, and the slider through _SliderKnobs, set once the knob
 * exists. Each test takes the box into use and then checks where the knob snaps, the puzzle state,
 * and the box's hints, animations and audio.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The music slider, and the music box that holds it.
    /// </summary>
    public class MusicPuzzleTests : PuzzleTest
    {
        private MusicSliderKnob _Knob;
        private MusicSliderPuzzle _Slider;
        private Animation _BoxOpen;
        private Animation _LeftLock;
        private Animation _Lid;
        private AudioSource _BoxAudio;
        private GameObject _SwipeHint;
        private GameObject _ClickHint;

        private void BuildMusicBox()
        {
            GameObject go = BuildPuzzleObject("MusicBox");
            Add<MusicFader>(Make("Music"), ("RoomAmbiences", new[] { Clip("Bedroom"), Clip("Hallway"), Clip("Bathroom") }), ("_AudioSources", new[] { Source("Music0"), Source("Music1") }));
            GameObject knob = Part(go, "Knob", new Vector3(0, 0, 0));
            _BoxOpen = AnimationWith(Make("Drawer"), "DrawerOpen");
            _Slider = Add<MusicSliderPuzzle>(go, ("_UniqueName", "MusicSlider"), ("_SelecteableObjectParent", _Object), ("_OpenAnimation", _BoxOpen),
                ("_KnobPositions", new List<float> { 0.1f, 0.05f, 0f, -0.05f, -0.1f }), ("_WinningPositionsIndex", new List<int> { 1 }),
                ("_CollidersToDisableOnVictory", new List<Collider>(_Parts)));
            _Knob = Add<MusicSliderKnob>(knob, ("_PuzzleParent", _Slider));
            // This is set after the knob is added, because the knob is built with the slider
            // already as its parent. The list holds the single knob.
            Host.SetField(_Slider, "_SliderKnobs", new List<MusicSliderKnob> { _Knob });
            _LeftLock = AnimationWith(Make("LeftLock"), "MusicBox_LeftUnlock");
            _Lid = AnimationWith(Make("Lid"), "MusicBoxLidAnimation");
            _BoxAudio = Source("MusicBoxAudio");
            _SwipeHint = Make("SwipeHint");
            _ClickHint = Make("ClickHint");
            Add<MusicBox>(go, ("_LidObjectAnim", _Lid), ("_BallerinaAnim", AnimationWith(Make("Ballerina"), "BallerinaSpin")), ("_OpenLeftLockAnim", _LeftLock),
                ("_OpenRightLockAnim", AnimationWith(Make("RightLock"), "MusicBox_RightUnlock")), ("_MusicBoxSource", _BoxAudio), ("_MusicBoxCompletion", Clip("MusicBoxSong", 20f)),
                ("_Ambience", Clip("MusicBoxAmbience", 30f)), ("_SelectableObjectParent", _Object), ("_InspectionLight", Make("BoxLight").AddComponent<Light>()),
                ("_SwipeHint", _SwipeHint), ("_ClickHint", _ClickHint));
        }

        private void SlideKnob(float inHeight)
        {
            // Moves the cursor from the knob's current world position straight up by inHeight
            // while the click is held.
            HoldAndMove(_Knob.transform.position, new Vector3(0, inHeight, 0));
        }

        [Fact]
        public void KnobSnappedToTheWinningStopOpensTheBox()
        {
            Load("House", BuildMusicBox);
            TakeIntoUse();
            // 0.065 is nearer the 0.05 stop (0.015 away) than the 0.1 stop (0.035 away). The knob
            // ends on 0.05, the winning index 1, and the saved state is Completed at once.
            SlideKnob(0.065f);
            Assert.Equal(0.05f, _Knob.transform.localPosition.y);
            Assert.Equal(PuzzleState.Completed, PersistentData.Instance.GetPuzzleState(_Slider));
            // The drawer animation and the return to the origin are delayed. Right after the win
            // the drawer is not playing; 1.1 s later it plays, the box is back AtOrigin and the
            // knob's collider is off.
            Assert.False(_BoxOpen.isPlaying);
            Run(1.1f);
            Assert.Equal(SelectableObject.State.AtOrigin, _Object.CurrentState);
            Assert.True(_BoxOpen.isPlaying);
            Assert.False(_Parts[0].enabled);
        }

        /// <summary>
        /// The knob stays within the first and last stops, and off the winning stop nothing is won.
        /// </summary>
        [Fact]
        public void KnobStaysWithinItsRange()
        {
            Load("House", BuildMusicBox);
            TakeIntoUse();
            // 0.3 and -0.5 overshoot the range, and the knob stops at the end stops 0.1 and -0.1.
            // 0.1 is index 0, not the winning stop, so the puzzle stays Started.
            SlideKnob(0.3f);
            Assert.Equal(0.1f, _Knob.transform.localPosition.y);
            Assert.Equal(PuzzleState.Started, _Slider.GetCurrentState());
            SlideKnob(-0.5f);
            Assert.Equal(-0.1f, _Knob.transform.localPosition.y);
        }

        [Fact]
        public void MusicBoxHintsThenOpensAndPlaysWhenItsPuzzlesAreDone()
        {
            Load("House", BuildMusicBox);
            // Both hints are switched off first, so the test can see that taking the box into use
            // turns the swipe hint on.
            _SwipeHint.SetActive(false);
            _ClickHint.SetActive(false);
            TakeIntoUse();
            Assert.True(_SwipeHint.activeSelf);
            // A swipe hides the swipe hint and shows the click hint; a click then hides that one
            // as well.
            Swipe(-0.3f, 0f);
            Assert.False(_SwipeHint.activeSelf);
            Assert.True(_ClickHint.activeSelf);
            Click();
            Assert.False(_ClickHint.activeSelf);

            // The slider's state is set straight to Completed instead of being solved. On the next
            // frame the left lock plays, and about a second later the lid opens with the box song
            // playing.
            Host.SetField(_Slider, "_CurrentState", PuzzleState.Completed);
            Host.Frame(FrameTime);
            Assert.True(_LeftLock.isPlaying);
            Assert.False(_Lid.isPlaying);
            Run(1.05f);
            Assert.True(_Lid.isPlaying);
            Assert.Equal("MusicBoxSong", _BoxAudio.clip.name);
            Assert.True(_BoxAudio.isPlaying);
        }
    }
}

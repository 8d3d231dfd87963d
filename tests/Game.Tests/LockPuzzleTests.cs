/*
 * Drives two puzzles built on PuzzleTest's shared puzzle object and waypoint A: a two-wheel combo
 * lock that opens a bookshelf, and a two-hand clock that opens a gem drawer. It also checks the
 * clock's sound and animation machine. Each build method makes the parts, then gives the puzzle
 * its wheels or hands afterwards through Host.SetField. Tests take the puzzle into use, turn parts
 * by drag or swipe, and check the values read back, the saved PuzzleState and what is selected on
 * a win. A second Load after a win checks that the solved state comes back from the save.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The combo lock and the clock hands.
    /// </summary>
    public class LockPuzzleTests : PuzzleTest
    {
        private GameObject[] _Wheels;
        private SelectableObject _Bookshelf;
        private ComboLockPuzzle _Lock;

        private void BuildComboLock()
        {
            GameObject go = BuildPuzzleObject("ComboLock");
            // Wheel0 and Wheel1 sit 2 units left and right; a wheel's place in the list matches
            // its place in _WinningValues, 4 then 6.
            _Wheels = new[] { Part(go, "Wheel0", new Vector3(-2, 0, 0)), Part(go, "Wheel1", new Vector3(2, 0, 0)) };
            GameObject shelf = Make("Bookshelf", new Vector3(3, EyeHeight, 3));
            Collider shelfCollider = shelf.AddComponent<BoxCollider>();
            // The bookshelf starts with its collider off; the reload check expects it on once the
            // lock is solved.
            shelfCollider.enabled = false;
            _Bookshelf = Add<SelectableObject>(shelf, ("_UniqueName", "Bookshelf"), ("_AssociatedWaypoint", _A), ("_OriginalLocation", shelf.transform));
            // On a win the lock disables every part collider and the puzzle object's own collider,
            // then selects the bookshelf.
            _Lock = Add<ComboLockPuzzle>(go, ("_UniqueName", "ComboLock"), ("_SelectableObject", _Object), ("_ObjectToSelectOnWin", _Bookshelf),
                ("_WinningValues", new List<int> { 4, 6 }), ("_CollidersToDisableOnVictory", new List<Collider>(_Parts) { go.GetComponent<Collider>() }));
            List<ComboLockPuzzleWheel> wheels = new List<ComboLockPuzzleWheel>();
            foreach (GameObject wheel in _Wheels)
            {
                TouchPadRotator rotator = wheel.AddComponent<TouchPadRotator>();
                // Each rotator starts disabled; wheels are turned by aiming at them and dragging.
                rotator.enabled = false;
                wheels.Add(Add<ComboLockPuzzleWheel>(wheel, ("_Rotator", rotator), ("_AudioSource", wheel.AddComponent<AudioSource>()), ("_AudioClip", Clip("Click"))));
            }
            Host.SetField(_Lock, "_Wheels", wheels);
        }

        /// <summary>
        /// Turns a wheel by touch: highlighted, dragged, let go.
        /// </summary>
        private void Turn(GameObject inWheel, float inDrag)
        {
            Aim(inWheel.transform.position);
            Drag(inDrag);
        }

        [Fact]
        public void ComboLockOpensTheBookshelfWithTheRightCode()
        {
            Load("House", BuildComboLock);
            TakeIntoUse();
            // A drag of 0.11 turns wheel 0 to 36 degrees about x, read as 4. One right digit alone
            // leaves the lock Unstarted.
            Turn(_Wheels[0], 0.11f);
            Assert.Equal(new Vector3(36, 0, 0), _Wheels[0].transform.localRotation.eulerAngles);
            Assert.Equal(4, _Wheels[0].GetComponent<ComboLockPuzzleWheel>().CurrentValue);
            Assert.Equal(PuzzleState.Unstarted, _Lock.GetCurrentState());

            // A drag of -0.09 reads 6 on wheel 1 and saves the lock as Completed at once. The win
            // clip and the move back to origin follow one frame later. After 1.05 seconds the part
            // colliders are off and the bookshelf is moving into use.
            Turn(_Wheels[1], -0.09f);
            Assert.Equal(6, _Wheels[1].GetComponent<ComboLockPuzzleWheel>().CurrentValue);
            Assert.Equal(PuzzleState.Completed, PersistentData.Instance.GetPuzzleState(_Lock));
            Host.Frame(FrameTime);
            Assert.Equal("PuzzleWin", _PlayerAudio.clip.name);
            Assert.Equal(SelectableObject.State.TransitioningToOrigin, _Object.CurrentState);
            Run(1.05f);
            Assert.False(_Parts[0].enabled);
            Assert.Equal(SelectableObject.State.TransitioningToUse, _Bookshelf.CurrentState);

            // Rebuilding the house restores the win from the save: the lock's collider stays off
            // and the bookshelf's is on.
            Load("House", BuildComboLock);
            Host.Frame(FrameTime);
            Assert.False(_Object.GetComponent<Collider>().enabled);
            Assert.True(_Bookshelf.GetComponent<Collider>().enabled);
        }

        /// <summary>
        /// A wheel read past 90 degrees comes back as (180 - x, 180, 180) and still gives its digit;
        /// a wrong code leaves the lock unsolved.
        /// </summary>
        [Fact]
        public void WheelsPastAQuarterTurnReadRightAndAWrongCodeStaysShut()
        {
            Load("House", BuildComboLock);
            TakeIntoUse();
            // A drag of 0.3 reads 2 on wheel 0, so with 6 on wheel 1 the code is wrong.
            Turn(_Wheels[0], 0.3f);
            Assert.Equal(2, _Wheels[0].GetComponent<ComboLockPuzzleWheel>().CurrentValue);
            Turn(_Wheels[1], -0.09f);
            Assert.Equal(PuzzleState.Unstarted, _Lock.GetCurrentState());
            Assert.Equal(SelectableObject.State.InUse, _Object.CurrentState);
        }

        private ClockHand[] _Hands;
        private ClockHandsPuzzle _Clock;
        private SelectableObject _GemDrawer;

        private void BuildClock()
        {
            GameObject go = BuildPuzzleObject("Clock");
            GameObject drawer = Make("GemDrawer", new Vector3(-3, EyeHeight, 3));
            _GemDrawer = Add<SelectableObject>(drawer, ("_UniqueName", "GemDrawer"), ("_AssociatedWaypoint", _A), ("_OriginalLocation", drawer.transform));
            _Hands = new ClockHand[2];
            // The winning minute is 40 degrees and the hour 0; the drawer's BoxCollider is the
            // blocker that a win turns off.
            _Clock = Add<ClockHandsPuzzle>(go, ("_UniqueName", "Clock"), ("_WinningMinuteHandRotation", 40f), ("_WinningHourHandRotation", 0f),
                ("_SelectableObjectParent", _Object), ("_GemDrawer", _GemDrawer), ("_GemDrawerBlocker", drawer.AddComponent<BoxCollider>()));
            for (int i = 0; i < 2; i++)
            {
                GameObject hand = Part(go, "Hand" + i, new Vector3(i * 4 - 2, 0, 0));
                _Hands[i] = Add<ClockHand>(hand, ("_PuzzleParent", _Clock), ("_SelectableObjectParent", _Object), ("_AudioSource", hand.AddComponent<AudioSource>()), ("_HandMovedClip", Clip("Tick")));
            }
            Host.SetField(_Clock, "_MinuteHand", _Hands[0]);
            Host.SetField(_Clock, "_HourHand", _Hands[1]);
        }

        /// <summary>
        /// Selects a hand by aiming and clicking, applies each horizontal swipe, then presses the
        /// app button to let the hand go.
        /// </summary>
        private void SetHand(ClockHand inHand, params float[] inSwipes)
        {
            AimAndClick(inHand.transform.position);
            foreach (float swipe in inSwipes)
            {
                Swipe(swipe, 0f);
            }
            PressAppButton();
        }

        [Fact]
        public void ClockHandsAtTheWinningTimeOpenTheGemDrawer()
        {
            Load("House", BuildClock);
            TakeIntoUse();
            // Each 0.3 swipe moves a hand 20 degrees: the hour hand goes from 0 down to 340, and
            // the minute hand reaches 40 in two steps. With only the minute right, the puzzle is
            // Started and stays in use.
            SetHand(_Hands[1], -0.3f);
            SetHand(_Hands[0], 0.3f, 0.3f);
            Assert.Equal(40f, _Hands[0].LocalRotation);
            Assert.Equal(PuzzleState.Started, PersistentData.Instance.GetPuzzleState(_Clock));
            Assert.Equal(SelectableObject.State.InUse, _Object.CurrentState);

            // From 340 a step up comes round to 0.
            SetHand(_Hands[1], 0.3f);
            Assert.Equal(0f, _Hands[1].LocalRotation);
            Assert.Equal(PuzzleState.Completed, PersistentData.Instance.GetPuzzleState(_Clock));
            // After 1.1 seconds the gem drawer is moving into use and its blocker collider is off.
            Run(1.1f);
            Assert.Equal(SelectableObject.State.TransitioningToUse, _GemDrawer.CurrentState);
            Assert.False(_GemDrawer.GetComponent<Collider>().enabled);

            Load("House", BuildClock);
            Host.Frame(FrameTime);
            Assert.Equal(PuzzleState.Completed, _Clock.GetCurrentState());
        }

        /// <summary>
        /// One hand is held at a time: the other ignores selection until the app button lets go.
        /// </summary>
        [Fact]
        public void OnlyOneClockHandIsHeldAtATime()
        {
            Load("House", BuildClock);
            TakeIntoUse();
            AimAndClick(_Hands[0].transform.position);
            // Hand 0 is still held, so selecting hand 1 is ignored and the swipe turns only hand
            // 0, by 20 degrees.
            _Hands[1].OnSelected();
            Swipe(0.3f, 0f);
            Assert.Equal(20f, _Hands[0].LocalRotation);
            Assert.Equal(0f, _Hands[1].LocalRotation);
        }

        /// <summary>
        /// The clock plays its transition when enabled, then ticks in a loop until disabled.
        /// </summary>
        [Fact]
        public void ClockTicksAfterItsTransition()
        {
            ClockStateMachine clock = null;
            AudioSource audio = null;
            Load("House", () =>
            {
                audio = Source("ClockAudio");
                clock = Add<ClockStateMachine>(Make("ClockMachine"), ("_ClockMachineAudioSource", audio), ("_ShadowTransition", Clip("ShadowTransition", 1f)),
                    ("_TickTockSound", Clip("TickTock", 1f)));
                // The two animators are public fields, set directly after the component is added.
                clock.clockAnim = Make("ClockModel").AddComponent<Animator>();
                clock.glowClockAnim = Make("ClockGlow").AddComponent<Animator>();
            });
            Host.Frame(FrameTime);
            // Enabling sets the model's Activate flag and plays the 1-second transition clip; 1.1
            // seconds later the source has switched to the looping tick.
            clock.EnableClock();
            Assert.True(clock.clockAnim.GetBool("Activate"));
            Assert.Equal("ShadowTransition", audio.clip.name);
            Run(1.1f);
            Assert.Equal("TickTock", audio.clip.name);
            Assert.True(audio.loop);
            clock.DisableClock();
            Assert.False(clock.glowClockAnim.GetBool("Activate"));
        }
    }
}

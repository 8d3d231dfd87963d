/*
 * Builds a hallway around the final door puzzle: three locks, a foyer waypoint that starts
 * disabled, a fake waypoint, the final door scare and the foyer sequence. The tests drive it by
 * aiming, clicking and swiping through the Host. The first test solves the locks one by one and
 * checks the saved keys and the ambience layers. It then follows the foyer and fake waypoints to
 * the end doll and waits for the scream and the switch to Credits. The second test checks that a
 * lock turned off its mark saves nothing, and that a key saved before a reload comes back as a
 * solved lock.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The final door's three locks, the hallway scare, the foyer and the end doll.
    /// </summary>
    public class FinalDoorTests : PuzzleTest
    {
        /// <summary>
        /// The end doll stands behind and to the left at eye height; the first test looks here to
        /// trigger the doll's look check.
        /// </summary>
        private static readonly Vector3 DollPlace = new Vector3(-3, EyeHeight, 3);

        private Waypoint _Hallway;
        private Waypoint _Foyer;
        private Waypoint _Fake;
        private ThreeKeyDoorPuzzle _Puzzle;
        private GameObject[] _Locks;
        private AudioSource[] _Ambience;
        private GameObject _HallwayLook;
        private GameObject _Doll;
        private AudioSource _Scream;
        private GameObject _Fog;
        private Renderer _FakeLook;

        private void BuildHallway()
        {
            GameObject door = BuildPuzzleObject("FinalPuzzleSelectableObject");
            // Exiting with the app button is turned off on the door object. The app button that
            // SetLock presses then only lets go of a lock, and the door stays InUse, as the first
            // test checks.
            Host.SetField(_Object, "_CanExitUsingAppButton", false);
            _Hallway = _A;
            // The foyer starts disabled and is expected to be enabled only once all the locks are
            // solved.
            _Foyer = MakeWaypoint("Foyer", new Vector3(0, 0, 1.39f), Waypoint.Room.Hallway);
            _Foyer.IsEnabled = false;
            _Fake = MakeWaypoint("FakeWaypoint", new Vector3(1.39f, 0, 1.39f), Waypoint.Room.Hallway);
            _FakeLook = Make("FakeLook").AddComponent<MeshRenderer>();
            _FakeLook.material = Host.Asset<Material>("FakeWaypoint");
            Add<FakeWaypoint>(_Fake.gameObject, ("_GlowGameObject", Make("FakeGlow")), ("_Renderer", _FakeLook));
            Connect(_Hallway, _Foyer);
            Connect(_Foyer, _Fake);
            // The foyer and fake waypoints are added to the list of the Waypoints object found by
            // name in the scene.
            GameObject.Find("Waypoints").GetComponent<WaypointActivator>().Waypoints.AddRange(new[] { _Foyer, _Fake });
            GameObject fade = Make("FadeToBlack");
            fade.AddComponent<GUITexture>();
            fade.AddComponent<ScreenFadeManager>();

            _HallwayLook = Make("HallwayLook", new Vector3(0, EyeHeight, -3));
            _HallwayLook.AddComponent<BoxCollider>();
            _HallwayLook.AddComponent<LookCheckScare>();
            // The hallway look check and the end doll start inactive; the first test checks that
            // the scare turns them on.
            _HallwayLook.SetActive(false);
            _Doll = Make("EndDoll", DollPlace);
            _Doll.AddComponent<BoxCollider>();
            _Doll.AddComponent<LookCheckScare>();
            _Doll.SetActive(false);
            GameObject[] poses = new GameObject[5];
            for (int i = 0; i < poses.Length; i++)
            {
                poses[i] = Make("DollPose" + i);
                poses[i].SetActive(false);
            }
            // Each ambience clip lasts sixty seconds, so the isPlaying checks are not affected by
            // a clip ending during the test.
            _Ambience = new[] { Source("Ambience1", Clip("Hallway1", 60f)), Source("Ambience2", Clip("Hallway2", 60f)), Source("Ambience3", Clip("Hallway3", 60f)) };
            _Scream = Source("Scream", Clip("Scream"));
            FinalDoorScare scare = Add<FinalDoorScare>(Make("FinalDoorScare"), ("hallwayLookCheck", _HallwayLook.GetComponent<LookCheckScare>()), ("dollPoses", poses),
                ("_Ambience1", _Ambience[0]), ("_Ambience2", _Ambience[1]), ("_Ambience3", _Ambience[2]), ("_FoyerWaypoint", _Foyer), ("_PreviousHallwayWaypoint", _Hallway),
                ("_FinalDoll", _Doll), ("_EndStinger", Clip("EndStinger", 2f)), ("_BurkeScreamSource", _Scream));

            _Locks = new GameObject[3];
            _Puzzle = Add<ThreeKeyDoorPuzzle>(door, ("_UniqueName", "FinalDoor"), ("_SelectableObjectParent", _Object), ("_FinalDoorScare", scare));
            List<ThreeKeyDoorPuzzle.LockAndWinningRotation> locks = new List<ThreeKeyDoorPuzzle.LockAndWinningRotation>();
            // The winning rotations are 45, 0 and 90 degrees. The first test reaches them with
            // one, one and two swipes of -0.3. That implies 45 degrees per swipe, and lock 1 goes
            // from 315 to 360, which is its 0 mark.
            float[] marks = { 45, 0, 90 };
            for (int i = 0; i < 3; i++)
            {
                // The locks sit three units apart along x, at -3, 0 and 3.
                _Locks[i] = Part(door, "Lock" + i, new Vector3(i * 3 - 3, 0, 0));
                // The outer and inner ring renderers are the same MeshRenderer. AddComponent runs
                // first, and GetComponent then returns that same renderer.
                FinalDoorLock doorLock = Add<FinalDoorLock>(_Locks[i], ("_PuzzleParent", _Puzzle), ("_SelectableObjectParent", _Object),
                    ("_OuterRingRenderer", _Locks[i].AddComponent<MeshRenderer>()), ("_InnerRingRenderer", _Locks[i].GetComponent<MeshRenderer>()),
                    ("_OuterRing", Make("Ring" + i, Vector3.zero, _Locks[i].transform)), ("_StartRotation", i == 1 ? 315f : 0f));
                locks.Add(new ThreeKeyDoorPuzzle.LockAndWinningRotation { Lock = doorLock, WinningRotation = marks[i] });
            }
            // The lock list is set only after the loop, because each lock needs the puzzle as its
            // parent before it can be listed.
            Host.SetField(_Puzzle, "_Locks", locks);
            _Fog = Make("FoyerFog");
            _Fog.SetActive(false);
            Add<FoyerSequence>(Make("FoyerSequence"), ("_FoyerWaypoint", _Foyer), ("_LastHallwayWaypoint", _Hallway), ("_FakeWaypoint", _Fake),
                ("_FinalPuzzleSelectableObject", _Object), ("_FinalPuzzle", _Puzzle), ("_FinalDoorScare", scare), ("_FoyerFog", _Fog));
        }

        /// <summary>
        /// Takes a lock, swipes it round and lets go of it with the app button.
        /// </summary>
        private void SetLock(int inIndex, params float[] inSwipes)
        {
            // The lock is clicked before the swipes, so the swipes turn this lock; each swipe
            // moves only along x.
            AimAndClick(_Locks[inIndex].transform.position);
            foreach (float swipe in inSwipes)
            {
                Swipe(swipe, 0f);
            }
            PressAppButton();
        }

        [Fact]
        public void ThreeLocksOpenTheFoyerAndTheEndDollLeadsToTheCredits()
        {
            // Credits is registered as an empty scene, so the switch to it can be seen through
            // ActiveScene.
            Host.RegisterScene("Credits", () => { });
            Load("House", BuildHallway);
            TakeIntoUse();
            SetLock(0, -0.3f);
            Assert.Equal(new[] { true, false, false }, PersistentData.Instance.GetFinalKeysUsed());
            // The first solved key turns on the hallway look check and starts two of the three
            // ambience layers.
            Assert.True(_HallwayLook.activeSelf);
            Assert.True(_Ambience[0].isPlaying);
            Assert.True(_Ambience[1].isPlaying);
            Assert.Equal(SelectableObject.State.InUse, _Object.CurrentState);

            // From 315 a step comes round to the mark at 0.
            SetLock(1, -0.3f);
            SetLock(2, -0.3f, -0.3f);
            Assert.Equal(new[] { true, true, true }, PersistentData.Instance.GetFinalKeysUsed());
            Assert.True(_Ambience[2].isPlaying);
            // The Completed state is read through a new PersistentData object rather than through
            // the shared instance.
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Puzzle));
            // About a second after the last lock, the foyer is enabled, the hallway waypoint is
            // disabled and the fog appears.
            Run(1.2f);
            Assert.True(_Foyer.IsEnabled);
            Assert.False(_Hallway.IsEnabled);
            Assert.True(_Fog.activeSelf);

            AimAndClick(_Foyer.transform.position);
            Run(1.1f);
            // After the player reaches the foyer the fake waypoint is active and its material is
            // no longer fully transparent.
            Assert.True(_Fake.gameObject.activeSelf);
            Assert.True(_FakeLook.material.color.a > 0f);
            AimAndClick(_Fake.transform.position);
            // Clicking the fake waypoint hides it and shows the doll, and the player stays on the
            // foyer.
            Assert.False(_Fake.gameObject.activeSelf);
            Assert.True(_Doll.activeSelf);
            Assert.Same(_Foyer, _Player.CurrentWaypoint);

            LookTowards(DollPlace);
            // The scream starts within ten seconds of looking at the doll while the House scene is
            // still active; Credits follows within three more seconds.
            RunUntil(() => _Scream.isPlaying, 10f);
            Assert.Equal("House", ActiveScene);
            RunUntil(() => ActiveScene == "Credits", 3f);
        }

        /// <summary>
        /// A lock off its mark is not solved, and saved keys are restored as solved locks.
        /// </summary>
        [Fact]
        public void LocksOffTheirMarkStayAndSavedKeysAreRestored()
        {
            Load("House", BuildHallway);
            TakeIntoUse();
            // A positive swipe turns lock 0 away from its 45 degree mark, so no key is saved and
            // the hallway look check stays off.
            SetLock(0, 0.3f);
            Assert.Equal(new[] { false, false, false }, PersistentData.Instance.GetFinalKeysUsed());
            Assert.False(_HallwayLook.activeSelf);

            // Key 1 is saved and the scene is reloaded; one frame is enough for lock 1 to come
            // back solved while lock 0 does not.
            PersistentData.Instance.SetFinalKeyUsed(1);
            Load("House", BuildHallway);
            Host.Frame(FrameTime);
            Assert.True(_Locks[1].GetComponent<FinalDoorLock>().Solved);
            Assert.False(_Locks[0].GetComponent<FinalDoorLock>().Solved);
        }
    }
}

/*
 * Tests the doll-on-bed scare in a bedroom built around a jewel box slider puzzle, a door and a
 * doll with colliders, and a scare component wired to all of them. The first test forces the
 * slider to Completed and leaves the box with the app button. It then turns the head to the door
 * and the doll and waits, reading the room source's clip name and object states to see which step
 * the scare has reached. The second test saves the scare as seen before loading and checks that
 * its end state is set at load and that leaving the box does not start it again.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The doll on the bed, started by leaving the finished jewel box.
    /// </summary>
    public class DollOnBedTests : PuzzleTest
    {
        /// <summary>
        /// Three units behind the start at eye height, so LookTowards turns the head level to face
        /// the door.
        /// </summary>
        private static readonly Vector3 DoorPlace = new Vector3(0, EyeHeight, -3);
        /// <summary>
        /// Three units to the side at eye height; the test looks here to face the doll.
        /// </summary>
        private static readonly Vector3 DollPlace = new Vector3(3, EyeHeight, 0);

        private MusicSliderPuzzle _Slider;
        private AudioSource _Room;
        private Animation _DoorOpen;
        private GameObject _Sister;
        private GameObject _ArmoirePiece;

        private void BuildBedroom()
        {
            GameObject box = BuildPuzzleObject("JewelBox");
            // One knob position and a drawer animation are enough, because the test sets the
            // puzzle's state to Completed directly instead of solving it.
            _Slider = Add<MusicSliderPuzzle>(box, ("_UniqueName", "MusicSlider"), ("_OpenAnimation", AnimationWith(Make("BoxDrawer"), "DrawerOpen")), ("_KnobPositions", new List<float> { 0f }));
            GameObject door = Make("BedroomDoor", DoorPlace);
            door.AddComponent<BoxCollider>();
            _DoorOpen = AnimationWith(door, "BedroomDoorOpen");
            GameObject doll = Make("Doll", DollPlace);
            doll.AddComponent<BoxCollider>();
            _Room = Source("BedroomAudio");
            _Sister = Make("SisterOnBed");
            // The sister starts inactive, so a later activeSelf check of true can only come from
            // the scare.
            _Sister.SetActive(false);
            _ArmoirePiece = Make("ArmoirePiece");
            // Like the sister, the armoire piece starts hidden, and the test checks that it is
            // shown at the end.
            _ArmoirePiece.SetActive(false);
            GameObject lamp = Make("LampShade");
            // _Room is the scare's own audio source, so the clip names asserted on _Room show
            // which sound the scare played last. The door and the doll each get a LookCheckScare
            // next to their colliders, and _JewelBox is the base class's puzzle object.
            Add<DollOnBedScare>(Make("DollOnBedScare"), ("_UniqueName", "DollOnBedScare"), ("_AudioSource", _Room), ("_Stinger", Source("Stinger", Clip("Stinger"))),
                ("_GrandFatherChimeClip", Clip("Chime", 2f)), ("_LightbulbClip", Clip("Lightbulb")), ("_DoorKnockClip", Clip("Knock", 2f)), ("_DoorOpenClip", Clip("DoorOpen", 1f)),
                ("_DollGiggle", Source("Giggle", Clip("Giggle", 1f))), ("_DollFootstepsClip", Clip("Footsteps", 1f)), ("_SisterOnBed", _Sister),
                ("_DollLookCheck", doll.AddComponent<LookCheckScare>()), ("_ArmoirePuzzlePiece", _ArmoirePiece), ("_Flashlight", _Flashlight),
                ("_FadeToBlack", Make("Dark").AddComponent<GUITexture>()), ("_LampGlowObject", Make("LampGlow")), ("_LampGlowMat", lamp), ("_DoorLook", door.AddComponent<LookCheckScare>()),
                ("_DoorOpenAnimation", _DoorOpen), ("_JewelBox", _Object));
            lamp.AddComponent<MeshRenderer>().material = Host.Asset<Material>("Lamp");
        }

        [Fact]
        public void LeavingTheFinishedBoxStartsTheScareThatEndsWithTheSister()
        {
            Load("House", BuildBedroom);
            // The S key starts nothing in play: it is the editor's.
            Host.Key(KeyCode.S, true);
            Host.Frame(FrameTime);
            Host.Key(KeyCode.S, false);
            // Before the box is used the room has played nothing and no seen flag is saved.
            Assert.Null(_Room.clip);
            Assert.False(PersistentData.Instance.GetScareSeen("DollOnBedScare"));

            TakeIntoUse();
            // Writing Completed into the private state field stands in for solving the slider, so
            // only leaving the box is tested.
            Host.SetField(_Slider, "_CurrentState", PuzzleState.Completed);
            PressAppButton();
            Assert.Equal("Chime", _Room.clip.name);
            // The seen flag is already saved when the chime starts, before the rest of the
            // sequence has run.
            Assert.True(PersistentData.Instance.GetScareSeen("DollOnBedScare"));
            Run(2.5f);
            // The door is still closed after 2.5 s, because the head has not yet turned toward it.
            Assert.False(_DoorOpen.isPlaying);

            LookTowards(DoorPlace);
            // Once the player faces the door, ray casts are blocked until the end of the sequence.
            Assert.True(_Player.BlockRayCast);
            Run(4f);
            Assert.Equal("Knock", _Room.clip.name);
            // The door opens 3.5 s after the knock, and at that moment the flashlight goes out.
            Run(3.5f);
            Assert.True(_DoorOpen.isPlaying);
            Assert.False(_Flashlight.On);
            Assert.Equal("DoorOpen", _Room.clip.name);

            LookTowards(DollPlace);
            Run(6f);
            // After six seconds facing the doll the sister is still hidden; she appears on the
            // frame the head turns back to the door.
            Assert.False(_Sister.activeSelf);
            LookTowards(DoorPlace);
            Assert.True(_Sister.activeSelf);
            Assert.True(_ArmoirePiece.activeSelf);
            Assert.True(_Flashlight.On);
            Assert.False(_Player.BlockRayCast);
        }

        [Fact]
        public void SeenScareIsRestoredNotReplayed()
        {
            // The seen flag is saved before Load, so the scare already finds it when the scene
            // starts.
            PersistentData.Instance.AddScaresSeen("DollOnBedScare");
            Load("House", BuildBedroom);
            Host.Frame(FrameTime);
            Assert.True(_Sister.activeSelf);
            Assert.True(_ArmoirePiece.activeSelf);
            Assert.True(_DoorOpen.isPlaying);
            TakeIntoUse();
            Host.SetField(_Slider, "_CurrentState", PuzzleState.Completed);
            PressAppButton();
            // A null clip after leaving the finished box shows that the chime was not replayed.
            Assert.Null(_Room.clip);
        }
    }
}

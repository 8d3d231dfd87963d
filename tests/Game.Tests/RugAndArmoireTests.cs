/*
 * Tests the bathroom rug, the mosaic it hides and the armoire door in one house scene built by
 * BuildBathroomAndBedroom. The rug slide is linked to the mosaic, to waypoint A and to the slot
 * that takes mosaic pieces from the inventory, so sliding the rug is what turns the slot on. The
 * armoire's two rings are parts of the puzzle object, and a socket adds the second ring from the
 * inventory. Reloading the house checks that saved progress, such as the rug's move and the
 * finished mosaic, is restored.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rug and the mosaic, and the armoire door.
    /// </summary>
    public class RugAndArmoireTests : PuzzleTest
    {
        private static readonly Vector3 RugPlace = new Vector3(-1, EyeHeight, 2);
        private static readonly Vector3 SlotPlace = new Vector3(-1, EyeHeight, 3);
        private static readonly Vector3 SocketPlace = new Vector3(1, EyeHeight, 2.5f);

        private Transform _Rug;
        private MosiacPuzzle _Mosaic;
        private Collider _Slot;
        private Animation _MosaicWin;
        private ArmoireDoorPuzzle _Door;
        private GameObject[] _Rings;
        private Animation _DoorOpen;
        private TMPro.TextMeshPro _SocketLine;

        private void BuildBathroomAndBedroom()
        {
            GameObject armoire = BuildPuzzleObject("ArmoireLock");
            GameObject rug = Make("Rug", RugPlace);
            _Rug = rug.transform;
            GameObject mosaic = Make("Mosaic", new Vector3(-3, EyeHeight, 3));
            _MosaicWin = AnimationWith(mosaic, "MosaicOpen");
            // With empty current and winning piece arrays, the two inventory pieces are the only
            // input this test gives the mosaic.
            _Mosaic = Add<MosiacPuzzle>(mosaic, ("_UniqueName", "Mosaic"), ("_SelectableObjectCollider", mosaic.AddComponent<BoxCollider>()),
                ("_SelectableObjectParent", Add<SelectableObject>(mosaic, ("_UniqueName", "MosaicObject"))), ("_OnWinAnimations", new List<Animation> { _MosaicWin }),
                ("_CurrentPuzzlePieceLocations", new MosiacPuzzlePiece[0]), ("_WinningPuzzlePieceLocations", new MosiacPuzzlePiece[0]));
            GameObject slot = Make("MosaicSlot", SlotPlace);
            _Slot = slot.AddComponent<BoxCollider>();
            AddMosiacPiecesFromInventory pieces = Add<AddMosiacPiecesFromInventory>(slot, ("_MosiacPuzzle", _Mosaic), ("_Collider", _Slot), ("_AssociatedWaypoint", _A),
                ("_MosiacPieceInventoryNames", new List<string> { "MosiacPiece1", "MosiacPiece2" }));
            // The rug's start and end markers are one unit apart along -x, and the slide takes 1.2
            // s.
            Add<BathroomRugSlide>(rug, ("_StartLocation", Make("RugStart", RugPlace).transform), ("_EndLocation", Make("RugEnd", RugPlace + new Vector3(-1, 0, 0)).transform),
                ("_HighlightedGameObject", Make("RugHighlight")), ("_Collider", rug.AddComponent<BoxCollider>()), ("_MosiacPuzzle", _Mosaic), ("_WaypointRequirement", _A),
                ("_AddMosiacPieces", pieces), ("_AudioSource", rug.AddComponent<AudioSource>()), ("_RugSlide", Clip("RugSlide")), ("_SlideTime", 1.2f));

            // The two rings are parts at local x -2 and 2, so their colliders turn on only while
            // the armoire is in use.
            _Rings = new[] { Part(armoire, "Ring0", new Vector3(-2, 0, 0)), Part(armoire, "Ring1", new Vector3(2, 0, 0)) };
            _DoorOpen = AnimationWith(Make("ArmoireDoor"), "ArmoireDoorOpen");
            _Door = Add<ArmoireDoorPuzzle>(armoire, ("_UniqueName", "ArmoireDoor"), ("_OnWinAnimations", new List<Animation> { _DoorOpen }), ("_OnWinAudioSource", Source("Unlock")),
                ("_SelectableObjectParent", _Object), ("_DoorParent", _DoorOpen.transform), ("_RandomArmoireSFX", Make("ArmoireSounds")),
                ("_CollidersToDisableOnVictory", new List<Collider> { armoire.GetComponent<Collider>() }));
            List<ArmoireDoorPuzzleRing> rings = new List<ArmoireDoorPuzzleRing>();
            for (int i = 0; i < _Rings.Length; i++)
            {
                // 40 - 20 * i starts ring 0 at 40 degrees and ring 1 at 20 degrees.
                rings.Add(Add<ArmoireDoorPuzzleRing>(_Rings[i], ("_PuzzleParent", _Door), ("_StartRotation", 40f - 20f * i)));
            }
            // Set after the rings exist, because each ring is built with the door as its parent.
            Host.SetField(_Door, "_PuzzleRings", rings);
            GameObject socket = Make("RingSocket", SocketPlace);
            _SocketLine = Make("SocketLine").AddComponent<TMPro.TextMeshPro>();
            Add<ArmoireDoorPuzzleAddRingFromInventory>(socket, ("_DoorPuzzle", _Door), ("_Collider", socket.AddComponent<BoxCollider>()), ("_RingInventoryName", "ArmoireRing"),
                ("_AssociatedWaypoint", _A), ("_SubtitleObject", _SocketLine), ("_AudioSource", socket.AddComponent<AudioSource>()), ("_InsertClip", Clip("RingInsert")));
        }

        [Fact]
        public void RugSlidesAfterTheScareAndThePiecesCompleteTheMosaic()
        {
            Load("House", BuildBathroomAndBedroom);
            // Before the bathroom scare the click does nothing: 1.5 s later the rug is still in
            // place, nothing is saved and the slot stays off.
            AimAndClick(RugPlace);
            Run(1.5f);
            Assert.True(RugPlace == _Rug.position);
            Assert.False(PersistentData.Instance.RugMoved);
            Assert.False(_Slot.enabled);

            // With the story past the scare and the house reloaded, the click marks the rug as
            // moved at once. The 1.4 s run covers the 1.2 s slide, leaving the rug near x = -2.
            PersistentData.Instance.StoryProgress = LinearStoryProgress.PostBathroomScare;
            Load("House", BuildBathroomAndBedroom);
            AimAndClick(RugPlace);
            Assert.True(PersistentData.Instance.RugMoved);
            Run(1.4f);
            Assert.InRange(_Rug.position.x, -2.01f, -1.99f);
            Assert.True(_Slot.enabled);

            // Holding only piece 1, the click records it, takes it from the inventory and leaves
            // the slot on, with the mosaic still Unstarted.
            Inventory.Instance.AddToInventory("MosiacPiece1");
            AimAndClick(SlotPlace);
            Assert.True(PersistentData.Instance.GetMosiacPieceEntered("MosiacPiece1"));
            Assert.False(Inventory.Instance.HasPrefab("MosiacPiece1"));
            Assert.True(_Slot.enabled);
            Assert.Equal(PuzzleState.Unstarted, _Mosaic.GetCurrentState());

            Inventory.Instance.AddToInventory("MosiacPiece2");
            // The aim is still on the slot, so a bare click adds piece 2. The slot turns off, a
            // fresh PersistentData reads Completed, and the win animation plays.
            Click();
            Assert.False(_Slot.enabled);
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Mosaic));
            Assert.True(_MosaicWin.isPlaying);

            Load("House", BuildBathroomAndBedroom);
            // After the reload the slot is off and the rug starts at its end point, so both come
            // from the save.
            Host.Frame(FrameTime);
            Assert.False(_Slot.enabled);
            Assert.True(RugPlace + new Vector3(-1, 0, 0) == _Rug.position);
        }

        private void TurnRing(GameObject inRing, int inSwipes)
        {
            // Aims at the ring, then swipes left inSwipes times.
            Aim(inRing.transform.position);
            for (int i = 0; i < inSwipes; i++)
            {
                Swipe(-0.3f, 0f);
            }
        }

        [Fact]
        public void RingFromTheInventoryStartsTheDoorAndRingsAtZeroOpenIt()
        {
            Load("House", BuildBathroomAndBedroom);
            // Without the ring in the inventory, the socket shows the missing-ring line and ring 1
            // stays hidden.
            AimAndClick(SocketPlace);
            Assert.Equal("One of the rings is missing.", _SocketLine.text);
            Assert.False(_Rings[1].activeSelf);

            // With the ring held, clicking the socket shows ring 1, saves the door as Started and
            // removes the ring from the inventory.
            Inventory.Instance.AddToInventory("ArmoireRing");
            Click();
            Assert.True(_Rings[1].activeSelf);
            Assert.Equal(PuzzleState.Started, new PersistentData().GetPuzzleState(_Door));
            Assert.False(Inventory.Instance.HasPrefab("ArmoireRing"));

            TakeIntoUse();
            // These counts fit a 20-degree turn per swipe. Ring 1 goes from 20 to 0. Ring 0 goes
            // from 40 through 11 turns, 220 degrees, to 180.
            TurnRing(_Rings[0], 11);
            TurnRing(_Rings[1], 1);
            // A ring half turned, at 180 degrees, is not back at zero.
            Assert.Equal(PuzzleState.Started, _Door.GetCurrentState());
            // Nine more swipes take ring 0 a further 180 degrees, back to zero. The door completes
            // at once, but the animation starts about a second later; then the lock sits under the
            // door and the sounds object is gone.
            TurnRing(_Rings[0], 9);
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Door));
            Assert.False(_DoorOpen.isPlaying);
            Run(1.1f);
            Assert.True(_DoorOpen.isPlaying);
            Assert.Same(_DoorOpen.transform, _Door.transform.parent);
            Assert.Null(GameObject.Find("ArmoireSounds"));
        }
    }
}

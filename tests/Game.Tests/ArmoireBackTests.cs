/*
 * Builds the armoire back puzzle and its dead body scare in code and plays through them.
 * BuildArmoire, the builder handed to Load, makes three wheels with coloured pieces, wires the
 * centre wheel to slot 3 of the two side wheels through reflection, and adds the gem slot, a
 * hidden key spawner and the scare with its ghosts, moths and sounds. One test goes from the gem
 * to the win, the scare and the ghost's flicker; the other starts with the scare already seen.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using PieceColor = ArmoireBackDoorPuzzleRotatorPiece.Color;

namespace Game.Tests
{
    /// <summary>
    /// The armoire's back, started with the gem, and the dead body scare that follows.
    /// </summary>
    public class ArmoireBackTests : PuzzleTest
    {
        /// <summary>
        /// GemSlot places the gem inserter and is also the point the first test clicks, so the two
        /// stay in step; GhostPlace does the same for the look-up ghost, which the test later looks
        /// towards.
        /// </summary>
        private static readonly Vector3 GemSlot = new Vector3(1.5f, EyeHeight, 2.5f);
        private static readonly Vector3 GhostPlace = new Vector3(-3, EyeHeight, 0);

        private ArmoireBackDoorPuzzle _Puzzle;
        private GameObject[] _Wheels;
        private Animation _BackDoor;
        private AudioSource _Crying;
        private GameObject _GhostPos1;
        private GameObject _Moths;
        private GameObject _FinalKey;
        private GameObject _Ghost;

        /// <summary>
        /// Makes one child per colour under the wheel, named after the wheel plus the index
        /// (LeftWheelPiece0 to LeftWheelPiece3), and returns them in the colours' order.
        /// </summary>
        private ArmoireBackDoorPuzzleRotatorPiece[] Pieces(GameObject inWheel, params PieceColor[] inColors)
        {
            ArmoireBackDoorPuzzleRotatorPiece[] pieces = new ArmoireBackDoorPuzzleRotatorPiece[inColors.Length];
            for (int i = 0; i < inColors.Length; i++)
            {
                GameObject piece = Make(inWheel.name + "Piece" + i, Vector3.zero, inWheel.transform);
                piece.AddComponent<MeshRenderer>();
                pieces[i] = Add<ArmoireBackDoorPuzzleRotatorPiece>(piece, ("_Color", inColors[i]));
            }
            return pieces;
        }

        private static GameObject WithGhostGirl(GameObject inObject)
        {
            Make("GhostGirl", inObject.transform.position, inObject.transform).AddComponent<MeshRenderer>().material = Host.Asset<Material>("Ghost");
            return inObject;
        }

        private void BuildArmoire()
        {
            GameObject armoire = BuildPuzzleObject("ArmoireBack");
            // The order is left, right, centre; the test turns _Wheels[0] and then _Wheels[2], so
            // this order matters.
            _Wheels = new[] { Part(armoire, "LeftWheel", new Vector3(-3, 0, 0)), Part(armoire, "RightWheel", new Vector3(3, 0, 0)), Part(armoire, "CenterWheel", Vector3.zero) };
            _BackDoor = AnimationWith(Make("BackDoor"), "BackDoorOpen");
            _Puzzle = Add<ArmoireBackDoorPuzzle>(armoire, ("_UniqueName", "ArmoireBack"), ("_OnWinAnimations", new List<Animation> { _BackDoor }), ("_SelectableObjectParent", _Object),
                ("_PieceSelectedMaterial", Host.Asset<Material>("Selected")), ("_DefaultMaterial", Host.Asset<Material>("Default")));
            // Left holds blue, blue, red, blue and right holds red, red, red, blue with red as its
            // winning colour; the test wins with one left turn then one centre turn, so changing
            // these orders can change which turns win.
            ArmoireBackDoorPuzzleRotator left = Add<ArmoireBackDoorPuzzleRotator>(_Wheels[0], ("_PuzzleParent", _Puzzle),
                ("_Pieces", Pieces(_Wheels[0], PieceColor.Blue, PieceColor.Blue, PieceColor.Red, PieceColor.Blue)));
            ArmoireBackDoorPuzzleRotator right = Add<ArmoireBackDoorPuzzleRotator>(_Wheels[1], ("_PuzzleParent", _Puzzle), ("_WinningColor", PieceColor.Red),
                ("_Pieces", Pieces(_Wheels[1], PieceColor.Red, PieceColor.Red, PieceColor.Red, PieceColor.Blue)));
            ArmoireBackDoorPuzzleCenterRotator center = Add<ArmoireBackDoorPuzzleCenterRotator>(_Wheels[2], ("_PuzzleParent", _Puzzle), ("_Pieces", new ArmoireBackDoorPuzzleRotatorPiece[2]));
            // The pointer type is nested and non-public, so its list is made by reflection; if it
            // is renamed, GetNestedType returns null and MakeGenericType throws.
            System.Type pointerType = typeof(ArmoireBackDoorPuzzleCenterRotator).GetNestedType("ArmoireRotatorSlotPointer", System.Reflection.BindingFlags.NonPublic);
            System.Collections.IList pointers = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(pointerType));
            // Each pointer ties the centre wheel to index 3 of one side wheel, the last piece,
            // which is blue on both.
            foreach (ArmoireBackDoorPuzzleRotator wheel in new[] { left, right })
            {
                object pointer = System.Activator.CreateInstance(pointerType);
                Host.SetField(pointer, "Rotator", wheel);
                Host.SetField(pointer, "Index", 3);
                pointers.Add(pointer);
            }
            Host.SetField(center, "_SlotPointers", pointers);
            // The puzzle's rotator list holds the two side wheels and not the centre one.
            Host.SetField(_Puzzle, "_Rotators", new List<ArmoireBackDoorPuzzleRotator> { left, right });

            GameObject slot = Make("GemSlot", GemSlot);
            Add<ArmoireBackPuzzleGemInserter>(slot, ("_GemToMatch", new ArmoireBackPuzzleGemInserter.ArmoirePuzzleGemMatcher { InventoryItemName = "Gem" }),
                ("_Collider", slot.AddComponent<BoxCollider>()), ("_AssociatedWaypoint", _A), ("_PuzzleParent", _Puzzle),
                ("_BackPuzzleAudioSource", slot.AddComponent<AudioSource>()), ("_InsertAudioClip", Clip("GemInsert")));

            // The key item stands at the point clicked after the scare; its 1 s inspection
            // transition is why the test waits 1.1 s before its next click.
            GameObject keyItem = Make("FinalKeyItem", new Vector3(-1.5f, EyeHeight, 2));
            keyItem.AddComponent<BoxCollider>();
            Add<SelectableInventoryItem>(keyItem, ("_TapToAddText", Make("KeyText", Vector3.zero, keyItem.transform).AddComponent<TMPro.TextMeshPro>()),
                ("_WaypointName", "A"), ("_InInventoryPrefabName", "FinalKey2InventoryItem"), ("_InpectionTransitionTime", 1f));
            // The same object is both the FinalKeyItem prefab and what the spawner on the inactive
            // _FinalKey spawns.
            Host.RegisterPrefab("FinalKeyItem", keyItem);
            _FinalKey = Make("FinalKey");
            Add<ObjectStatePrefabSpawner>(_FinalKey, ("_ToSpawn", keyItem)).UniqueName = "FinalKeySpawner";
            _FinalKey.SetActive(false);
            _GhostPos1 = WithGhostGirl(Make("GhostGirlPos1"));
            _GhostPos1.SetActive(false);
            _Ghost = WithGhostGirl(Make("LookUpGhost", GhostPlace));
            _Ghost.AddComponent<BoxCollider>();
            _Ghost.AddComponent<LookCheckScare>();
            _Ghost.SetActive(false);
            _Moths = Make("Moths");
            _Moths.SetActive(false);
            _Crying = Source("Crying", Clip("Crying", 30f));
            GameObject standing = Make("StandingGhost");
            Add<DeadBodyGhostScare>(Make("DeadBodyGhostScare"), ("_UniqueName", "DeadBodyGhostScare"), ("_GhostAnimation", _Ghost.AddComponent<Animator>()), ("_GhostGirlPos1", _GhostPos1),
                ("_GhostCrying", _Crying), ("_GhostLaughing", Clip("Laugh")), ("_MothStinger", Source("Moth", Clip("MothStinger"))), ("_FinalDoorKey", _FinalKey),
                ("_OpenBackDoor", _BackDoor), ("_PuzzleObject", _Object), ("_DoorPuzzle", _Puzzle), ("_Flashlight", _Flashlight),
                ("_Particles", new[] { Make("Moth", Vector3.zero, _Moths.transform).AddComponent<ParticleSystem>() }), ("_NailsAudio", Source("Nails", Clip("Nails"))),
                ("_AmbienceSecondHalf", Clip("SecondHalf", 60f)), ("_FloorScratch", Make("FloorScratch")), ("_StandingGhost", standing),
                ("_StandingGhostFadeIn", standing.AddComponent<MeshRenderer>()), ("_StandingGhostStinger", Clip("StandingStinger")));
            standing.GetComponent<MeshRenderer>().material = Host.Asset<Material>("StandingGhost");
        }

        /// <summary>
        /// Aims at the wheel, makes a horizontal swipe of 0.3 with no vertical part and gives the
        /// turn 0.7 s to play out.
        /// </summary>
        private void TurnWheel(GameObject inWheel)
        {
            Aim(inWheel.transform.position);
            Swipe(0.3f, 0f);
            Run(0.7f);
        }

        [Fact]
        public void GemStartsTheWheelsAndTheWinOpensTheDoorForTheScare()
        {
            Load("House", BuildArmoire);
            Host.Frame(FrameTime);
            // The puzzle object's collider stays off until the gem is inserted, which also stores
            // Started.
            Assert.False(_Object.GetComponent<Collider>().enabled);
            Inventory.Instance.AddToInventory("Gem");
            AimAndClick(GemSlot);
            Assert.Equal(PuzzleState.Started, new PersistentData().GetPuzzleState(_Puzzle));
            Assert.True(_Object.GetComponent<Collider>().enabled);

            TakeIntoUse();
            TurnWheel(_Wheels[0]);
            Assert.Equal(PuzzleState.Started, _Puzzle.GetCurrentState());
            TurnWheel(_Wheels[2]);
            // Straight after the winning centre turn the stored state is still Started; the door
            // animation and Completed appear after the 1.1 s wait.
            Assert.Equal(PuzzleState.Started, new PersistentData().GetPuzzleState(_Puzzle));
            Run(1.1f);
            Assert.True(_BackDoor.isPlaying);
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Puzzle));

            // The scare's steps are awaited in order, crying, first ghost position, moths, key,
            // each with its own timeout in seconds.
            RunUntil(() => _Crying.isPlaying, 6f);
            RunUntil(() => _GhostPos1.activeSelf, 3f);
            RunUntil(() => _Moths.activeSelf, 6f);
            RunUntil(() => _FinalKey.activeSelf, 3f);
            Assert.True(PersistentData.Instance.GetScareSeen("DeadBodyGhostScare"));

            // Facing the ghost's place while taking the key shows the look-up ghost and starts the
            // flicker; the ghost hides again once the flicker ends within 5 s.
            LookTowards(GhostPlace);
            AimAndClick(new Vector3(-1.5f, EyeHeight, 2));
            Run(1.1f);
            Click();
            Assert.True(_Ghost.activeSelf);
            Assert.True(_Flashlight.flickerOn);
            RunUntil(() => !_Flashlight.flickerOn, 5f);
            Assert.False(_Ghost.activeSelf);
        }

        [Fact]
        public void SeenScareShowsTheKeyAndTheOpenDoor()
        {
            PersistentData.Instance.AddScaresSeen("DeadBodyGhostScare");
            Load("House", BuildArmoire);
            Host.Frame(FrameTime);
            Assert.True(_FinalKey.activeSelf);
            Assert.True(_BackDoor.isPlaying);
            Assert.False(_Crying.isPlaying);
        }
    }
}

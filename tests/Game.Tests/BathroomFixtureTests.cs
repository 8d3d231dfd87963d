/*
 * Checks the sink and the bathroom door, two puzzles that each take an inventory item, spawn a
 * placed copy of it and then act on a second click. BuildBathroom gives the player one waypoint,
 * registers the spawnable SinkHandle and BathroomKey prefabs, and builds the sink with faucet,
 * mirror, water and subtitle, and the door with its sounds, animation and hidden scare. Each test
 * plays its puzzle through, then loads the scene again to see what is restored.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The sink and the bathroom door.
    /// </summary>
    public class BathroomFixtureTests : HouseTest
    {
        private static readonly Vector3 SinkPlace = new Vector3(-1, EyeHeight, 2);
        private static readonly Vector3 DoorPlace = new Vector3(1, EyeHeight, 2);

        private SinkPuzzle _Sink;
        private FaucetStates _Faucet;
        private Renderer _Mirror;
        private AudioSource _Water;
        private TMPro.TextMeshPro _SinkLine;
        private BathroomDoorHandle _Door;
        private Animation _DoorOpen;
        private AudioSource _Rattle;
        private AudioSource _Shower;
        private GameObject _Scare;

        /// <summary>
        /// Registers the new object as a prefab under its own name; the tests find spawned copies
        /// by that name plus (Clone).
        /// </summary>
        private static GameObject Prefab(string inName)
        {
            GameObject go = Make(inName);
            Host.RegisterPrefab(inName, go);
            return go;
        }

        private void BuildBathroom()
        {
            Waypoint a = MakeWaypoint("A", Vector3.zero);
            BuildPlayer(a, a);
            Prefab("SinkHandle");
            // These registered names are the ones spawned on use; the inventory items the puzzles
            // take are different names ending in InventoryItem.
            Prefab("BathroomKey");

            GameObject sink = Make("Sink", SinkPlace);
            sink.AddComponent<BoxCollider>();
            GameObject faucet = Make("Faucet");
            // Child order matters: the test reads child 2, Fog, to see the fog come on.
            foreach (string child in new[] { "Stream", "Particles", "Fog" })
            {
                Make(child, Vector3.zero, faucet.transform);
            }
            _Faucet = Add<FaucetStates>(faucet, ("minX", 0.1f), ("maxX", 1f), ("minY", 0.1f), ("maxY", 1.5f), ("scaleSpeed", 2f));
            _Mirror = Make("Mirror").AddComponent<MeshRenderer>();
            _Mirror.material = Host.Asset<Material>("MirrorFog");
            _Water = Source("Water", Clip("WaterRunning", 10f));
            _SinkLine = Make("SinkLine").AddComponent<TMPro.TextMeshPro>();
            _Sink = Add<SinkPuzzle>(sink, ("_UniqueName", "Sink"), ("_SinkHandlePrefabName", "SinkHandleInventoryItem"), ("_SinkHandleToSpawnPrefabName", "SinkHandle"),
                ("_SinkHandlePosition", Make("HandleSpot", SinkPlace).transform), ("_AssociatedWaypoint", a), ("_TempFaucet", _Faucet), ("_MirrorFogRenderer", _Mirror),
                ("_SinkHandleAudioSource", Source("Handle", Clip("Squeak"))), ("_WaterRunningAudioSource", _Water), ("_SubtitleObject", _SinkLine));

            GameObject door = Make("BathroomDoor", DoorPlace);
            door.AddComponent<BoxCollider>();
            _DoorOpen = AnimationWith(door, "BathroomDoorOpen");
            _Rattle = Source("Rattle");
            _Shower = Source("Shower");
            _Shower.gameObject.AddComponent<AudioLowPassFilter>();
            _Scare = Make("BathroomScare");
            _Scare.SetActive(false);
            _Door = Add<BathroomDoorHandle>(door, ("_UniqueName", "BathroomDoor"), ("_OnHighlightGameObject", Make("DoorHighlight")), ("_KeyHolePosition", Make("KeyHole", DoorPlace).transform),
                ("_DoorOpenAudioSource", Source("DoorOpen", Clip("Creak"))), ("_DoorHandleRattleAudioSource", _Rattle), ("_KeyInsertClip", Clip("KeyInsert")),
                ("_DoorRattleClip", Clip("DoorRattle")), ("_DoorOpenAnim", _DoorOpen), ("_KeyPrefabName", "BathroomKeyInventoryItem"), ("_AssociatedWaypoint", a),
                ("_KeyToSpawnPrefabName", "BathroomKey"), ("_ShoweringLoopSource", _Shower), ("_BathroomScare", _Scare));
        }

        [Fact]
        public void HandleGoesOnThenTheWaterRunsAndTheMirrorFogs()
        {
            Load("House", BuildBathroom);
            // Without the handle in the inventory a click spawns nothing and leaves the sink
            // Unstarted.
            AimAndClick(SinkPlace);
            Assert.Null(GameObject.Find("SinkHandle(Clone)"));
            Assert.Equal(PuzzleState.Unstarted, _Sink.GetCurrentState());

            Inventory.Instance.AddToInventory("SinkHandleInventoryItem");
            // With the handle held, the next click places a copy, takes the item out of the
            // inventory and stores Started.
            Click();
            Assert.NotNull(GameObject.Find("SinkHandle(Clone)"));
            Assert.False(Inventory.Instance.HasPrefab("SinkHandleInventoryItem"));
            Assert.Equal(PuzzleState.Started, new PersistentData().GetPuzzleState(_Sink));
            Assert.Equal("The handle fits onto the tap.", _SinkLine.text);

            // A second click turns the faucet on; 4 s later the fog child is active and the mirror
            // material's alpha sits near 0.3.
            Click();
            Assert.Equal(FaucetStates.State.On, _Faucet.StateOfFaucet);
            Assert.True(_Water.isPlaying);
            Run(4f);
            Assert.True(_Faucet.transform.GetChild(2).gameObject.activeSelf);
            Assert.InRange(_Mirror.material.GetColor("_Color").a, 0.29f, 0.31f);

            // On reload the handle is spawned again, the sink reads Completed and the water plays,
            // so turning the water on is what completes it.
            Load("House", BuildBathroom);
            Host.Frame(FrameTime);
            Assert.NotNull(GameObject.Find("SinkHandle(Clone)"));
            Assert.Equal(PuzzleState.Completed, _Sink.GetCurrentState());
            Assert.True(_Water.isPlaying);
        }

        [Fact]
        public void DoorRattlesWithoutTheKeyOpensWithItAndArmsTheScare()
        {
            Load("House", BuildBathroom);
            AimAndClick(DoorPlace);
            // One source plays both the rattle and, once the key is used, the key insert, so its
            // clip name tells which of the two happened.
            Assert.Equal("DoorRattle", _Rattle.clip.name);
            Assert.Equal("The door is locked.", SubtitleShown);
            Assert.Equal(PuzzleState.Unstarted, _Door.GetCurrentState());

            Inventory.Instance.AddToInventory("BathroomKeyInventoryItem");
            Click();
            Assert.Equal("KeyInsert", _Rattle.clip.name);
            Assert.NotNull(GameObject.Find("BathroomKey(Clone)"));
            Assert.False(Inventory.Instance.HasPrefab("BathroomKeyInventoryItem"));
            Assert.Equal(PuzzleState.Started, new PersistentData().GetPuzzleState(_Door));

            // The second click opens the door, stores Completed, shows the scare and sets the
            // shower's low-pass cutoff to 10000.
            Click();
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(_Door));
            Assert.True(_DoorOpen.isPlaying);
            Assert.True(_Scare.activeSelf);
            Assert.Equal(10000f, _Shower.GetComponent<AudioLowPassFilter>().cutoffFrequency);

            // After a reload the key and the open door come back but the scare stays hidden, so
            // restoring the opened door does not show it.
            Load("House", BuildBathroom);
            Host.Frame(FrameTime);
            Assert.NotNull(GameObject.Find("BathroomKey(Clone)"));
            Assert.True(_DoorOpen.isPlaying);
            Assert.False(_Scare.activeSelf);
        }
    }
}

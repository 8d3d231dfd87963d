/*
 * Covers picking up a spawned item into the inventory, and the inventory wheel. BuildHouse
 * registers the key as a prefab and adds a spawner for it, so the key the tests click is a
 * "KeyItem(Clone)"; it also registers a wheel prefab for each inventory item. The prefab names
 * saved in PersistentData decide both what the wheel shows and whether the spawner makes the key
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Picking up an item, and the inventory wheel.
    /// </summary>
    public class InventoryTests : HouseTest
    {
        private static readonly Vector3 KeyPlace = new Vector3(0, EyeHeight, 2);

        private Waypoint _A;

        /// <summary>
        /// Waypoint A, the player, a spawner for the key item, and the wheel's item prefabs.
        /// </summary>
        private void BuildHouse()
        {
            _A = MakeWaypoint("A", Vector3.zero);
            BuildPlayer(_A, _A);
            GameObject key = Make("KeyItem", KeyPlace);
            key.AddComponent<BoxCollider>();
            // With a 1-second inspection move, the tests run 1.1 seconds to let the key reach the
            // inspection point.
            Add<SelectableInventoryItem>(key, ("_TapToAddText", Make("TapToAdd", KeyPlace, key.transform).AddComponent<TMPro.TextMeshPro>()),
                ("_WaypointName", "A"), ("_InInventoryPrefabName", "KeyInventoryItem"), ("_InpectionTransitionTime", 1f));
            Host.RegisterPrefab("KeyItem", key);
            // The reload check in the first test expects this spawner to make no clone once the
            // key's prefab name is saved.
            Add<ObjectStatePrefabSpawner>(Make("KeySpawner", Vector3.zero, Make("Shelf").transform), ("_ToSpawn", key)).UniqueName = "KeySpawner";
            // One wheel prefab per item, each with a model child for the menu item to rotate.
            foreach (string item in new[] { "KeyInventoryItem", "FlashlightInventoryItem" })
            {
                GameObject menuItem = Make(item);
                Add<InventoryMenuItem>(menuItem, ("_ObjectToRotate", Make(item + "Model", Vector3.zero, menuItem.transform)));
                Host.RegisterPrefab(item, menuItem);
            }
            Make("Touchpad").AddComponent<ControllerSwipe>();
        }

        [Fact]
        public void SpawnedItemIsPickedUpSavedAndNotSpawnedAgain()
        {
            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            GameObject key = GameObject.Find("KeyItem(Clone)");
            Assert.True(KeyPlace == key.transform.position);

            // The first click selects the key and puts the player in InspectingObject. A second
            // click and 1.1 seconds bring the key to the item inspection point, still not in the
            // inventory.
            AimAndClick(KeyPlace);
            Assert.Equal(Player.State.InspectingObject, _Player.CurrentState);
            Click();
            Run(1.1f);
            Assert.True(_ItemInspectionPoint.position == key.transform.position);
            Assert.False(Inventory.Instance.HasPrefab("KeyInventoryItem"));

            // A third click adds it: the object is destroyed (Unity's == null holds) and its
            // prefab name is in the live inventory and in a new PersistentData. The AddToInventory
            // clip plays.
            Click();
            Assert.True(key == null);
            Assert.True(Inventory.Instance.HasPrefab("KeyInventoryItem"));
            Assert.Contains("KeyInventoryItem", new PersistentData().InventoryPrefabs);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            Assert.Equal("AddToInventory", _PlayerAudio.clip.name);

            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            Assert.Null(GameObject.Find("KeyItem(Clone)"));
        }

        [Fact]
        public void AppButtonOpensTheWheelWithTheItemsAndClosesItBackAtTheWaypoint()
        {
            // The second name has no registered prefab.
            PersistentData.Instance.InventoryPrefabs = new List<string> { "KeyInventoryItem", "MissingInventoryItem" };
            Load("House", BuildHouse);
            Host.Frame(FrameTime);

            Host.AppButton();
            Host.Frame(FrameTime);
            Assert.Equal(Player.State.Inventory, _Player.CurrentState);
            Assert.True(_InventoryRoom.gameObject.activeSelf);
            // Opening the wheel moves the player to (20, EyeHeight, 0); the items spawn one frame
            // later.
            Assert.True(new Vector3(20, EyeHeight, 0) == _Player.transform.position);
            Host.Frame(FrameTime);
            Transform spawnPoint = GameObject.Find("InventorySpawnPoint").transform;
            Transform key = GameObject.Find("KeyInventoryItem(Clone)").transform;
            Assert.True(spawnPoint.position + new Vector3(0, 0, 0.25f) == key.position);
            // The item with no prefab leaves its place empty; the ones after it still come.
            float radians = 2f / 3f * Mathf.PI * 2;
            // Slots are spread by list index over the whole list, so item i of n sits at angle i /
            // n × 2π, radius 0.25. With n = 3 the key (index 0) is at +z and the flashlight (index
            // 2) at 240 degrees, an offset of about (-0.2165, 0, -0.125).
            Assert.True(spawnPoint.position + new Vector3(Mathf.Sin(radians) * 0.25f, 0, Mathf.Cos(radians) * 0.25f) == GameObject.Find("FlashlightInventoryItem(Clone)").transform.position);

            // A touch dragged from 0.5 to 0.6 across turns the wheel parent about 32 to 33 degrees
            // round y. That carries the key from +z to x ≈ 0.25 × sin(32.5°) ≈ 0.134 past the
            // spawn point.
            Host.Touch(new Vector2(0.5f, 0.5f));
            Host.Frame(FrameTime);
            Host.Touch(new Vector2(0.6f, 0.5f));
            Host.Frame(FrameTime);
            Host.ReleaseTouch();
            Assert.InRange(key.parent.rotation.eulerAngles.y, 32f, 33f);
            Assert.True(key.position.x > spawnPoint.position.x + 0.1f);

            // Closing puts the player back at waypoint A, destroys the wheel items and plays
            // ComeFromInventory.
            Host.AppButton();
            Host.Frame(FrameTime);
            Assert.False(_InventoryRoom.gameObject.activeSelf);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            Assert.True(new Vector3(0, EyeHeight, 0) == _Player.transform.position);
            Assert.Null(GameObject.Find("KeyInventoryItem(Clone)"));
            Assert.Equal("ComeFromInventory", _PlayerAudio.clip.name);
        }

        /// <summary>
        /// An item picked up while the wheel is open: closing the wheel still goes back to standing.
        /// </summary>
        [Fact]
        public void ItemAddedWithTheWheelOpenClosesBackToStanding()
        {
            Load("House", BuildHouse);
            Host.Frame(FrameTime);
            Host.AppButton();
            Host.Frame(FrameTime);
            // The key is clicked while the player is in the Inventory state; after the pickup,
            // closing the wheel still returns to Stationary with the flashlight shown.
            AimAndClick(KeyPlace);
            Run(1.1f);
            Click();
            Assert.True(Inventory.Instance.HasPrefab("KeyInventoryItem"));

            Host.AppButton();
            Host.Frame(FrameTime);
            Assert.Equal(Player.State.Stationary, _Player.CurrentState);
            Assert.True(_Flashlight.gameObject.activeSelf);
        }
    }
}

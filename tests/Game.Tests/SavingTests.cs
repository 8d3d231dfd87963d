/*
 * Checks that PersistentData writes progress to its save file and that a new instance reads it
 * back. The first test sets a long list of progress items through PersistentData.Instance and
 * compares each one from a fresh PersistentData, which only has what was saved. The second test
 * repeats updates and names, then counts each name in the raw save file. This shows the stored
 * lists hold each entry once, and that an entry added to the list the InventoryPrefabs getter
 * returns never reaches the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SavingTests : GameTest
    {
        /// <summary>
        /// Every progress item PersistentData holds is written to the save file and read back
        /// by a new run.
        /// </summary>
        [Fact]
        public void EveryProgressItemSurvivesANewRun()
        {
            // Components go on a bare GameObject just to carry the unique names and states that
            // PersistentData takes from them.
            GameObject go = new GameObject("Saved");
            SelectableObject selectable = go.AddComponent<SelectableObject>();
            Host.SetField(selectable, "_UniqueName", "JewelBox");
            selectable.IsInSecondaryState = true;
            MusicSliderPuzzle puzzle = go.AddComponent<MusicSliderPuzzle>();
            Host.SetField(puzzle, "_UniqueName", "MusicSlider");
            Host.SetField(puzzle, "_CurrentState", PuzzleState.Completed);
            ObjectStatePrefabSpawner spawner = go.AddComponent<ObjectStatePrefabSpawner>();
            spawner.UniqueName = "KeySpawner";

            PersistentData data = PersistentData.Instance;
            data.LastWaypointName = "BedroomWaypoint2";
            data.InventoryPrefabs = new List<string> { "FlashlightInventoryItem", "RingInventoryItem" };
            // The selectable is passed as a SerializableSelectableObject built from it, not as the
            // component itself.
            data.UpdateSelectableObjectStatus(new SelectableObject.SerializableSelectableObject(selectable));
            data.UpdatePuzzle(puzzle);
            data.AddToDontSpawnList(spawner);
            data.StoryProgress = LinearStoryProgress.PostBathroomScare;
            data.AddScaresSeen("BathroomScare");
            // Final key index 1 comes back as the second of three flags: false, true, false.
            data.SetFinalKeyUsed(1);
            data.TransitionToHouseVOIndex = 2;
            data.SetMosiacPiecesUsed("MosiacPiece1");
            data.RugMoved = true;
            data.ComingFromGame = true;
            data.AddPicturePlaced("Picture1");

            // A new PersistentData rather than Instance, so every value checked below must come
            // from the file.
            PersistentData read = new PersistentData();
            Assert.Equal("BedroomWaypoint2", read.LastWaypointName);
            Assert.Equal(new[] { "FlashlightInventoryItem", "RingInventoryItem" }, read.InventoryPrefabs);
            SelectableObject.SerializableSelectableObject readObject = read.GetSelectableObjectData("JewelBox");
            Assert.True(readObject.IsInSecondaryState);
            // AtOrigin is expected even though the test never set a state on the selectable.
            Assert.Equal(SelectableObject.State.AtOrigin, readObject.State);
            Assert.Equal(PuzzleState.Completed, read.GetPuzzleState(puzzle));
            Assert.False(read.ShouldPrefabSpawnerSpawn(spawner));
            Assert.Equal(LinearStoryProgress.PostBathroomScare, read.StoryProgress);
            Assert.True(read.GetScareSeen("BathroomScare"));
            Assert.Equal(new[] { false, true, false }, read.GetFinalKeysUsed());
            Assert.Equal(2, read.TransitionToHouseVOIndex);
            Assert.True(read.GetMosiacPieceEntered("MosiacPiece1"));
            Assert.True(read.RugMoved);
            Assert.True(read.ComingFromGame);
            Assert.True(read.GetPicturePlaced("Picture1"));
        }

        /// <summary>
        /// Objects and puzzles are replaced by name, not added twice; repeated spawner, scare and
        /// mosaic names are kept once; the inventory getter hands out a copy.
        /// </summary>
        [Fact]
        public void UpdatesReplaceByNameAndRepeatsAreKeptOnce()
        {
            GameObject go = new GameObject("Saved");
            SelectableObject selectable = go.AddComponent<SelectableObject>();
            Host.SetField(selectable, "_UniqueName", "JewelBox");
            MusicSliderPuzzle puzzle = go.AddComponent<MusicSliderPuzzle>();
            Host.SetField(puzzle, "_UniqueName", "MusicSlider");
            ObjectStatePrefabSpawner spawner = go.AddComponent<ObjectStatePrefabSpawner>();
            spawner.UniqueName = "KeySpawner";

            PersistentData data = PersistentData.Instance;
            data.UpdateSelectableObjectStatus(new SelectableObject.SerializableSelectableObject(selectable));
            // Saved, changed, then saved again under the same name JewelBox. The later snapshot
            // must replace the first, as the read-back below shows.
            selectable.IsInSecondaryState = true;
            data.UpdateSelectableObjectStatus(new SelectableObject.SerializableSelectableObject(selectable));
            Host.SetField(puzzle, "_CurrentState", PuzzleState.Started);
            data.UpdatePuzzle(puzzle);
            Host.SetField(puzzle, "_CurrentState", PuzzleState.Completed);
            data.UpdatePuzzle(puzzle);
            // Each spawner, scare and mosaic name is passed twice, yet the file must hold each
            // once.
            for (int i = 0; i < 2; i++)
            {
                data.AddToDontSpawnList(spawner);
                data.AddScaresSeen("BathroomScare");
                data.SetMosiacPiecesUsed("MosiacPiece1");
            }
            data.InventoryPrefabs.Add("NotSaved");

            // User.ow under Application.persistentDataPath is the save file. Each name appearing
            // exactly once shows that no entry was stored twice.
            string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "User.ow"));
            foreach (string name in new[] { "JewelBox", "MusicSlider", "KeySpawner", "BathroomScare", "MosiacPiece1" })
            {
                Assert.Single(Regex.Matches(file, name));
            }
            Assert.DoesNotContain("NotSaved", file);
            Assert.True(new PersistentData().GetSelectableObjectData("JewelBox").IsInSecondaryState);
            Assert.Equal(PuzzleState.Completed, new PersistentData().GetPuzzleState(puzzle));
            // A puzzle never saved reads back as Unstarted.
            Assert.Equal(PuzzleState.Unstarted, new PersistentData().GetPuzzleState(go.AddComponent<ClockHandsPuzzle>()));
        }
    }
}

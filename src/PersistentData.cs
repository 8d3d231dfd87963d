/*
 * Keeps the game's saved progress in one serializable blob, loaded from a JSON file under
 * Application.persistentDataPath when the lazily created Instance is first read. Each property and
 * method reads or edits that blob in memory, and most setters and add methods then rewrite the
 * whole file, so each change is saved immediately. Keyed lists match entries by name with linear
 * scans, and puzzles are kept as one JSON string each inside the blob. ClearFile deletes the file
 * and resets the blob to defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[System.Serializable]
public class PersistentData
{
    /// <summary>
    /// Data that will be saved to file.
    /// </summary>
    [System.Serializable]
    private class DataBlob
    {
        public bool BathroomRugMoved = false;
        public int LastIntroVO;
        public bool ComingFromGame = false;
        public string LastWaypointName = string.Empty;
        public List<string> InventoryPrefabs = new List<string>();
        public List<string> SerializeTest = new List<string>();
        public List<SelectableObject.SerializableSelectableObject> SelectableObjects = new List<SelectableObject.SerializableSelectableObject>();
        public List<string> Puzzles = new List<string>();
        public List<string> DontSpawnPrefabSpawners = new List<string>();
        public List<string> ScaresSeen = new List<string>();
        public List<string> PicturesPlaced = new List<string>();
        public bool[] FinalKeysUsed = new bool[3];
        public List<string> MosiacPiecesEntered = new List<string>();
        public string StoryProgress = string.Empty;
    }

    /// <summary>
    /// The data that we're currently storing.
    /// </summary>
    private DataBlob _Data = new DataBlob();

    private string _LastWaypointName;

    /// <summary>
    /// Filename of the save data.
    /// </summary>
    private string _SaveFile = "User.ow";

    /// <summary>
    /// Loading happens in the constructor, so the first read of Instance touches the disk; with no
    /// file yet, the default blob is written out to create it.
    /// </summary>
    public PersistentData()
    {
        LoadFile();
    }

    private static PersistentData _Instance = null;
    public static PersistentData Instance
    {
        get
        {
            // Created on first access; every later call returns the same object and its loaded
            // data.
            if (_Instance == null)
            {
                _Instance = new PersistentData();
            }

            return _Instance;
        }
    }

    public void ClearFile()
    {
        string filePath = Path.Combine(Application.persistentDataPath, _SaveFile);

        // The blob is reset after deleting, but no new file is written until the next saving
        // change.
        File.Delete(filePath);
        _Data = new DataBlob();
    }

    private void LoadFile()
    {
        string filePath = Path.Combine(Application.persistentDataPath, _SaveFile);

        if (!File.Exists(filePath))
        {
            this.WriteFile();
            return;
        }

        string text = File.ReadAllText(filePath);
        // Replaces the whole blob with what the file holds, discarding the defaults in the current
        // one.
        _Data = JsonUtility.FromJson<DataBlob>(text);
    }

    private void WriteFile()
    {
        string filePath = Path.Combine(Application.persistentDataPath, _SaveFile);
        // Serializes the entire blob every time, so each saving setter costs one full write.
        string text = JsonUtility.ToJson(_Data);
        File.WriteAllText(filePath, text);
    }

    /// <summary>
    /// Waypoint to start in.
    /// </summary>
    public string LastWaypointName
    {
        get
        {
            return _Data.LastWaypointName;
        }
        set
        {
            _Data.LastWaypointName = value;
            this.WriteFile();
        }
    }

    public void TestSerialization()
    {
        this.WriteFile();
    }

    public List<string> InventoryPrefabs
    {
        get
        {
            // Returns a copy, so editing the returned list does not change saved data; assign the
            // property to save.
            return new List<string>(_Data.InventoryPrefabs);
        }
        set
        {
            // The setter keeps the caller's list itself, not a copy, then saves.
            _Data.InventoryPrefabs = value;
            this.WriteFile();
        }
    }

    public SelectableObject.SerializableSelectableObject GetSelectableObjectData(string inUniqueName)
    {
        foreach (SelectableObject.SerializableSelectableObject item in _Data.SelectableObjects)
        {
            // Returns the stored instance, so changes to it alter the in-memory blob but are not
            // written until the next save.
            if (item.Name == inUniqueName)
            {
                return item;
            }
        }

        return null;
    }

    public void UpdateSelectableObjectStatus(SelectableObject.SerializableSelectableObject inSerializeObject)
    {
        bool newObj = true;
        // Every entry with a matching Name is replaced, not just the first; an unmatched name is
        // appended.
        for (int i = 0; i < _Data.SelectableObjects.Count; i++)
        {
            if (_Data.SelectableObjects[i].Name == inSerializeObject.Name)
            {
                newObj = false;
                _Data.SelectableObjects[i] = inSerializeObject;
            }
        }

        if (newObj)
        {
            _Data.SelectableObjects.Add(inSerializeObject);
        }

        this.WriteFile();
    }

    public PuzzleState GetPuzzleState(IPuzzle inPuzzle)
    {
        for (int i = 0; i < _Data.Puzzles.Count; i++)
        {
            // Each puzzle is decoded from its JSON string on every lookup; a puzzle with no saved
            // entry reads as Unstarted.
            SerializablePuzzle savedPuzzle = JsonUtility.FromJson<SerializablePuzzle>(_Data.Puzzles[i]);
            if (savedPuzzle.Name == inPuzzle.GetName())
            {
                return savedPuzzle.PuzzleState;
            }
        }

        return PuzzleState.Unstarted;
    }

    public void UpdatePuzzle(IPuzzle inPuzzle)
    {
        bool newPuzzle = true;

        for (int i = 0; i < _Data.Puzzles.Count; i++)
        {
            SerializablePuzzle savedPuzzle = JsonUtility.FromJson<SerializablePuzzle>(_Data.Puzzles[i]);
            if (savedPuzzle.Name == inPuzzle.GetName())
            {
                newPuzzle = false;
                // The stored string is rebuilt from the puzzle's current state through
                // SerializablePuzzle.
                _Data.Puzzles[i] = JsonUtility.ToJson(new SerializablePuzzle(inPuzzle));
            }
        }

        if (newPuzzle)
        {
            _Data.Puzzles.Add(JsonUtility.ToJson(new SerializablePuzzle(inPuzzle)));
        }

        this.WriteFile();
    }

    public bool ShouldPrefabSpawnerSpawn(ObjectStatePrefabSpawner inOSPS)
    {
        foreach (string item in _Data.DontSpawnPrefabSpawners)
        {
            if (item == inOSPS.UniqueName)
            {
                return false;
            }
        }

        return true;
    }

    public void AddToDontSpawnList(ObjectStatePrefabSpawner inOSPS)
    {
        bool alreadyInIt = false;
        // The name is added once, but the file is written even when it was already present.
        foreach (string item in _Data.DontSpawnPrefabSpawners)
        {
            if (item == inOSPS.UniqueName)
            {
                alreadyInIt = true;
            }
        }

        if (!alreadyInIt)
        {
            _Data.DontSpawnPrefabSpawners.Add(inOSPS.UniqueName);
        }

        this.WriteFile();
    }

    public LinearStoryProgress StoryProgress
    {
        get
        {
            // An empty stored value is set to None in memory only; nothing is written here.
            if (String.IsNullOrEmpty(_Data.StoryProgress))
            {
                _Data.StoryProgress = LinearStoryProgress.None.ToString();
            }

            // Enum.Parse throws if the saved text names no LinearStoryProgress member.
            return (LinearStoryProgress)Enum.Parse(typeof(LinearStoryProgress), _Data.StoryProgress);
        }
        set
        {
            _Data.StoryProgress = value.ToString();
            this.WriteFile();
        }
    }

    public bool GetScareSeen(string inScareName)
    {
        return _Data.ScaresSeen.Contains(inScareName);
    }

    public void AddScaresSeen(string inScareName)
    {
        // Repeats are logged and ignored without a write.
        if (_Data.ScaresSeen.Contains(inScareName))
        {
            Debug.LogWarning("SCARE " + inScareName + " ALREADY SEEN!!");
            return;
        }

        _Data.ScaresSeen.Add(inScareName);
        this.WriteFile();
    }

    public void SetFinalKeyUsed(int inKeyIndex)
    {
        // inKeyIndex must be 0 to 2, the array's three slots; other values throw before anything
        // is saved.
        _Data.FinalKeysUsed[inKeyIndex] = true;
        this.WriteFile();
    }

    public bool[] GetFinalKeysUsed()
    {
        // A clone is returned, so callers cannot change the saved flags without going through
        // SetFinalKeyUsed.
        return (bool[])_Data.FinalKeysUsed.Clone();
    }

    public int TransitionToHouseVOIndex
    {
        get
        {
            return _Data.LastIntroVO;
        }
        set
        {
            _Data.LastIntroVO = value;
            this.WriteFile();
        }
    }

    public void SetMosiacPiecesUsed(string inMosiacInventoryName)
    {
        if (_Data.MosiacPiecesEntered.Contains(inMosiacInventoryName))
        {
            Debug.LogWarning("Mosiac Piece " + inMosiacInventoryName + " ALREADY Added!");
            return;
        }

        _Data.MosiacPiecesEntered.Add(inMosiacInventoryName);
        this.WriteFile();
    }

    public bool GetMosiacPieceEntered(string inMosiacInventoryName)
    {
        // Exact, case-sensitive name match against the entered list.
        return _Data.MosiacPiecesEntered.Contains(inMosiacInventoryName);
    }

    public bool RugMoved
    {
        get
        {
            return _Data.BathroomRugMoved;
        }
        set
        {
            _Data.BathroomRugMoved = value;
            this.WriteFile();
        }
    }

    public bool ComingFromGame
    {
        get
        {
            return _Data.ComingFromGame;
        }
        set
        {
            _Data.ComingFromGame = value;
            this.WriteFile();
        }
    }

    public bool GetPicturePlaced(string inPictureName)
    {
        return _Data.PicturesPlaced.Contains(inPictureName);
    }

    public void AddPicturePlaced(string inPictureName)
    {
        // Duplicates are logged and skipped without writing, as with scares.
        if (_Data.PicturesPlaced.Contains(inPictureName))
        {
            Debug.LogWarning("SCARE " + inPictureName + " ALREADY SEEN!!");
            return;
        }

        _Data.PicturesPlaced.Add(inPictureName);
        this.WriteFile();
    }
}

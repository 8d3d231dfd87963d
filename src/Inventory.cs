using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class provides an enumeration of all InventoryItems the player
/// can have collected over the course of the game.
/// </summary>
public class Inventory
{
    // the prefab names need to match the names found in the resources folder, these will be used to spawn the objects
    List<string> _PrefabNames = new List<string>();

    public Inventory()
    {
        _PrefabNames = PersistentData.Instance.InventoryPrefabs;
    }

    #region Singleton

    static Inventory _Instance = null;

    /// <summary>
    /// Created lazily on first access and kept for the rest of the run.
    /// </summary>
    public static Inventory Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new Inventory();
            }
            return _Instance;
        }
    }

    #endregion


    public bool HasPrefab(string inPrefabName)
    {
        // Match is exact, case-sensitive string equality.
        List<string> prefabNames = Instance.GetPrefabNames();
        foreach (string s in prefabNames)
        {
            if (inPrefabName == s)
            {
                return true;
            }
        }
        return false;
    }

    public void AddToInventory(string inInventoryItem)
    {
        _PrefabNames.Add(inInventoryItem);
        UpdatePersistentData();
    }

    public void HandleObjectUsed(string inInventoryItem)
    {
        // List.Remove drops only the first matching entry. Duplicates stay, and an absent name
        // changes nothing.
        _PrefabNames.Remove(inInventoryItem);
        UpdatePersistentData();
    }

    private void UpdatePersistentData()
    {
        // Written back after every change.
        PersistentData.Instance.InventoryPrefabs = _PrefabNames;
    }

    public List<string> GetPrefabNames()
    {
        // Returns a copy, so callers can change it without touching the inventory.
        return new List<string>(_PrefabNames);
    }
}

/*
 * Holds one lazily created, process-wide game state shared by scripts: the current player, puzzle
 * and music fader, the selection and inspection fields, a waypoint queue, and public Action fields
 * that other scripts subscribe to and raise. Movement and waypoint settings are fixed values
 * returned by read-only properties.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameInstance
{
    private static GameInstance _Instance = null;
    public static GameInstance Instance
    { 
        get
        {
            if(_Instance == null)
            {
                _Instance = new GameInstance();
            }
            return _Instance;
        }
    }
    /// <summary>
    /// Replaces the shared instance with a new one, so every delegate subscription and reference
    /// held on the old state is dropped; code must read Instance again afterwards.
    /// </summary>
    public void Reset()
    {
        _Instance = new GameInstance();
    }
    public IPuzzle CurrentPuzzle { get; set; }
    public Player CurrentPlayer { get; set; }
    public MusicFader MusicFader { get; set; }

    public float MovementSpeed { get
        {
            return 1.39f;
        } }

    /// <summary>
    /// Plain delegate fields: each is null until something subscribes, and any script can raise or
    /// overwrite them.
    /// </summary>
    public Action<Waypoint> HandleMoveTo;
    public Action HandleMoveStart;
    public Action<string> HandleInventoryObjectBeingExamined;
    public Action<string> HandleInventoryObjectAdded;
    public Action<string> HandleObjectBeingExamined;
    public Action<string> HandleLeavingObjectExamined;
    public Action<string> HandleObjectTransitionToOrigin;
    public Action HandleLeavingObjectInspector;
    public Action<Material> HandleInteractorHighlighted;
    public Action HandleInteractorUnHighlighted;
    public Action<Material> HandleInteractorSelected;
    public Action<Material> HandleInteractorUnSelected;
    public Action HandleLeavingInventory;
    public Action<string> HandlePuzzlesCompleted;
    public Action HandleObjectReturnedToOriginalRotation;
    public Action HandleSubtitleFinishedShowing;
    public Action HandleSubtitleStartedShowing;
    public Action<SwipeType> ControllerSwipeEvent;

    public SelectableObject CurrenlySelectedObject;
    public string CurrentlyInspectedInventoryItem;

    public InventoryRoom InventoryRoomReference;

    public Queue<Waypoint> WayPointQueue = new Queue<Waypoint>();

    public bool OnlyShowImmediateWaypoints { get { return true; } }
    public bool UseFlashMovement { get { return false; } }

    /// <summary>
    /// Reads through CurrentPlayer, so it throws a NullReferenceException if no player has been
    /// set.
    /// </summary>
    public SubtitleManager Subtitles { get { return CurrentPlayer.Subtitles; } }
}

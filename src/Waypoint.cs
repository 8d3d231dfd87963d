using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spot the player walks to. Selecting a shown waypoint walks the player there: straight to it
/// when only the immediate waypoints are shown, else along the Pathfinder's path.
/// </summary>
public class Waypoint : MonoBehaviour, ISelectable
{
    /// <summary>
    /// Index order matches MusicFader's ambiences: 0 bedroom, 1 hallway, 2 bathroom.
    /// </summary>
    public enum Room
    {
        Bedroom,
        Hallway,
        Bathroom
    }

    [SerializeField] private Room _OwnerRoom = Room.Bedroom;
    [SerializeField] private List<Waypoint> _ConnectedWaypoints = new List<Waypoint>();
    [SerializeField] private bool _IsEnabled = true;

    /// <summary>
    /// Raised on selection of an enabled waypoint, before the move; a listener may disable it.
    /// </summary>
    public Action OnWaypointSelected;

    public void OnSelected()
    {
        if (!_IsEnabled)
        {
            return;
        }

        if (OnWaypointSelected != null)
        {
            OnWaypointSelected();
        }

        if (!_IsEnabled)
        {
            return;
        }

        if (GameInstance.Instance.OnlyShowImmediateWaypoints)
        {
            // The player moves only when standing still.
            if (GameInstance.Instance.HandleMoveTo != null)
            {
                GameInstance.Instance.HandleMoveTo(this);
            }
        }
        else
        {
            foreach (Waypoint waypoint in FindObjectOfType<WaypointActivator>().Waypoints)
            {
                waypoint.Visited = false;
                waypoint.Parent = null;
                waypoint.Path = false;
            }

            Pathfinder pathfinder = new Pathfinder();
            List<Waypoint> path = pathfinder.FindPath(GameInstance.Instance.CurrentPlayer.CurrentWaypoint, this) ? pathfinder.GetPath() : new List<Waypoint>();
            // The first waypoint of the path is where the player stands; a move needs one more.
            if (path.Count > 1 && GameInstance.Instance.HandleMoveStart != null)
            {
                for (int i = 1; i < path.Count; i++)
                {
                    GameInstance.Instance.WayPointQueue.Enqueue(path[i]);
                }
                GameInstance.Instance.HandleMoveStart();
            }
        }
    }

    public void WhileSelected()
    {
    }

    public void OnUnSelected()
    {
    }

    public void OnHighlighted()
    {
    }

    public void WhileHighlighted()
    {
    }

    public void OnUnHighlighted()
    {
    }

    public Room OwnerRoom
    {
        get { return _OwnerRoom; }
    }

    public bool IsEnabled
    {
        get { return _IsEnabled; }
        set { _IsEnabled = value; }
    }

    public List<Waypoint> ConnectedWaypoints
    {
        get { return _ConnectedWaypoints; }
    }

    /// <summary>
    /// Marks the Pathfinder writes while it searches.
    /// </summary>
    public bool Visited { get; set; }
    public Waypoint Parent { get; set; }
    public bool Path { get; set; }
}

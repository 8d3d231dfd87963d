using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every waypoint of the scene and each frame shows only those the player can walk to.
/// </summary>
public class WaypointActivator : MonoBehaviour
{
    [SerializeField] private List<Waypoint> _Waypoints = new List<Waypoint>();

    /// <summary>
    /// Returns null when no waypoint has that name.
    /// </summary>
    public Waypoint FindWaypointByName(string inName)
    {
        foreach (Waypoint waypoint in _Waypoints)
        {
            if (waypoint.name == inName)
            {
                return waypoint;
            }
        }

        return null;
    }

    /// <summary>
    /// A waypoint is shown while the player stands still, when it is enabled and, with only the
    /// immediate waypoints shown, connected to the player's waypoint.
    /// </summary>
    private void Update()
    {
        Player player = GameInstance.Instance.CurrentPlayer;
        foreach (Waypoint waypoint in _Waypoints)
        {
            bool reachable = !GameInstance.Instance.OnlyShowImmediateWaypoints || player.CurrentWaypoint.ConnectedWaypoints.Contains(waypoint);
            waypoint.gameObject.SetActive(player.CurrentState == Player.State.Stationary && waypoint.IsEnabled && reachable);
        }
    }

    public List<Waypoint> Waypoints
    {
        get { return _Waypoints; }
    }
}

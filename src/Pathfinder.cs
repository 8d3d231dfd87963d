/*
 * Breadth-first search over Waypoint links. FindPath marks and queues waypoints outward from the
 * start, recording each waypoint's Parent when it is first reached. On reaching the end it walks
 * those parents back to build the path. Both the path and the visit order stay in lists, which
 * callers read through GetPath and GetOrder after the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class Pathfinder
{
    private List<Waypoint> path = new List<Waypoint>();
    private List<Waypoint> order = new List<Waypoint>();
    private Queue<Waypoint> queue = new Queue<Waypoint>();

    public bool FindPath(Waypoint inStart, Waypoint inEnd)
    {
        inStart.Visited = true;

        order.Add(inStart);
        queue.Enqueue(inStart);

        while (queue.Count > 0)
        {
            Waypoint curr = queue.Dequeue();

            if (curr == inEnd)
            {
                // Walks from the end back along Parent links, so the list fills end-first and is
                // reversed below; each waypoint on it is also flagged with Path.
                for (Waypoint waypoint = curr; waypoint != null; waypoint = waypoint.Parent)
                {
                    path.Add(waypoint);
                    waypoint.Path = true;
                }

                path.Reverse();

                return true;
            }

            for (int i = 0; i < curr.ConnectedWaypoints.Count; ++i)
            {
                if (!curr.ConnectedWaypoints[i].Visited && curr.IsEnabled)
                {
                    curr.ConnectedWaypoints[i].Parent = curr;
                    curr.ConnectedWaypoints[i].Visited = true;

                    order.Add(curr.ConnectedWaypoints[i]);
                    queue.Enqueue(curr.ConnectedWaypoints[i]);
                }
            }
        }

        return false;
    }

    public List<Waypoint> GetPath()
    {
        return path;
    }

    public List<Waypoint> GetOrder()
    {
        return order;
    }
}

// Simple Path, Simple Path Follower objects
// Developed with Unity 3.0.0f4

using UnityEngine;
using System.Collections.Generic;

// A path has a type (Loop or PingPong) and an array of
// path waypoints (specified as child objects)
// Access the waypoints by calling GetWaypoint(i)

public class SimplePath : MonoBehaviour
{
    public enum Type
    {
        Loop,
        PingPong
    }

    public Type pathType;

    Transform[] waypoints;
    /// <summary>
    /// Maps a step number to a waypoint index. For PingPong it holds the outward run followed by
    /// the return run, without repeating either end.
    /// </summary>
    int[] indexes;

    public void Awake()
    {
        waypoints = GetWaypoints();
        switch (pathType)
        {
            case Type.Loop:
                indexes = new int[waypoints.Length];
                for (int i = 0; i < waypoints.Length; i++)
                {
                    indexes[i] = i;
                }
                break;
            case Type.PingPong:
                // With 4 waypoints this builds 0,1,2,3,2,1. The length is 4*2-2 = 6, and the
                // second loop writes 2 and 1 after the forward run.
                indexes = new int[waypoints.Length * 2 - 2];
                for (int i = 0; i < waypoints.Length; i++)
                {
                    indexes[i] = i;
                }
                for (int i = 0; i < waypoints.Length - 2; i++)
                {
                    indexes[waypoints.Length + i] = waypoints.Length - i - 2;
                }
                break;
        }
    }

    public Vector3 GetWaypoint(int i)
    {
        // The step wraps by the table length, so with that PingPong table step 6 returns waypoint
        // 0 again.
        return waypoints[indexes[i % indexes.Length]].position;
    }

    public void OnDrawGizmos()
	{
		// Gizmos rebuild the list on every call so edits show in the editor. They always draw the
		// closing edge from the last waypoint to the first, whatever pathType is.
		waypoints = GetWaypoints();
        if (waypoints.Length == 0)
        {
            return;
        }

        for (int i = 0; i < waypoints.Length; i++)
        {
            Gizmos.DrawWireSphere(waypoints[i].position, 0.3f);
            Gizmos.DrawLine(
                waypoints[i].position,
                waypoints[NextIndex(i)].position
            );
        }
    }

    int NextIndex(int i)
    {
        return (i + 1) % waypoints.Length;
    }

    Transform[] GetWaypoints()
    {
        List<Transform> waypointList = new List<Transform>(
            GetComponentsInChildren<Transform>());
        // GetComponentsInChildren includes this object's own transform as well as all deeper
        // descendants, and only this object's own transform is dropped.
        waypointList.Remove(transform);
        // Order comes from string comparison of names, so "WP10" sorts before "WP2".
        waypointList.Sort(delegate(Transform a, Transform b) {
            return a.name.CompareTo(b.name);
        });
        return waypointList.ToArray();
    }
}

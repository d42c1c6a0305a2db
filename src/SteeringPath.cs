// Steering Path object
// Developed with Unity 3.0.0f4

using UnityEngine;
using System.Collections.Generic;

public class SteeringPath : MonoBehaviour
{
    Transform[] markers;
    /// <summary>
    /// segmentLengths[i] is the distance from marker i to the next marker, including the closing
    /// segment from the last marker back to the first.
    /// </summary>
    float[] segmentLengths;
    float pathLength;

    public void Awake()
    {
        markers = GetMarkers();

        int count = markers.Length;
        segmentLengths = new float[count];
        pathLength = 0;
        for (int i = 0; i < count; i++)
        {
            float segmentLength = (
                markers[NextIndex(i)].position - markers[i].position).magnitude;
            segmentLengths[i] = segmentLength;
            pathLength += segmentLength;
        }
    }

    public Vector3 DistanceToPoint(float dist)
    {
        // Wraps dist into the loop: with segments 3, 4 and 5 (length 12), 14 becomes 2 and -1
        // becomes 11.
        while (dist > pathLength)
        {
            dist -= pathLength;
        }
        while (dist < 0)
        {
            dist += pathLength;
        }
        int i = 0;
        // Walks off whole segments: 11 drops 3 and 4, leaving 4 units into segment 2, heading from
        // marker 2 to marker 0. A dist equal to a segment's length stays at that segment's end.
        while (segmentLengths[i] < dist)
        {
            dist -= segmentLengths[i];
            i++;
        }
        Vector3 p0 = markers[i].position;
        Vector3 p1 = markers[NextIndex(i)].position;
        return (p1 - p0).normalized * dist + p0;
    }

    /// <summary>
    /// Returns the distance along the path, the value DistanceToPoint takes, of the point nearest
    /// p. The closest point on each segment is compared, and ties keep the earlier segment.
    /// </summary>
    public float NearestPointOnPath(Vector3 p)
    {
        float minDist = Mathf.Infinity;
        int minIndex = 0;
        Vector3 minPoint = Vector3.zero;
        for (int i = 0; i < markers.Length; i++)
        {
            Vector3 p0 = markers[i].position;
            Vector3 p1 = markers[NextIndex(i)].position;
            Vector3 lp = Utils.PointOnLineSegment(p, p0, p1);
            float dist = (p - lp).magnitude;
            if (dist < minDist)
            {
                minDist = dist;
                minIndex = i;

                minPoint = lp;
            }
        }
        float point = 0;
        for (int i = 0; i < minIndex; i++)
        {
            point += segmentLengths[i];
        }
        // Adds the offset within the winning segment: a point 1 unit into segment 1 of the example
        // gives 3 + 1 = 4.
        point += (minPoint - markers[minIndex].position).magnitude;
        return point;
    }

    Transform[] GetMarkers()
    {
        List<Transform> markerList = new List<Transform>(
            GetComponentsInChildren<Transform>());
        markerList.Remove(transform);
        // Name order, compared as strings, sets the marker order.
        markerList.Sort(delegate(Transform a, Transform b) {
            return a.name.CompareTo(b.name);
        });
        return markerList.ToArray();
    }

    int NextIndex(int i)
    {
        return (i + 1) % markers.Length;
    }

    public void OnDrawGizmos()
    {
        markers = GetMarkers();
        if (markers.Length == 0)
        {
            return;
        }

        for (int i = 0; i < markers.Length; i++)
        {
            Gizmos.DrawWireSphere(markers[i].position, 0.3f);
            Gizmos.DrawLine(
                markers[i].position,
                markers[NextIndex(i)].position
            );
        }
    }
}

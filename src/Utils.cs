/*
 * Static vector and angle helpers working in degrees, with horizontal orientation measured from +z
 * toward +x.
 */
using UnityEngine;

public class Utils
{
    // Rejects a vector on a plane; project onto plane normal
    public static Vector3 ProjectOntoPlane(Vector3 v, Vector3 planeNormal)
	{
		// Removes the part along planeNormal: (1,2,3) with normal (0,1,0) gives (1,0,3).
		return v - Vector3.Project(v, planeNormal);
	}

    // Returns vector (magnitude, horiz angle, vert angle)
    // OR (mag, longitude, latitude)
    public static Vector3 CartesianToSpherical(Vector3 v)
    {
        // The result is (length, atan2(x,z), asin(y/length)): (0,0,1) gives (1,0,0) and (0,1,0)
        // gives (1,0,90).
        float mag = Mathf.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
        return new Vector3(
            mag,
            Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg,
            Mathf.Asin(v.y / mag) * Mathf.Rad2Deg);
    }

    // Receives spherical vector (magnitude, horiz angle, vert angle)
    // OR (mag, longitude, latitude)
    public static Vector3 SphericalToCartesian(Vector3 v)
    {
        float a = v.y * Mathf.Deg2Rad;
        float b = v.z * Mathf.Deg2Rad;
        // v.y is the horizontal angle and v.z the elevation, mirroring CartesianToSpherical.
        return new Vector3(
            v.x * Mathf.Sin(a) * Mathf.Cos(b),
            v.x * Mathf.Sin(b),
            v.x * Mathf.Cos(a) * Mathf.Cos(b));
    }

    public static Vector3 OrientationToVector(float o)
    {
        float r = o * Mathf.Deg2Rad;
        // 90 degrees gives (1,0,0) and 0 gives (0,0,1); VectorToOrientation reverses it.
        return new Vector3(Mathf.Sin(r), 0, Mathf.Cos(r));
    }

    public static float VectorToOrientation(Vector3 v)
    {
        return Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
    }

    public static float RandomBinomial()
    {
        // The difference of two uniform values lies in [-1,1] and clusters near 0.
        return Random.Range(0f, 1f) - Random.Range(0f, 1f);
    }

    public static float PointToLineSegment(Vector3 p, Vector3 lineStart, Vector3 lineEnd)
    {
        Vector3 a = (lineEnd - lineStart);
        Vector3 b = (p - lineStart);
        // Returns a parameter, not a distance. From (0,0,0) to (4,0,0), p (1,5,0) gives 0.25, and
        // p (6,0,0) clamps 1.5 to 1.
        float mag = Vector3.Dot(b, a.normalized) / a.magnitude;
        return Mathf.Clamp(mag, 0f, 1f);
    }

    public static Vector3 PointOnLineSegment(float u, Vector3 lineStart, Vector3 lineEnd)
    {
        return lineStart + (lineEnd - lineStart) * u;
    }

    public static Vector3 PointOnLineSegment(
        Vector3 p,
        Vector3 lineStart,
        Vector3 lineEnd)
    {
        return PointOnLineSegment(
            PointToLineSegment(p, lineStart, lineEnd), lineStart, lineEnd);
    }

    public static float AddAngles(float a, float b)
    {
        // A single 360 correction keeps the result in [0,360) when both inputs are in that range:
        // 350 + 20 gives 10.
        float angle = a + b;
        if (angle >= 360)
        {
            angle -= 360;
        }
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }

    public static float SubstractAngles(float a, float b)
    {
        // For example, 10 - 20 gives 350.
        float angle = a - b;
        if (angle >= 360)
        {
            angle -= 360;
        }
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }
}

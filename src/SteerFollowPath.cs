using UnityEngine;
using System;

/// <summary>
/// Path steering; the target point is targetOffset ahead of the nearest path point.
/// </summary>
[Serializable]
public class SteerFollowPath
{
	public SteeringPath path;
	public float maxAcceleration = 5;

	// Amount to add to the distance we are to the path
	// in finding the next target point.
	public float targetOffset = 3;
}

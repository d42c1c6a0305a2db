using UnityEngine;
using System;

/// <summary>
/// Ram steering; direction is fixed once at the start of each charge.
/// </summary>
[Serializable]
public class SteerRam
{
	public float maxAcceleration = 20;
	[NonSerialized]
	public Vector3 direction;	// direction to accelerate in which will be the avatar direction
}

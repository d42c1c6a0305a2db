/*
 * Wander settings: circle distance ahead, circle radius, orientation drift rate and acceleration.
 */
using UnityEngine;
using System;

[Serializable]
public class SteerWander
{
	public float wanderOffset = 9;
	public float wanderRadius = 8;
	public float wanderRate = 1500;
	public float maxAcceleration = 8;
}

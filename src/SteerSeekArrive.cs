/*
 * Arrive settings: no steering inside targetRadius, slowing down inside slowRadius, target
 * velocity reached over timeToTarget.
 */
using UnityEngine;
using System;

[Serializable]
public class SteerSeekArrive
{
	public float maxAcceleration = 3;
	public float targetRadius = 2;
	public float slowRadius = 6;
	public float timeToTarget = 0.05f;
}

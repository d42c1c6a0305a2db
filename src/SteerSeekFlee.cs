/*
 * The acceleration used by NPCMotor's seek and flee behaviours.
 */
using UnityEngine;
using System;

[Serializable]
public class SteerSeekFlee
{
	public float maxAcceleration = 3;
}

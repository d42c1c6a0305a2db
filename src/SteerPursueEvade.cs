/*
 * Pursue and evade settings: the acceleration and the longest look-ahead, in seconds, used to
 * predict the avatar's position.
 */
using UnityEngine;
using System;

[Serializable]
public class SteerPursueEvade
{
	public float maxAcceleration = 6;
	public float maxPrediction = 0.5f;
}

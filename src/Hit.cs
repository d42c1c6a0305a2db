/*
 * Serializable bundle of a hit's impulse vector, impulse time, damage and stun time.
 */
using System;
using UnityEngine;

[Serializable]
public class Hit {
	public Vector3 hitImpulse;
	public float impulseTime;
	public int damage;
	public float stunnedTime;
}

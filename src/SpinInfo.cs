/*
 * Serializable spin settings with default speed and time; the axis field is never serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class SpinInfo {
	public float speed = 24f;
	public float time = 0.5f;
	[NonSerialized]
	public Vector3 axis;
}

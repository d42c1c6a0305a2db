/*
 * Serializable pairing of a prefab Transform with a count, storable as a component field.
 */
using UnityEngine;

[System.Serializable]
public class WormSegment
{
	public Transform prefab;
	public int count;
}

/*
 * Plain serializable holder of five tuning ints; times is excluded from serialization.
 */
using UnityEngine;

[System.Serializable]
public class ANGChallenge {
	public int totalTimes;
	public int pieces;
	public int pointsPerChallenge;
	public int timePerChallenge;
	public int typeAngle;


	[System.NonSerialized]
	public int times;
}

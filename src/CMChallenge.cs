/*
 * Serializable challenge settings, plus a times counter that Unity serialization skips.
 */
using UnityEngine;

[System.Serializable]
public class CMChallenge {
	public int totalTimes;
	public int pieces;
	public int pointsPerChallenge;
	public int timePerChallenge;
	public int typeClock;
	
	/*
	 * Instance fields.
	 */
	[System.NonSerialized]
	public int times;
}

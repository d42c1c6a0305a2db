/*
 * Serializable tile data: challengeType picks the tile kind, and the tile info components read the
 * two values.
 */
using UnityEngine;

[System.Serializable]
public class O1Token
{
	public O1ChallengeType challengeType;
	public int firstValue;
	public int secondValue;
	
	public O1Token()
	{
	}
	
	public O1Token(O1ChallengeType challengeType, int firstValue, int secondValue)
	{
		this.challengeType = challengeType;
		this.firstValue = firstValue;
		this.secondValue = secondValue;
	}
}

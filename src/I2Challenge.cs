/*
 * Serializable per-round settings that Ralteza2Logic passes field by field into BuildBoard.
 */
using UnityEngine;

[System.Serializable]
public class I2Challenge {
	public int numEquations;
	public int numArguments;
	public bool singleDigit;
	public bool normalize;
	public I2ChallengeOption option;
	public int extraTime;
}

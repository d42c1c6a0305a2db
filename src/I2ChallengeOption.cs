/**
 I2ChallengeOption
 
 A challenge type in the I2 game.
*/
public enum I2ChallengeOption {	
	/// <summary>
	/// How the denominators of an I2 challenge are chosen.
	/// </summary>
	SingleDenominator,
	MultipleDenominators,
	MixedDenominators
};

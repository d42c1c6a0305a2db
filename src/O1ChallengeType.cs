/**
 O1ChallengeType
 
 Describes different types of challenges a game can have.
*/
public enum O1ChallengeType {	
	/// <summary>
	/// Whether values are integers, floats or fractions.
	/// </summary>
	IntChallenge,
	FloatChallenge,
	FractsChallenge
};

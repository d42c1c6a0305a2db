/**
 OPGameState
 
 Represents the state of the Operators game.
*/
public enum OPGameState{
	/// <summary>
	/// Whether an Operators challenge is running or finished.
	/// </summary>
	Playing,
	ChallengeFinished
};

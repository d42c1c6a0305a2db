/**
 MULGameState

 Represents the state of the mult mini-game.
*/
public enum MULGameState {
	/// <summary>
	/// Whether a mult challenge is running or finished.
	/// </summary>
	Playing,
	ChallengeFinished
};

/**
 O1GameState

 Represents the state of the order It Game.
*/
public enum O1GameState{
	/// <summary>
	/// Whether an order It challenge is running or finished.
	/// </summary>
	Playing,
	ChallengeFinished
};

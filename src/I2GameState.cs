/**
 I2GameState
 
 The state of the I2 game.
*/
public enum I2GameState {
	/// <summary>
	/// Whether an I2 challenge is running or finished.
	/// </summary>
	Playing,
	ChallengeFinished
};

/**
 GameState

 The state of the I2 mini-game (and, in fact, many other as well).
*/

public enum GameState {
	/// <summary>
	/// Game outcome states shared by several mini-games.
	/// </summary>
	PLAYING,
	WON,
	LOST
};

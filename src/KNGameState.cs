/**
 KNGameState

 Represents the state of the knights game.
*/
public enum KNGameState {
	/// <summary>
	/// Phases of the knights game, from setup to game over.
	/// </summary>
	Setup,
	StartGame,
	Advancing,
	BallCollision,
	OKFlushing,
	GameOverFlushing,
	ChallengeFinished,
	GameOver
};

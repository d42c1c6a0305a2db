/**
COLGameState

The state of the COL mini-game.
*/

using UnityEngine;

	
/// <summary>
/// Whether a COL challenge is running or finished.
/// </summary>
public enum COLGameState {
	Playing,
	ChallengeFinished
};

/**
 TCGameState
 
 The state of the current two columns challenge.
*/

using UnityEngine;


/// <summary>
/// Set to ChallengeFinished once every real piece is placed.
/// </summary>
public enum TCGameState {
	Playing,
	ChallengeFinished
};

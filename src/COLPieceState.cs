/**
 COLPieceState
 
 The state of a piece in the Challenge One Less game.
*/
public enum COLPieceState {
	/// <summary>
	/// Piece states for the Challenge One Less game.
	/// </summary>
	AtEase,
	Dragged,
	Returning
};

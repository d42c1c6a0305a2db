/**
 OPPieceState
 
 The piece state in the Operators game.
*/
public enum OPPieceState {
	/// <summary>
	/// Piece states for the Operators game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Applied
};

/**
 TCPieceState
 
 The state of a piece in the TwoColumns Game.
*/



public enum TCPieceState {
	/// <summary>
	/// Piece states in the TwoColumns Game.
	/// </summary>
	AtEase,
	Dragged,
	Returning
};

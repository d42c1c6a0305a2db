/**
 I2PieceState
 
 The fraction pieces state in the I2 game.
*/
public enum I2PieceState {
	/// <summary>
	/// Fraction piece states in the I2 game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Applied
};

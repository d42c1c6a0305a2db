/**
 F19TileState
 
 The state of a fraction tile in Fractions-19 mini-game.
*/
public enum F19TileState {
	/// <summary>
	/// Tile states in the Fractions-19 mini-game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Asigned
}

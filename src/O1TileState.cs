/**
 O1TileState
 
 The state of a tile in the order It game.
*/
public enum O1TileState {
	/// <summary>
	/// Tile states for the order It game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Asigned
};

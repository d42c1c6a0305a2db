/**
 ANGTileState
 
 The state of a tile in the AddingNegatives Game.
*/
public enum ANGTileState {
	/// <summary>
	/// Tile states for the AddingNegatives Game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Asigned
}

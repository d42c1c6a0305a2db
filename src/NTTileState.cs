/**
 NTTileState
 
 The state of a tile in the NT mini-game.
*/
public enum NTTileState {
	/// <summary>
	/// Tile states for the NT mini-game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Asigned
}

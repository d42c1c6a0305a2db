/**
MULTileState

	The state of a tile in the mult mini-game.
*/
public enum MULTileState {
	/// <summary>
	/// Tile states for the mult mini-game.
	/// </summary>
	AtEase,
	Dragged,
	Returning
}

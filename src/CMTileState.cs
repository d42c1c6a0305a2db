/**
 CMTileState
 
 The state of a tile in the ChooseMissing Game.
*/
public enum CMTileState {
	/// <summary>
	/// Tile states for the ChooseMissing Game.
	/// </summary>
	AtEase,
	Dragged,
	Returning,
	Asigned
}

/**
 OPOps

 The operator (provided and operation to be added).
*/

public enum OPOps {
	/// <summary>
	/// None marks an operator not yet chosen or given.
	/// </summary>
	Add,
	Subtract,
	Multiply,
	None
};

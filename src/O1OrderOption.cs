/**
 O1OrderOption
 
 Describes how elements can be sorted.
*/
public enum O1OrderOption {	
	/// <summary>
	/// The sort direction a player must apply.
	/// </summary>
	Ascending,
	Descending
};

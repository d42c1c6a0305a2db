/**
 TCAlignment
 
 Describes a relative alignment on a specific image or mesh.
*/
public enum TCAlignment {
	/// <summary>
	/// Nine anchor points; TCUtils reads the row and column separately.
	/// </summary>
	TopLeft,
	TopCenter,
	TopRight,
	MiddleLeft,
	MiddleCenter,
	MiddleRight,
	BottomLeft,
	BottomCenter,
	BottomRight
};

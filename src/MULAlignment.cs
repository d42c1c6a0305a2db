/**
 MULAlignment
 
 Describes a relative alignment on a specific image or mesh.
*/
public enum MULAlignment {
	/// <summary>
	/// Nine anchor points on an image or mesh.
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

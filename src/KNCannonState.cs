/**
 KNCannonState

State of the knights cannon.
*/
public enum KNCannonState {
	/// <summary>
	/// Whether the knights cannon can fire right now.
	/// </summary>
	Disabled,
	Ready,
	Recharging
};

/*
 * Forwards a mouse release on this object's collider to buttonClicked.
 */
using UnityEngine;

public class ArrowButton : MonoBehaviour {
	[System.NonSerialized]
	public ButtonClicked buttonClicked;
	
	public void OnMouseUp () {	
		buttonClicked();
	}
}

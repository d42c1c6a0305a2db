/*
 * Passes mouse press, drag and release on this collider to the O1TileMovement on its parent, which
 * Start looks up once.
 */
using UnityEngine;

public class O1MouseDetection : MonoBehaviour
{
	O1TileMovement tileMovement;
	// Use this for initialization
	void Start () {
		tileMovement = transform.parent.GetComponent<O1TileMovement>();
	}
	
	void OnMouseDown()
	{
		tileMovement.Select();
	}
	
	void OnMouseUp()
	{
		tileMovement.Deselect();
	}
	
	void OnMouseDrag()
	{
		tileMovement.Drag();
	}
}

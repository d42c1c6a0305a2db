/*
 * Passes mouse press, drag and release on this object's collider to the parent's CMTitleMovement,
 * until SetDetect(false) turns off all three.
 */
using UnityEngine;

public class CMMouseDetection : MonoBehaviour {

	private CMTitleMovement tileMovement;
	private bool detect = true;

	// Use this for initialization
	void Start () {
		tileMovement = this.transform.parent.GetComponent<CMTitleMovement>();	
	}

	void OnMouseDown()
	{
		if(detect == true)
		{
			tileMovement.Select();
		}
	}

	void OnMouseUp()
	{
		if(detect == true)
		{
			tileMovement.Deselect();
		}
	}

	void OnMouseDrag()
	{
		if(detect == true)
		{
			tileMovement.Drag();
		}
	}

	public void SetDetect(bool det)
	{
		detect = det;
	}
}

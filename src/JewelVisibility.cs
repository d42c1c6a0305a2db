/*
 * Enables the linked Jewel while on screen, leaving it enabled off screen once it is moving.
 */
using UnityEngine;

public class JewelVisibility : MonoBehaviour
{
	[System.NonSerialized] public Jewel jewel;

	public void OnBecameVisible()
	{
		this.jewel.enabled = true;
	}
	
	public void OnBecameInvisible()
	{
		if (!this.jewel.moving)
			this.jewel.enabled = false;
	}
}

/*
 * Holds a target's number label and checkmark renderer for other code to set; it has no behaviour.
 */
using UnityEngine;

public class SMTarget : MonoBehaviour {	
	public TextMesh number;
	public MeshRenderer checkmark;
}

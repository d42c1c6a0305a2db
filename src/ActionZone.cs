/*
 * Shows an interaction prompt while an object tagged "Avatar" is inside this trigger. Entering
 * creates a GUI button, creates an optional arrow marker and turns the optional projector on.
 * Leaving destroys the button and arrow and turns the projector off. Both the button and the arrow
 * call DoAction, which subclasses can override.
 */
using UnityEngine;

public class ActionZone : MonoBehaviour {
	public GameObject actionButtonPrefab;
	public GameObject arrowPrefab;
	public Transform arrowLocation;
	public Projector projector;
	
	protected GameObject actionButton;
	protected GameObject arrow;
	protected bool actionEnabled;

	/// <summary>
	/// The projector starts hidden, so it shows only after the avatar enters the trigger.
	/// </summary>
	public void Start () {
		if (projector) {
			projector.enabled = false;	
		}
	}
	
	public void OnTriggerEnter (Collider collider) {
		GameObject gameObject = collider.gameObject;
		
		if (gameObject.tag != "Avatar") {
			return;
		}
		
		CreateActionButton();
		if (projector) {
			projector.enabled = true;
		}
	}

	public void OnTriggerExit (Collider collider) {
		GameObject gameObject = collider.gameObject;
		
		if (gameObject.tag != "Avatar") {
			return;
		}

		DestroyActionButton();
		if (projector) {
			projector.enabled = false;
		}
	}
	
	public virtual void DoAction () {
		Debug.Log("Action zone action");	
	}
	
	/// <summary>
	/// When arrowPrefab is set, arrowLocation must also be assigned and the arrow must carry an
	/// ArrowButton, since neither is null-checked.
	/// </summary>
	protected void CreateActionButton () {
		actionButton = CreateButton(actionButtonPrefab, DoAction);
		
		if (arrowPrefab) {
			arrow = Instantiate(arrowPrefab, arrowLocation.position, arrowLocation.rotation) as GameObject;
			ArrowButton arrowButton = arrow.GetComponent<ArrowButton>();
			arrowButton.buttonClicked = DoAction;
		}
		
		actionEnabled = true;
	}
	
	/// <summary>
	/// The prefab must carry a GUIActionButton. The instance is created at the origin with zero
	/// scale.
	/// </summary>
	protected GameObject CreateButton (GameObject prefab, ButtonClicked buttonClicked) {
		GameObject buttonInstance = Instantiate (prefab, new Vector3(0,0,0), Quaternion.identity) as GameObject;
		buttonInstance.transform.localScale = new Vector3(0,0,0);
		
		GUIActionButton guiActionButton = buttonInstance.GetComponent<GUIActionButton>();
		guiActionButton.buttonClicked = buttonClicked;
		
		return buttonInstance;
	}
	
	protected void DestroyActionButton () {
		if (actionButton) {
			Destroy(actionButton);
			actionButton = null;
		}
		
		if (arrow) {
			Destroy(arrow);
			arrow = null;
		}
	}
}

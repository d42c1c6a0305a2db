/*
 * Defines a clock pickup: when an object tagged "Ball" enters its trigger, it asks the Pinball
 * component on "_Pinball" to add bonus time, then destroys itself.
 */
using UnityEngine;

public class PinballClock : MonoBehaviour {
	private Pinball pinball;
	private bool touched;

	public void Awake () {
		GameObject pinballGameObject = GameObject.Find("_Pinball");
		pinball = pinballGameObject.GetComponent<Pinball>();
	}

	public void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.tag == "Ball") {
			pinball.HitClock();
			Destroy(gameObject);
       	}
	}
}

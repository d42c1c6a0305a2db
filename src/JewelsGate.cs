using UnityEngine;
using System.Collections;

/// <summary>
/// A gate that opens only for an avatar carrying at least requiredJewels. Otherwise it shows
/// messagePrefab through the GameManager, and leaving the trigger hides it. Once opening starts,
/// further touches are ignored and LowerGate plays the sound, sinks the gate by lowerDistance at
/// lowerSpeed and destroys it.
/// </summary>
public class JewelsGate : MonoBehaviour
{
	public float lowerDistance = 3.6f;
	public float lowerSpeed = 2f;
	public int requiredJewels;
	public GameObject messagePrefab;
	private GameManager gameManager;
	private bool opening;
	
	public void Awake()
	{
		// The GameManager is looked up directly by its object name, so it must already exist when
		// this Awake runs.
		GameObject gameManagerGameObject = GameObject.Find("_GameManager");
		this.gameManager = gameManagerGameObject.GetComponent<GameManager>();
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if (this.opening)
			return;
		
		GameObject other = collider.gameObject;
		
		if (other.tag == "Avatar") {
			if (this.gameManager.GetAvatarJewels() < this.requiredJewels) {
				this.gameManager.ShowMessage(this.messagePrefab);
			} else {
				this.opening = true;
				StartCoroutine(LowerGate());
			}
		}
	}
	
	public void OnTriggerExit(Collider collider)
	{
		GameObject other = collider.gameObject;
		// Unlike entering, leaving still hides the message while the gate is opening.
		if (other.tag == "Avatar") {
			gameManager.HideMessage();
		}
	}

	IEnumerator LowerGate()
	{
		// Play sound.
		audio.Play();
		
		Transform thisTransform = base.transform;
		Vector3 startPos = thisTransform.position;
		Vector3 endPos = startPos - Vector3.up * this.lowerDistance;
		
		// The duration follows from distance over speed: 3.6 / 2 = 1.8 s with the defaults.
		float totalTime = this.lowerDistance / this.lowerSpeed;
		float time = 0;
		while (time <= totalTime) {
			float v = time / totalTime;
			thisTransform.position = Vector3.Lerp(startPos, endPos, v);

			yield return 0;
			time += Time.deltaTime;
		}
		Destroy(base.gameObject);
	}
	
}

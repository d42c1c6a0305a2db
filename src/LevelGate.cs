using UnityEngine;
using System.Collections;

/// <summary>
/// A gate that opens only when the avatar's experience has reached requiredLevel. Otherwise it
/// shows messagePrefab through the GameManager, which is obtained from the scene's LevelManager.
/// Once the gate starts opening, both entering and leaving the trigger are ignored, and LowerGate
/// sinks the gate over lowerDistance / lowerSpeed seconds before destroying it.
/// </summary>
public class LevelGate : MonoBehaviour
{
	public float lowerDistance = 3.6f;
	public float lowerSpeed = 2f;
	public GameObject messagePrefab;
	public int requiredLevel;
	private GameManager gameManager;
	private bool opening;
	
	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
	}

	public void OnTriggerEnter(Collider collider)
	{
		if (this.opening)
			return;
		
		GameObject other = collider.gameObject;
		
		if (other.tag == "Avatar") {
			// GetAvatarExperience is compared directly against requiredLevel.
			if (this.gameManager.GetAvatarExperience() < this.requiredLevel) {
				this.gameManager.ShowMessage(this.messagePrefab);
			} else {
				this.opening = true;
				StartCoroutine(LowerGate());
			}
		}
	}
	
	public void OnTriggerExit(Collider collider)
	{
		// After opening starts, leaving the trigger no longer hides the message.
		if (this.opening)
			return;
		
		GameObject other = collider.gameObject;
		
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

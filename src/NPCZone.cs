using UnityEngine;

public class NPCZone : MonoBehaviour
{
	// References 'NPC' layer by convention.
	public LayerMask activeObjects;

	public void OnTriggerExit(Collider collider)
	{
		GameObject go = collider.gameObject;

		// Only interested if the object is in this mask.
		if ((activeObjects.value & (1 << go.layer)) == 0)
			return;

		go.SendMessage("ExitedZone");
	}
}

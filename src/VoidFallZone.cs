/*
 * Sends TouchedVoid to any object tagged Avatar that enters this trigger.
 */
using UnityEngine;

public class VoidFallZone : MonoBehaviour {

    public void OnTriggerEnter(Collider collider) {
        GameObject otherObject = collider.gameObject;
        if (otherObject.tag != "Avatar") {
            return;
        }
        otherObject.SendMessage("TouchedVoid");
    }
}

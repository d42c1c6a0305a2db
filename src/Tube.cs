/*
 * Sends TubeGrab with this Tube to any Avatar-tagged object entering the trigger. When selected in
 * the editor, it draws a blue vertical line, height long, centred on this object.
 */
using UnityEngine;

public class Tube : MonoBehaviour
{
	public float height = 10;

    public void OnTriggerEnter(Collider collider)
	{
        GameObject otherObject = collider.gameObject;
        if (otherObject.tag != "Avatar")
        {
            return;
        }
        otherObject.SendMessage("TubeGrab", this);
	}

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawRay(transform.position - Vector3.up * height * 0.5f, Vector3.up * height);
    }
}

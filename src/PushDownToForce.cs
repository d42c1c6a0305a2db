using UnityEngine;

public class PushDownToForce: MonoBehaviour
{
	public void PushDown(RaycastHit hitInfo)
	{
		// The button notification is already with the downward norm of the button.
		// Angle the impulse from the point of impact to apply some rotational force
		// onto the target object.
		rigidbody.AddForceAtPosition(-Vector3.up, hitInfo.point, ForceMode.Impulse);
	}
}

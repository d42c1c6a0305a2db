/*
 * A trigger that passes each entering collider to AvatarMotor.Punched, but only while canPunch is
 * set; both fields are assigned from code.
 */
using UnityEngine;

public class PunchZone: MonoBehaviour
{
	[System.NonSerialized]
	public bool canPunch;
	[System.NonSerialized]
	public AvatarMotor avatarMotor;

	public void OnTriggerEnter(Collider collider)
	{
		if (canPunch)
			avatarMotor.Punched(collider);
	}

}

/*
 * When the avatar enters its trigger, tells the avatar's motor to react to fire. The motor is
 * found by the "/Avatar" path on first use and again through AvatarRespawned.
 */
using UnityEngine;

public class FireZone : MonoBehaviour
{
	private AvatarMotor avatarMotor;

	public void OnTriggerEnter(Collider collider)
	{
		GameObject otherObject = collider.gameObject;
		if (otherObject.tag != "Avatar")
		{
			return;
		}

		// The avatar decides how to react to catching fire.
		GetAvatarMotor().DoOnFire();
	}

	private AvatarMotor GetAvatarMotor()
	{
		if (!avatarMotor)
		{
			AvatarRespawned();
		}
		return avatarMotor;
	}

	public void AvatarRespawned()
	{
		avatarMotor = GameObject.Find("/Avatar").GetComponent<AvatarMotor>();
	}
}

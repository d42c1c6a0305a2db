/*
 * Passes the hit to the avatar found by name when it is touched, choosing HitByNoJewels when
 * noJewels is set.
 */
using UnityEngine;

public class HitHazard : MonoBehaviour {
	public Hit hit;
	public bool noJewels;
	
	public void TouchedAvatar() {
		GameObject avatarGameObject = GameObject.Find("Avatar");
		
		AvatarMotor avatar = avatarGameObject.GetComponent<AvatarMotor>();
		if (noJewels) {
			avatar.HitByNoJewels(hit);
		} else {
			avatar.HitBy(hit);
		}
	}
}

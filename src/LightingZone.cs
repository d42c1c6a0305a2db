using UnityEngine;

/// <summary>
/// While the avatar is inside this trigger, its AvatarLighting carries this zone's colour: pushed
/// on enter, popped on exit. The AvatarLighting is cached and looked up again when the cached one
/// is gone, or when AvatarRespawned is called.
/// </summary>
public class LightingZone : MonoBehaviour
{
	public Color color;
	private AvatarLighting avatarLighting;
	
	public void OnTriggerEnter(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		GetAvatarLighting().PushColor(this.color);
	}
	
	public void OnTriggerExit(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		GetAvatarLighting().PopColor();
	}
	
	AvatarLighting GetAvatarLighting()
	{
		if (!this.avatarLighting)
			AvatarRespawned();
		return this.avatarLighting;
	}
	
	public void AvatarRespawned()
	{
		// A leading "/" matches only a root object named Avatar.
		GameObject avatar = GameObject.Find("/Avatar");
		this.avatarLighting = avatar.GetComponent<AvatarLighting>();
	}
}

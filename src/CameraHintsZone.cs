using UnityEngine;

public class CameraHintsZone : MonoBehaviour
{
	public CameraHints cameraHints;
	private AvatarCamera avatarCamera;
	
	public void OnTriggerEnter(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		// Entering pushes this zone's hints and leaving pops them, so nested zones restore the
		// outer hints.
		GetAvatarCamera().PushHints(this.cameraHints);
	}
	
	public void OnTriggerExit(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		GetAvatarCamera().PopHints();
	}
	
	AvatarCamera GetAvatarCamera()
	{
		// Looked up lazily by name; AvatarRespawned refreshes the cached reference when the camera
		// object changes.
		if (!this.avatarCamera)
			AvatarRespawned();
		return this.avatarCamera;
	}
	
	public void AvatarRespawned()
	{
		GameObject cameraObject = GameObject.Find("/Camera");
		this.avatarCamera = cameraObject.GetComponent<AvatarCamera>();
	}
}

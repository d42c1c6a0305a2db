using UnityEngine;

/// <summary>
/// Switches the GameManager's music to this zone's track whenever an object tagged Avatar enters
/// the trigger.
/// </summary>
public class MusicZone : MonoBehaviour
{
	public Music musicTrack;
	private GameManager gameManager;

	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
	}

	public void OnTriggerEnter(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		this.gameManager.SetMusic(musicTrack);
	}
}

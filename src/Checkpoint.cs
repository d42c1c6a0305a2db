using UnityEngine;

/// <summary>
/// Becomes the active checkpoint when the avatar enters its trigger; the avatar respawns at
/// respawnLocation after dying.
/// </summary>
public class Checkpoint : MonoBehaviour
{
	public Transform respawnLocation;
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
		
		this.gameManager.SetCheckpoint(this);
	}
}

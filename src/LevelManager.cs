using UnityEngine;

/// <summary>
/// Gives each scene's scripts access to the GameManager. GetGameManager finds the persistent
/// "_GameManager" object, or creates it from the prefab and keeps it across level loads, then hands
/// it this level's music and start checkpoint. The result is cached, so Init runs once per
/// LevelManager, while a manager carried over from an earlier scene is re-initialised by each new
/// scene's LevelManager.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public GameObject gameManagerPrefab;
	public Checkpoint startCheckpoint;
	public CameraHints cameraHints;
	public Music musicTrack;
	public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
	public Color backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1);
	private GameManager gameManager;
	
	public GameManager GetGameManager()
	{
		if (!this.gameManager) {
			// Reuse an existing GameManager if one is already loaded.
			GameObject gameManagerGO = GameObject.Find("_GameManager");
			if (!gameManagerGO) {
				// Normal flow: instantiate GameManager
				gameManagerGO = Instantiate(
					this.gameManagerPrefab,
					new Vector3(0, 1, 0),
					Quaternion.identity) as GameObject;
				gameManagerGO.transform.localScale = new Vector3(0, 0, 1);
				// Naming it here is what lets the Find above, and scripts looking up
				// "_GameManager" directly, locate it later.
				gameManagerGO.name = "_GameManager";
				DontDestroyOnLoad(gameManagerGO);
			}
			this.gameManager = gameManagerGO.GetComponent<GameManager>();
			this.gameManager.SetMusic(musicTrack);
			// Music is set before Init with this level's start checkpoint.
			this.gameManager.Init(startCheckpoint);
		}
		return this.gameManager;
	}
	
}

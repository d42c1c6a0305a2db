using UnityEngine;

/// <summary>
/// An object that stays gone once destroyed: it reports its id to the GameManager, which
/// removes it again whenever the level loads.
/// </summary>
public class Destroyable : MonoBehaviour
{
	public int id;
	private GameManager gameManager;

	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
	}

	/// <summary>
	/// Also runs when the level unloads; the GameManager ignores the id then, because it is
	/// loading.
	/// </summary>
	public void OnDestroy()
	{
		this.gameManager.Destroyed(this.id);
	}
}

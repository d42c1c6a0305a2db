/*
 * Caches the game manager in Awake and registers its empty TimeOver as the sibling screen's
 * countdown callback. Update only checks whether mini games are enabled.
 */
using UnityEngine;

public class MINI_GAME_NAME_Logic : MonoBehaviour {
	private MiniGameScreenInfo miniGameScreenInfo;

	private GameManager gameManager;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();
	}

	void Start () {
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = new TimeOver(TimeOver);
	}
	
	// Update is called once per frame
	void Update () {
		if (!gameManager.miniGameEnabled) {
			return;
		}

	}

	public void TimeOver() {
	}
}

/*
 * On mouse release, and only while mini games are enabled, asks the manager held by the screen
 * component on sceneBase to exit the mini game.
 */
using UnityEngine;

public class ExitOnMouseUp : MonoBehaviour {
	public GameObject sceneBase;

	private GameManager gameManager;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();
	}

    void OnMouseUp() 	{
		if (!gameManager.miniGameEnabled) {
			return;
		}
		BasicScreenInfo basicScreeninfo = sceneBase.GetComponent<BasicScreenInfo>();
		basicScreeninfo.miniGameManager.ExitMiniGame();
	}

}

/*
 * On mouse release over this object while mini games are enabled, switches to nextScreenNumber.
 * The manager comes from the screen component on sceneBase.
 */
using UnityEngine;

public class SwitchOnMouseUp : MonoBehaviour {
	public int			nextScreenNumber;
	public GameObject	sceneBase;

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
		basicScreeninfo.miniGameManager.SwitchToScreen(nextScreenNumber);
	}

}

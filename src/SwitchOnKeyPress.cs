/*
 * While mini games are enabled, any key press other than Escape switches the manager to
 * nextScreenNumber. The manager comes from this object's screen component.
 */
using UnityEngine;

public class SwitchOnKeyPress : MonoBehaviour {
	public int			nextScreenNumber;

	private GameManager gameManager;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();
	}

	// Update is called once per frame
	void Update () {
		if (!gameManager.miniGameEnabled) {
			return;
		}
		// anyKeyDown also counts mouse buttons.
		if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown) {
			BasicScreenInfo basicScreeninfo = GetComponent<BasicScreenInfo>();
			basicScreeninfo.miniGameManager.SwitchToScreen(nextScreenNumber);
		}
	}
}

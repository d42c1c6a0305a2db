/*
 * Ignores keys for waitTime seconds, then shows the optional continue message. After that, any key
 * press other than Escape exits the mini game through this object's screen component.
 */
using UnityEngine;

public class WaitAndExitOnKeyPress : MonoBehaviour {
	public float		waitTime = 1.0f;
	public GameObject 	continueMessage;

	private float		elapsedTime;
	private bool		ready;


	private GameManager gameManager;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();
	}

	void Start () {
		if (continueMessage != null) {
			continueMessage.active = false;
		}
		ready			= false;
		elapsedTime		= 0;
	}
	
	void Update () {
		if (!gameManager.miniGameEnabled) {
			return;
		}
		// The wait clock pauses while mini games are disabled, because Update returns before
		// adding time.
		if (!ready) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime < waitTime) {
				return;
			}
			if (continueMessage != null) {
				continueMessage.active = true;
			}
			ready = true;
		}
		if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown) {
			BasicScreenInfo basicScreeninfo = GetComponent<BasicScreenInfo>();
			basicScreeninfo.miniGameManager.ExitMiniGame();
		}
	}
}

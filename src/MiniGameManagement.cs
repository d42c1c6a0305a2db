/*
 * Runs one mini game session. It reads the player's level for this stand, shows its screens one at
 * a time, judges the score against levelPoints and chooses how to exit. Start instantiates screen
 * 0, and screens then call back through SwitchToScreen, ValidateFinalScore and GetEndMessage.
 * ValidateFinalScore must run before GetEndMessage, which reads result. score is shared with
 * MiniGameScreenInfo, which changes it. popAllLevels, set only on a first win, decides how
 * ExitMiniGame leaves.
 */
using UnityEngine;

public class MiniGameManagement : MonoBehaviour {
    enum Results {
        NotOkLevel0,
        NotOKOtherLevel,
        NotGameMastered,
        TakeToFair,
        NextLevel,
        GameMastered,
        LastLevel
    }


	[System.NonSerialized]
	public int		actualLevel;
	[System.NonSerialized]
	public MiniGameStand	gameStand;

	[System.NonSerialized]
	public int		score;

	public int		standIndex;
	public int		destroyableId;
	public GameObject[] myScreens;
	public int[]	levelPoints;

	private GameManager gameManager;

	private GameObject activeScreen;

	private Results		result;
	private bool		popAllLevels;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();


		// standIndex must index a valid stand. actualLevel is an int copy, so later raises to
		// gameStand.playerLevel leave it unchanged.
		gameStand = gameManager.miniGameStands[standIndex];
		actualLevel = gameStand.playerLevel;

	}

	// Use this for initialization
	public void Start () {
		gameManager.SetMiniGameState();
		popAllLevels = false;
		score = 0;
		SwitchToScreen(0);
	}


	public void SwitchToScreen(int sceneNumber) {

		// An out-of-range number is logged and ignored, and the current screen stays.
		if (sceneNumber < 0 || sceneNumber >= myScreens.Length) {
			Debug.Log("MyScreensManagementScript: Invalid scene number -> "+sceneNumber);
			return;
		}

		// destroy previous scene
		if (activeScreen != null) {
			Destroy(activeScreen);
		}


		// add new scene
		activeScreen = Instantiate(myScreens[sceneNumber], this.transform.position, this.transform.rotation) as GameObject;
		// Every screen prefab needs a BasicScreenInfo component, whose Setup receives this
		// manager.
		BasicScreenInfo basicInfo = activeScreen.GetComponent<BasicScreenInfo>();
		basicInfo.Setup(this);
	}

	public void OnDestroy() {
		gameManager.MustReturnToGameState();
	}

	public void ExitMiniGame() {
		if (popAllLevels) {
			gameManager.PopAllLevels();
		}
		else {
			gameManager.PopLevel();
		}
	}

	public string GetStartupMessage() {
		// actualLevel indexes levelPoints: 0 is the first goal, the last index is the mastery
		// goal, and past the end means already mastered. With three entries, levels 0, 1 and 2 get
		// goal messages and level 3 gets the mastered text.
		if (actualLevel == 0) {
			return "Necesitas llegar a "+levelPoints[0]+" puntos para llevarte\neste juego";
		}
		else if (actualLevel == levelPoints.Length-1) {
			return "Necesitas llegar a "+levelPoints[actualLevel]+" puntos \npara haber dominado este juego";
		}
		else if (actualLevel < levelPoints.Length) {
			return "Necesitas llegar a "+levelPoints[actualLevel]+" puntos para subir\ntu nivel  de experiencia en videojuegos";
		}
		else {
			return "Ya haz dominado este juego";
		}
	}

	public void ValidateFinalScore() {
		if (actualLevel == 0) {
			// Only a first win sets popAllLevels and reports destroyableId to the game manager.
			if (score >= levelPoints[0]) {
				gameStand.playerLevel = 1;
				gameManager.AddAvatarExperience(1);
				gameManager.Destroyed(destroyableId);
				popAllLevels = true;
				result = Results.TakeToFair;
			}
			else {
				result = Results.NotOkLevel0;
			}
		}
		else if (actualLevel < levelPoints.Length) {
			if (score >= levelPoints[actualLevel]) {
				// This raises the stored stand level, not actualLevel, so the end message still
				// quotes this run's goal.
				gameStand.playerLevel++;
				gameManager.AddAvatarExperience(1);
				if (actualLevel == levelPoints.Length-1) {
					result = Results.GameMastered;
				}
				else {
					result = Results.NextLevel;
				}
			}
			else {
				if (actualLevel == levelPoints.Length-1) {		// last level
				    result = Results.NotGameMastered;
				}
				else {
					result = Results.NotOKOtherLevel;
				}
			}
		}
		else {
			// The level is past the table, so no level or experience is gained.
			result = Results.LastLevel;
		}
	}

    public string GetEndMessage() {
		int gameWon = 0;

		// gameWon is passed as 1 or 0 to a GameEnded function in the hosting web page.
		if (result == Results.TakeToFair || result == Results.NextLevel || result == Results.GameMastered) {
			gameWon = 1;
		}
		Application.ExternalCall("GameEnded", gameManager.GetID(), Application.loadedLevel, score, gameStand.playerLevel, gameWon);

        string msg = "Llegaste a "+score+" puntos\n\n";
        // Each case also reports a won, lost or neutral outcome to the game manager. If
        // ValidateFinalScore has not run, result still holds its default, NotOkLevel0.
        switch (result) {
			case Results.TakeToFair:
				gameManager.GameOverWon();
				return msg+"¡Conseguiste los "+levelPoints[0]+"  puntos que necesitabas!\n\n Ahora ya va a estar este juego junto al portal";
			case Results.NotOkLevel0:
				gameManager.GameOverLost();
				return msg+"No lograste conseguir los "+levelPoints[0]+" puntos que\nnecesitabas para llevarte este juego";
			case Results.NextLevel:
				gameManager.GameOverWon();
				return msg+"¡Conseguiste los "+levelPoints[actualLevel]+" que necesitabas para subir\ntu nivel  de experiencia en videojuegos!";
			case Results.NotOKOtherLevel:
				gameManager.GameOverLost();
				return msg+"No conseguiste los "+levelPoints[actualLevel]+" que necesitabas para subir\ntu nivel  de experiencia en videojuegos";
			case Results.NotGameMastered:
				gameManager.GameOverLost();
				return msg+"No conseguiste los "+levelPoints[actualLevel]+" que necesitabas\npara dominar este juego";
			case Results.GameMastered:
				gameManager.GameOverWon();
				return msg+"¡FELICIDADES\nConseguiste los "+levelPoints[actualLevel]+" que necesitabas\n para dominar este juego!";
			case Results.LastLevel:
				gameManager.GameOver();
				return msg+"Ya habias dominado este juego";
			default :
				return msg;
        }
    }

	public bool IsStopped() {
		// Tiles and the screen timer poll this every frame.
		return !gameManager.miniGameEnabled;
	}
}

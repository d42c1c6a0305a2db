/*
 * Shared in-game screen that shows the manager's score, runs a whole-second countdown and shows or
 * hides a message overlay. A game script sets timeOver, calls InitTimer and then StartTimer, and
 * adds points with IncScore. Update ticks only while the timer runs and the mini game is not
 * stopped. Finish judges the run through the manager and switches to nextScreenNumber.
 */
using UnityEngine;

public class MiniGameScreenInfo : BasicScreenInfo {
	[System.NonSerialized]
    public TimeOver      timeOver;
	public int			nextScreenNumber;

	public GameObject   okTimerSound;
	public GameObject   okScoreSound;
	public GameObject   errorSound;
	public GameObject   gameOverSound;

    public GUIText      scoreText;
    public GUIText      timeLeftText;
	public GameObject   messageDisplay;
	public GUITexture	messageBackground;
    private float       elapsedTime;
    /// <summary>
    /// Whole seconds left; elapsedTime gathers the fraction toward the next tick.
    /// </summary>
    private int   		timeLeft;
	private bool 		timerRunning;


    void Start () {
		if (messageDisplay != null) {
			messageDisplay.active = false;
		}
		if (messageBackground) {
			messageBackground.enabled = false;
		}
	}

	public override void Setup(MiniGameManagement mgmgr) {
		base.Setup(mgmgr);
    }


    private void DisplayScore() {
        // The score is padded to five digits, so 42 shows as 00042.
        scoreText.text = "Puntos: "+miniGameManager.score.ToString("00000");
    }

    public void IncScore(int val) {
        miniGameManager.score += val;
		if(okScoreSound != null) {
			okScoreSound.audio.Play();
		}
        DisplayScore();
    }

    public void ResetScore() {
        miniGameManager.score = 0;
        DisplayScore();
    }


    private void DisplayTime() {
        // For example, 125 seconds shows as 2:05.
        int minutes = timeLeft / 60;
        int seconds = timeLeft % 60;
        timeLeftText.text = "Tiempo " + minutes + ":" + seconds.ToString("00");
    }

    public void InitTimer(int val) {
        timeLeft        = val;
        elapsedTime     = 0;
        DisplayTime();
		// InitTimer leaves the timer paused, so StartTimer is needed to begin counting.
		timerRunning	= false;
    }

	public void StartTimer() {
		timerRunning	= true;
	}

	public void StopTimer() {
		timerRunning	= false;
	}
	
    public void IncTimeLeft(int val) {
        timeLeft    += val;
        // Adding time also restarts the current second, so the next tick is a full second away.
        elapsedTime = 0;
        DisplayTime();

		if(okTimerSound != null) {
			okTimerSound.audio.Play();
		}
    }

    private void UpdateTimer() {
        elapsedTime += Time.deltaTime;
        // Resetting to 0 drops any overshoot past one second, so at most one tick happens per
        // frame.
        if (elapsedTime >= 1.0f) {
            timeLeft--;
            DisplayTime();
            elapsedTime = 0;
            // This fires only when the count lands exactly on 0. If the timer keeps running, the
            // count goes negative and does not fire again.
            if (timeLeft == 0) {
				if(gameOverSound != null) {
					gameOverSound.audio.Play();
				}
                timeOver();
            }
        }
    }

	public void PlayErrorSound() {
		if(errorSound != null) {
			errorSound.audio.Play();
		}
	}

    void Update () {
		if (miniGameManager.IsStopped()) {
			return;
		}
        if (timerRunning) {
            UpdateTimer();
        }
    }

	public void Finish() {
		// Validation comes first because the next screen is built inside SwitchToScreen and reads
		// the result in its Setup.
		miniGameManager.ValidateFinalScore();
		miniGameManager.SwitchToScreen(nextScreenNumber);
	}

	public void DefineMessage(string message) {
		GUIText tx = messageDisplay.GetComponent<GUIText>();
		tx.text = message;
	}

	public void ShowMessage() {
		messageDisplay.active = true;
		if (messageBackground) {
			messageBackground.enabled = true;
		}
	}

	public void HideMessage() {
		messageDisplay.active = false;
		if (messageBackground) {
			messageBackground.enabled = false;
		}
	}
}

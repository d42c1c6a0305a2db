/*
 * Runs a timed number-track minigame as a chain of coroutines: a cover screen, then repeated
 * tracks, then a results screen. Coroutines wait on `state`, while Update (for keys and the clock)
 * and FixedUpdate (for camera and ball motion) move it forward. For each track, GenerateTrack
 * picks a length and distinct positions for pins, clocks and spikeys. ShowTrack scrolls the camera
 * over the track, and a digit key then launches a ball that lands on every n-th number. Trigger
 * objects report back through PinFell, HitClock and HitSpikey. At the end, the score is compared
 * with `levelPoints` to raise the stand's player level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pinball : MonoBehaviour {
	private enum State {
		Cover,
		Play,
		ShowTrack,
		WaitForInput,
		BallBouncing,
		UpdateScore,
		Results,
		GoBack
	};

	public int standIndex = 0;
	public int destroyableId = 0;
	public Camera mainCamera;
	public Camera coverCamera;
	public Camera scoreCamera;
	public Camera resultsCamera;
	public GameObject numberPrefab;
	public GameObject ballPrefab;
	public GameObject pinPrefab;
	public GameObject spikeyPrefab;
	public GameObject clockPrefab;
	public GUIText scoreDisplay;
	public GUIText timeDisplay;
	public GUIText waitForInput;
	public GUIText coverText;
	public GUIText scorePins;
	public GUIText scoreClocks;
	public GUIText scoreSpikeys;
	public GUIText scoreContinue;
	public GUIText levelMessage;
	public GUIText resultsMessage;
	public GUIText pinPositionsText;
	public GUIText clockPositionsText;
	public GUIText spikeyPositionsText;
	public float playTime = 300f;
	public float showTrackSpeed = 10f;
	/// <summary>
	/// Indexed directly by the digit key pressed (1 to 9), so it needs at least ten entries.
	/// </summary>
	public float[] timeScales;
	/// <summary>
	/// levelPoints[k] is the score needed to move from player level k to k+1; level 0 means the
	/// game has not yet been won.
	/// </summary>
	public int[] levelPoints;
	public int clockExtraTime = 8;
	public AudioClip ballBounce;
	public AudioClip pinHitSound;
	public AudioClip clockHitSound;
	public AudioClip spikeyHitSound;
	public float ballBounceVolume = 0.5f;
	public float effectsVolume = 0.2f;

	/// <summary>
	/// GenerateTrack marks these numbers as unusable, for both the track length and item positions;
	/// numbers below 11 are not listed, so they stay available.
	/// </summary>
	private int[] primes = new int[] {
		11, 13, 17, 19,
		23, 29, 31, 37,
		41, 43, 47, 53, 59, 61,
		67, 71, 73, 79,
		83, 89, 97
	};
	private GameObject trackGameObject;
    private Transform cameraTransform;
    private GameObject ball;
    private Transform ballTransform;
    private Vector3 ballStartPosition;
    private Vector3 vVelocity;
    private Vector3 hVelocity;
    private Vector3 gravity;
    private Vector3 cameraStartPosition;
    private Vector3 cameraVelocity;
	private float time;
	private float animationTime;
	private float timeScale;
	private float remainingPlayTime;
    private int score;
    private int trackLength;
	private int maxLength;
    private int trackCount;
    private State state;
    /// <summary>
    /// Each track's pin values and clock bonuses, in hit order, kept for the breakdown on the score
    /// screen.
    /// </summary>
    private List<int> pinPoints;
    private List<int> clockTimes;
    /// <summary>
    /// Points lost to a spikey on this track, or -1 when none was hit.
    /// </summary>
    private int spikeyHit;
	private GameManager gameManager;
	/// <summary>
	/// Hold the positions of the track's items, so UpdateTrackSummary can list them as the camera
	/// passes.
	/// </summary>
	private HashSet<int> pinPositions;
	private HashSet<int> clockPositions;
	private HashSet<int> spikeyPositions;
	private int lastPositionShown;
	/// <summary>
	/// Set once a frame in Results passes without a new key press, so the next non-Escape key
	/// leaves the results.
	/// </summary>
	private bool hasReleasedKey;
	/// <summary>
	/// The previous phase within the bounce; when the phase wraps back to a lower value, the ball
	/// has just landed.
	/// </summary>
	private float oldVt;

	public void Awake() {
		// Needs a scene object named "__LevelManager" to reach the game manager;
		// `cameraStartPosition` anchors every later camera move.
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
		cameraTransform = mainCamera.transform;
        cameraStartPosition = cameraTransform.position;
	}

    public void Start() {
		gameManager.SetMiniGameState();
        StartCoroutine(Game());
    }

	private IEnumerator Game() {
		waitForInput.enabled = false;
		score = 0;
		UpdateScoreDisplay();
		// Each stage runs to completion before the next one starts, because each inner coroutine
		// is yielded on.
		yield return StartCoroutine(ShowCover());
		yield return StartCoroutine(PlayGame());
		yield return StartCoroutine(ShowResults());
	}

	public void OnDestroy() {
		// Tells the game manager to return to the main game state whenever this object is
		// destroyed, whether the results were shown or not.
		gameManager.MustReturnToGameState();
	}

	private IEnumerator ShowCover() {
		timeDisplay.enabled = false;
		waitForInput.enabled = false;
		coverText.enabled = true;
		scorePins.enabled = false;
		scoreClocks.enabled = false;
		scoreSpikeys.enabled = false;
		scoreContinue.enabled = false;
		pinPositionsText.enabled = false;
		clockPositionsText.enabled = false;
		spikeyPositionsText.enabled = false;

		// The hint matches the thresholds that ShowResults checks: the unlock score at level 0,
		// the next level's score below the last level, and no text once every level is reached.
		MiniGameStand gameStand = gameManager.miniGameStands[standIndex];

		if (gameStand.playerLevel == 0) {
			levelMessage.text = "Necesitas llegar a " + levelPoints[0] + " puntos para llevarte este juego";
		} else if (gameStand.playerLevel < levelPoints.Length) {
			levelMessage.text = "Necesitas llegar a " + levelPoints[gameStand.playerLevel] + " puntos para subir\ntu nivel  de experiencia en videojuegos";
		} else {
			levelMessage.text = string.Empty;
		}

		resultsMessage.enabled = false;

		mainCamera.enabled = false;
		coverCamera.enabled = true;
		scoreCamera.enabled = false;
		resultsCamera.enabled = false;
		state = State.Cover;
		// Update changes `state` to Play when any key other than Escape is pressed.
		while (state == State.Cover) {
			yield return null;
		}
		timeDisplay.enabled = true;
		coverText.enabled = false;
		levelMessage.enabled = false;
		coverCamera.enabled = false;
		mainCamera.enabled = true;
	}

	private IEnumerator PlayGame() {
		trackCount = 0;
		// Tracks start around 12 numbers long; every third finished track adds 3 to the maximum,
		// up to 100. For example, tracks 1 to 3 use 12 and tracks 4 to 6 use 15.
		maxLength = 12;
		score = 0;
		UpdateScoreDisplay();
		remainingPlayTime = playTime;
		UpdateTimeDisplay();
        // New tracks keep coming while at least one second is left; clocks can extend the time
        // during play.
        while (remainingPlayTime >= 1) {
            GenerateTrack();
            ShowTrack();
            pinPoints = new List<int>();
            clockTimes = new List<int>();
            spikeyHit = -1;
            // First waits until the ShowTrack scroll finishes, then until the ball run ends. That
            // happens when the bounce time runs out, a spikey is hit or the clock reaches zero.
            while (state != State.WaitForInput) {
                yield return null;
			}
			while (state != State.UpdateScore) {
				yield return null;
			}
			yield return StartCoroutine(ShowScore());
			// Destroying the track also removes the ball, since the ball was parented to it, so
			// the ball references are cleared as well.
			Destroy(trackGameObject);
			trackGameObject = null;
			ball = null;
			ballTransform = null;
    		UpdateScoreDisplay();
			++trackCount;
			if (trackCount % 3 == 0) {
				maxLength += 3;
				if (maxLength > 100) {
					maxLength = 100;
				}
			}
		}
	}

	private IEnumerator ShowScore() {
		mainCamera.enabled = false;
		scoreCamera.enabled = true;
		waitForInput.enabled = false;
		scorePins.text = string.Empty;
		scorePins.enabled = true;
		scoreClocks.text = string.Empty;
		scoreClocks.enabled = true;
		scoreSpikeys.text = string.Empty;
		scoreSpikeys.enabled = true;
		scoreContinue.enabled = false;
		pinPositionsText.enabled = false;
		clockPositionsText.enabled = false;
		spikeyPositionsText.enabled = false;

		// Every delay checks `state`, so a key press during the tally (which sets Play) skips the
		// rest of the pauses.
		if (state == State.UpdateScore) {
			yield return new WaitForSeconds(0.1f);
		}

		// Builds text such as "4 + 9 + 12" one term at a time; with no hits the line shows 0.
		if (pinPoints.Count > 0) {
			for (int i = 0; i < pinPoints.Count; ++i) {
				int n = pinPoints[i];
				scorePins.text += n;
				if (state == State.UpdateScore) {
					yield return new WaitForSeconds(0.1f);
				}
				if (i < pinPoints.Count - 1) {
					scorePins.text += " + ";
				}
			}
		} else {
			scorePins.text = "0 ";
		}

		scorePins.text += " puntos";

		if (state == State.UpdateScore) {
			yield return new WaitForSeconds(0.3f);
		}

		if (clockTimes.Count > 0) {
			for (int i = 0; i < clockTimes.Count; ++i) {
				int n = clockTimes[i];
				scoreClocks.text += n;
				if (state == State.UpdateScore) {
					yield return new WaitForSeconds(0.1f);
				}
				if (i < clockTimes.Count - 1) {
					scoreClocks.text += " + ";
				}
			}
		} else {
			scoreClocks.text = "0 ";
		}

		scoreClocks.text += " segundos extra";

		if (state == State.UpdateScore) {
			yield return new WaitForSeconds(0.3f);
		}

		if (spikeyHit != -1) {
			scoreSpikeys.text = spikeyHit + " puntos menos";
		} else {
			scoreSpikeys.text = "No";
		}

		if (state == State.UpdateScore) {
			yield return new WaitForSeconds(0.3f);
		}

		scoreContinue.enabled = true;

		// Waits for the key press that Update turns into Play.
		while (state == State.UpdateScore) {
			yield return null;
		}

		scorePins.enabled = false;
		scoreClocks.enabled = false;
		scoreSpikeys.enabled = false;
		scoreContinue.enabled = false;
		scoreCamera.enabled = false;
		mainCamera.enabled = true;
	}

	private IEnumerator ShowResults() {
		pinPositionsText.enabled = false;
		clockPositionsText.enabled = false;
		spikeyPositionsText.enabled = false;
		bool popAllLevels = false;
		int changed = 0;
		MiniGameStand gameStand = gameManager.miniGameStands[standIndex];
		if (gameStand.playerLevel == 0) {
			// Reaching the first threshold unlocks the game: the level becomes 1, the stand's
			// destroyable is reported, and all levels are popped on exit.
			if (score >= levelPoints[0]) {
			  	gameStand.playerLevel = 1;
				gameManager.AddAvatarExperience(1);
				gameManager.Destroyed(destroyableId);
				popAllLevels = true;
				changed = 1;
				gameManager.GameOverWon();
				resultsMessage.text = "¡Conseguiste los " + levelPoints[0] + "  puntos que necesitabas!\n\n Ahora ya va a estar este juego junto al portal";
			} else {
				gameManager.GameOverLost();
				resultsMessage.text = "No lograste conseguir los " + levelPoints[0] + " puntos que\nnecesitabas para llevarte este juego";
			}


		} else if (gameStand.playerLevel < levelPoints.Length) {
			// Between the first and the last level, meeting levelPoints[level] raises the level by
			// one; at the last level only GameOver is called.
			if (score >= levelPoints[gameStand.playerLevel]) {
				changed = 1;
				gameManager.GameOverWon();
				resultsMessage.text = "¡Conseguiste los " + levelPoints[gameStand.playerLevel] + " puntos que necesitabas para\nsubir tu nivel  de experiencia en videojuegos!";
				++gameStand.playerLevel;
				gameManager.AddAvatarExperience(1);
			} else {
				gameManager.GameOverLost();
				resultsMessage.text = "No conseguiste los " + levelPoints[gameStand.playerLevel] + " puntos que necesitabas para\nsubir tu nivel  de experiencia en videojuegos";
			}
		} else {
			gameManager.GameOver();
			resultsMessage.text = string.Empty;
		}
		
		timeDisplay.enabled = false;
		waitForInput.enabled = false;
		scorePins.enabled = false;
		scoreClocks.enabled = false;
		scoreSpikeys.enabled = false;
		scoreContinue.enabled = true;
		resultsMessage.enabled = true;
		mainCamera.enabled = false;
		resultsCamera.enabled = true;

		// Reports the round to the hosting page's GameEnded function; `changed` is 1 only when the
		// player level went up.
		Application.ExternalCall("GameEnded", gameManager.GetID(), Application.loadedLevel, score, gameStand.playerLevel, changed);

		state = State.Results;
		while (state == State.Results) {
			yield return null;
		}
		// A first unlock pops all levels; any other result pops just one level.
		if (popAllLevels) {
			gameManager.PopAllLevels();
		} else {
			gameManager.PopLevel();
		}
	}

	public void Update() {
		// While the minigame is disabled, no keys are read and the clock does not run.
		if (!gameManager.miniGameEnabled) {
			return;
		}
		switch (state) {
		case State.Cover:
			if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown) {
				state = State.Play;
			}
			break;
		case State.UpdateScore:
			if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown) {
				state = State.Play;
			}
			break;
		case State.WaitForInput:
			// The clock runs only while the player is choosing a speed or the ball is moving, not
			// while the track is shown or the score is tallied.
			remainingPlayTime -= Time.deltaTime;
			UpdateTimeDisplay();
            // The digit sets how many numbers the ball moves per bounce; with two keys pressed in
            // the same frame, the later Animate call wins.
            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1)) {
                Animate(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2)) {
                Animate(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3)) {
                Animate(3);
            }
            if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4)) {
                Animate(4);
            }
            if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5)) {
                Animate(5);
            }
            if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6)) {
                Animate(6);
            }
            if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7)) {
                Animate(7);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8)) {
                Animate(8);
            }
            if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9)) {
                Animate(9);
            }
			break;
		case State.BallBouncing:
			remainingPlayTime -= Time.deltaTime;
			UpdateTimeDisplay();
            break;
		case State.Results:
			// Ignores frames with a key press until a frame without one has passed, so only a
			// fresh press leaves the results.
			if (!hasReleasedKey && Input.anyKeyDown) {
				return;
			}
			hasReleasedKey = true;
			if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown) {
				state = State.GoBack;
			}
			break;
		}
	}

	public void PinFell(int value) {
		// Pin points are added to the score at once and also kept in the list for the breakdown.
		AudioSource.PlayClipAtPoint(pinHitSound, ballTransform.position, effectsVolume);
		IncrScore(value);
        pinPoints.Add(value);
    }

	public void HitSpikey(int value) {
		AudioSource.PlayClipAtPoint(spikeyHitSound, ballTransform.position, effectsVolume);
		DecrScore(value);
        // A spikey ends the current track straight away.
        state = State.UpdateScore;
    }

	public void HitClock() {
		AudioSource.PlayClipAtPoint(clockHitSound, ballTransform.position, effectsVolume);
		// Adds seconds to `remainingPlayTime`, which keeps the loop in PlayGame running.
		remainingPlayTime += clockExtraTime;
        clockTimes.Add(clockExtraTime);
    }

	private void UpdateTimeDisplay() {
		// For example, 125.7 seconds shows as 2:05. A negative time shows 0:00 and ends the track
		// by switching to UpdateScore.
		int t = (int)remainingPlayTime;
		if (remainingPlayTime < 0) {
			t = 0;
			state = State.UpdateScore;
		}
		int m = t / 60;
		int s = t % 60;
		timeDisplay.text = "Tiempo " + m + ":" + s.ToString("00");
	}

	private void UpdateScoreDisplay() {
		scoreDisplay.text = "Puntos: " + score.ToString("00000");
	}

	private void IncrScore(int n) {
		score += n;
		UpdateScoreDisplay();
	}

	private void DecrScore(int n) {
		// Caps the penalty at the current score, so the score stays at zero or above. For example,
		// a score of 5 and a penalty of 12 gives 0, and 5 is shown as lost.
		if (n > score) {
			n = score;
		}
		spikeyHit = n;
		score -= n;
		UpdateScoreDisplay();
	}

    private void GenerateTrack() {
		// Reused as a set of numbers that are taken or forbidden. The size is 101 because the
		// length never goes above 100.
		bool[] isPrime = new bool[101];
		for (int i = 0; i < primes.Length; ++i) {
			isPrime[primes[i]] = true;
		}
		int length = 0;
		bool done = false;
		while (!done) {
			// Random.Range with integers excludes its upper bound, so the length is drawn from
			// maxLength-3 to maxLength. For example, with 12 the choices are 9, 10, 11 and 12, and
			// 11 is rejected.
			length = Random.Range(maxLength - 3, maxLength + 1);
			done = !isPrime[length];
		}
		// A length of 12 gives 3 pins, with the last one always placed on the final number.
		int[] pins = new int[length/4];
		pins[pins.Length - 1] = length;
		isPrime[length] = true;
		// Each item takes a free number from 1 to the length and marks it, so pins, clocks and
		// spikeys never share a position. The loops rely on enough free numbers being left.
		for (int i = 0; i < pins.Length - 1; ++i) {
			done = false;
			int n = 0;
			while (!done) {
				n = Random.Range(1, length + 1);
				done = !isPrime[n];
			}
			pins[i] = n;
			isPrime[n] = true;
		}
		// Clocks and spikeys each get length/12 slots, so tracks shorter than 12 have none.
		int[] clocks = new int[length/12];
		for (int i = 0; i < clocks.Length; ++i) {
			done = false;
			int n = 0;
			while (!done) {
				n = Random.Range(1, length + 1);
				done = !isPrime[n];
			}
			clocks[i] = n;
			isPrime[n] = true;
		}
		int[] spikeys = new int[length/12];
		for (int i = 0; i < spikeys.Length; ++i) {
			done = false;
			int n = 0;
			while (!done) {
				n = Random.Range(1, length + 1);
				done = !isPrime[n];
			}
			spikeys[i] = n;
			isPrime[n] = true;
		}
		CreateTrack(new Vector3(0.0f, 0.0f, 0.0f), length, pins, clocks, spikeys);
		pinPositionsText.text = string.Empty;
		clockPositionsText.text = string.Empty;
		spikeyPositionsText.text = string.Empty;
    }
	
    private void CreateTrack(Vector3 position, int length, int[] pins, int[] clocks, int[] spikeys) {
        trackGameObject = new GameObject("Track");
        trackGameObject.transform.position = position;
		for (int i = 1; i <= length; ++i) {
            // Number i sits at z = 2i, so every two world units along z is one track position.
            Vector3 v = new Vector3(0.0f, 0.0f, (float)i * 2) + position;
			GameObject numberGameObject = Instantiate(numberPrefab, v, Quaternion.identity) as GameObject;
            numberGameObject.transform.parent = trackGameObject.transform;
	        TextMesh number = numberGameObject.GetComponentInChildren<TextMesh>();
            number.text = i.ToString();
        }
		pinPositions = new HashSet<int>();
 		for (int i = 0; i < pins.Length; ++i) {
            Vector3 v = new Vector3(0.0f, 0.4f, (float)pins[i] * 2) + position;
			GameObject pinGameObject = Instantiate(pinPrefab, v, Quaternion.identity) as GameObject;
			PinballPin pin = pinGameObject.GetComponentInChildren<PinballPin>();
			// A pin's value is its position, so hitting the pin at 18 scores 18.
			pin.value = pins[i];
            pinGameObject.transform.parent = trackGameObject.transform;
			pinPositions.Add(pins[i]);
        }
		clockPositions = new HashSet<int>();
		for (int i = 0; i < clocks.Length; ++i) {
            Vector3 v = new Vector3(0.0f, 0.4f, (float)clocks[i] * 2) + position;
			GameObject clockGameObject = Instantiate(clockPrefab, v, Quaternion.identity) as GameObject;
            clockGameObject.transform.parent = trackGameObject.transform;
			clockPositions.Add(clocks[i]);
        }
		spikeyPositions = new HashSet<int>();
		for (int i = 0; i < spikeys.Length; ++i) {
            Vector3 v = new Vector3(0.0f, 0.4f, (float)spikeys[i] * 2) + position;
			GameObject spikeyGameObject = Instantiate(spikeyPrefab, v, Quaternion.identity) as GameObject;
			PinballSpikey spikey = spikeyGameObject.GetComponentInChildren<PinballSpikey>();
			spikey.value = spikeys[i];
            spikeyGameObject.transform.parent = trackGameObject.transform;
			spikeyPositions.Add(spikeys[i]);
        }
		trackLength = length;
    }

    private void ShowTrack() {
		pinPositionsText.enabled = true;
		clockPositionsText.enabled = true;
		spikeyPositionsText.enabled = true;
        state = State.ShowTrack;
		timeScale = 0.5f;
        cameraVelocity = new Vector3(0.0f, 0.0f, showTrackSpeed);
        // The time needed to cover the track length (2 units per number) at `showTrackSpeed`;
        // FixedUpdate counts it down.
        animationTime = (float)trackLength * 2 / showTrackSpeed;
		lastPositionShown = -1;
    }

    private void Animate(int speed) {
		timeScale = timeScales[speed];
		// The ball moves 2·speed units in z per unit of bounce time, so it lands on numbers speed,
		// 2·speed and so on. The extra 0.2 lets it pass the final number. For example, speed 3 on
		// a 12-number track lands on 3, 6, 9 and 12.
		animationTime = (float)trackLength / speed + 0.2f;
        StartAnimation(new Vector3(0.0f, 0.55f, 0.0f), new Vector3(0.0f, 5, (float)speed * 2), new Vector3(0.0f, 0.0f, (float)speed * 2));
    }

    private void StartAnimation(Vector3 startPosition, Vector3 startVelocity, Vector3 cameraVelocity) {
        ball = Instantiate(ballPrefab, startPosition, Quaternion.identity) as GameObject;
        ballTransform = ball.transform;
        ballTransform.parent = trackGameObject.transform;
        ballStartPosition = startPosition;
        // Splits the launch velocity into an upward part for the bounce and a forward part for
        // travel along the track.
        vVelocity = Vector3.Project(startVelocity, Vector3.up);
        hVelocity = startVelocity - vVelocity;
        // With an upward speed of 5 and gravity of 10, the height is 5t − 5t². That is zero at t =
        // 0 and t = 1, so the ball makes exactly one bounce per unit of time, peaking at 1.25.
        gravity = new Vector3(0, -10, 0);
        this.cameraVelocity = cameraVelocity;
        time = 0.0f;
        oldVt = 0.0f;
		waitForInput.enabled = false;
        state = State.BallBouncing;
    }

	public void FixedUpdate() {
		if (!gameManager.miniGameEnabled) {
			return;
		}
		switch (state) {
		case State.ShowTrack:
			// `animationTime` counts down, so the camera starts at the far end of the track and
			// scrolls back toward the start at half speed.
			animationTime -= Time.deltaTime * timeScale;
			cameraTransform.position = cameraStartPosition + cameraVelocity * animationTime;
			// The track position currently in view, worked out from the camera's z (2 units per
			// number) plus an offset of 2.
			int t = (int)(cameraTransform.position.z / 2) + 2;
			if (t != lastPositionShown) {
				lastPositionShown = t;
				UpdateTrackSummary(t);
			}
			if (animationTime <= 0) {
				state = State.WaitForInput;
				waitForInput.enabled = true;
			}
			break;
		case State.BallBouncing:
			time += Time.deltaTime * timeScale;
			// The phase within the current bounce; the forward motion uses the unwrapped `time`,
			// so the ball keeps moving ahead.
			float vt = Mathf.Repeat(time, 1.0f);
			if (vt < oldVt) {
				AudioSource.PlayClipAtPoint(ballBounce, ballTransform.position, ballBounceVolume);
			}
			oldVt = vt;
			ballTransform.position = ballStartPosition + hVelocity * time + vVelocity * vt + gravity * 0.5f * vt * vt;
			ballTransform.Rotate(Vector3.right, 400 * Time.deltaTime);
			cameraTransform.position = cameraStartPosition + cameraVelocity * time;
			if (time >= animationTime) {
				state = State.UpdateScore;
			}
			break;
		}
	}

	private void UpdateTrackSummary(int pos) {
		if (pinPositions.Contains(pos)) {
			if (pinPositionsText.text == string.Empty) {
				pinPositionsText.text = pos.ToString();
			} else {
				// Positions arrive from high to low as the camera scrolls back, so adding each new
				// one to the front keeps the list in ascending order.
				pinPositionsText.text = pos + ", " + pinPositionsText.text;
			}
		}
		if (clockPositions.Contains(pos)) {
			if (clockPositionsText.text == string.Empty) {
				clockPositionsText.text = pos.ToString();
			} else {
				clockPositionsText.text = pos + ", " + clockPositionsText.text;
			}
		}
		if (spikeyPositions.Contains(pos)) {
			if (spikeyPositionsText.text == string.Empty) {
				spikeyPositionsText.text = pos.ToString();
			} else {
				spikeyPositionsText.text = pos + ", " + spikeyPositionsText.text;
			}
		}
	}
}

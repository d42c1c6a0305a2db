/*
 * Runs the game session: it spawns the avatar and its camera, keeps health, jewels and experience,
 * drives the HUD, music and level changes, and sends progress to the hosting page through
 * Application.ExternalCall. A small state machine with start, game, dialog and mini-game states
 * decides each frame whether input is read and whether the avatar or a mini-game is enabled.
 * LoadLevel saves state, stacks return points and fades out to the new level. Init, called with
 * the new scene's checkpoint, removes recorded destroyed objects and spawns the avatar at a popped
 * return point or at that checkpoint. Saved progress is deflate-compressed binary sent as base64.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Ionic.Zlib;

public class GameManager : MonoBehaviour {

	[NonSerialized] public bool avatarEnabled;
	[NonSerialized] public bool miniGameEnabled;
	
	[NonSerialized] public bool inputJump;
	[NonSerialized] public bool inputSpin;
	[NonSerialized] public bool inputPunch;
	[NonSerialized] public float inputVertical;
	[NonSerialized] public float inputHorizontal;
	[NonSerialized] public float inputCameraVertical;
	[NonSerialized] public float inputCameraHorizontal;
	[NonSerialized] public bool inputCameraToggle;
	
	[NonSerialized] public bool rotateCameraEnabled;
	
	[NonSerialized] public bool avatarViewEnabled;
	[NonSerialized] public bool avatarViewOn;
	
	public AudioClip[] musicTracks;
	public float musicFadeoutTime = 1.0f;
	
	public GameObject avatarPrefab;
	public GameObject avatarCameraPrefab;
	public GameObject exitPrefab;
	public GameObject irisCameraPrefab;
	public GameObject hudPrefab;

	public bool enableFPS;

	public int startHealth = 4;
	public float showExperienceIncreaseDelay = 0.4f;
	
	public AudioClip experienceIncreaseSound;
	public float experienceIncreaseSoundVolume = 0.5f;
	
	public AudioClip portalSound;
	public AudioClip videogameSound;
	
	public AudioClip gameWon;
	public AudioClip gameLost;
	public float wonLostVolume = 0.5f;
	
	public MiniGameStand[] miniGameStands;
	
	private Checkpoint startCheckpoint;
	private int frameCount;
	private float frameTimes;
	private GameObject avatar;
	private GameObject avatarCamera;
	private GameObject message;
	
	private bool notLoading;
	private bool mustPopLevel;
	private bool mustPopAllLevels;
	
	private bool savedAvatarEnabled;
	private bool savedMiniGameEnabled;
	private bool shouldUnpause;
	
	private HashSet<int> destroyedObjects = new HashSet<int>();
	private Stack<Vector3> savedPositions = new Stack<Vector3>();
	private Stack<Quaternion> savedRotations = new Stack<Quaternion>();
	private Stack<int> levels = new Stack<int>();
	
	private int health;
	private int jewels;
	private int experience;
	
	private Checkpoint activeCheckpoint;
	private Music currentMusic;
	private HUD hud;
	
	private int experienceIncrease;
	private bool returnToGameState;
	private bool loaded;
	
	private string id;
	
	/// <summary>
	/// Key sequence checked by UpdateSecret; entering it in order grants experience.
	/// </summary>
	KeyCode[] _secret = { KeyCode.T, KeyCode.H, KeyCode.X, KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha3, KeyCode.Alpha8 };
	int _secretIndex = 0;
	
	FSM<GameManager, GameManagerMessage> fsm;
	GameState gameState = new GameState();
	DialogState dialogState = new DialogState();
	MiniGameState miniGameState = new MiniGameState();

	/// <summary>
	/// Starts the asynchronous setup for a freshly loaded scene; a null checkpoint skips spawning
	/// and the switch to the game state.
	/// </summary>
	public void Init(Checkpoint startCheckpoint) {
		StartCoroutine(DoInit(startCheckpoint));
	}
	
	private IEnumerator DoInit(Checkpoint startCheckpoint) {
		 // On the first call only, asks the page for saved data, passing this object's name and
		 // the SetSave, SetID and SetUser callback names, then waits 0.2 seconds before the
		 // destroyed-object pass below, which reads the set that SetSave restores.
		 if (!loaded) {
			Application.ExternalCall("GetInitialInfo", "_GameManager", "SetSave", "SetID", "SetUser");
			yield return new WaitForSeconds(0.2f);
			loaded = true;
		}
		
		// Objects whose ids were recorded as destroyed are removed again, so they stay gone after
		// revisiting a level.
		foreach (Destroyable d in (Destroyable[])FindObjectsOfType(typeof(Destroyable))) {
			if (destroyedObjects.Contains(d.id)) {
				Destroy(d.gameObject);
			}
		}
		
		// In scene 1, a stand prefab is placed at each named location whose stand has a player
		// level above zero.
		if (Application.loadedLevel == 1) {
			foreach (MiniGameStand m in miniGameStands) {
				if (m.playerLevel > 0) {
					GameObject go = GameObject.Find(m.standLocation);
					
					Transform t = go.transform;
					Instantiate(m.standPrefab, t.position, t.rotation);
				}
			}
		}
		
		if (startCheckpoint) {
			this.startCheckpoint = startCheckpoint;
			
			if (mustPopLevel) {
				SpawnAvatar(
					savedPositions.Pop(),
					savedRotations.Pop()
				);
			} else if (mustPopAllLevels) {
				Vector3 savedPosition = savedPositions.Pop();
				Quaternion savedRotation = savedRotations.Pop();
				
				while (savedPositions.Count > 0) {
					savedPosition = savedPositions.Pop();
					savedRotation = savedRotations.Pop();
				}
				
				SpawnAvatar(savedPosition, savedRotation);
			} else {
				SpawnAvatar(
					startCheckpoint.respawnLocation.position, 
					startCheckpoint.respawnLocation.rotation
				);
			}
			
			EnableGameGUI();
			SetGameState();
		}
		
		// Loading is over, so destroyed ids are recorded again, and the pop flags are cleared so
		// the next load starts at a checkpoint unless LoadLevel sets them.
		notLoading = true;
		mustPopLevel = false;
		mustPopAllLevels = false;
		
		GameObject icgo = Instantiate(irisCameraPrefab, new Vector3(0.0f, 2000.0f, 0.0f), Quaternion.identity) as GameObject;
		IrisCamera irisCamera = icgo.GetComponent<IrisCamera>();
		irisCamera.FadeIn();
	}
	
	/// <summary>
	/// The HUD survives scene loads, so it is created once here; the state machine starts in
	/// StartState and GlobalState routes the state-change messages.
	/// </summary>
	public void Awake() {
		GameObject hudgo = Instantiate(hudPrefab, new Vector3(0.0f, 0.0f, 500.0f), Quaternion.identity) as GameObject;
		DontDestroyOnLoad(hudgo);
		
		hud = hudgo.GetComponent<HUD>();
		
		DisableGameGUI();
		
		fsm = new FSM<GameManager, GameManagerMessage>(this, new GlobalState(), new StartState());
		currentMusic = Music.None;
	}
	
	/// <summary>
	/// An empty string leaves the defaults set by StartState in place.
	/// </summary>
	public void SetSave(string saved) {
		if (saved.Length > 0) {
			RestoreStateFromString(saved);
		}
	}
	
	public void SetID(string id) {
		this.id = id;
	}
	
	public void SetUser(string user) {
	
	}
	
	public void SetCheckpoint(Checkpoint checkpoint) {
		activeCheckpoint = checkpoint;
	}
	
	public string GetID() {
		return id;
	}
	
	public GameObject GetAvatar() {
		return avatar;
	}
	
	public int GetAvatarHealth() {
		return health;
	}
	
	/// <summary>
	/// Health is clamped at zero; the HUD animates the lost quadrants.
	/// </summary>
	public void AvatarReceivedDamage(int damage) {
		health -= damage;
		if (health < 0) {
			health = 0;
		}
		hud.DecreaseHealthTo(GetAvatarHealth());
	}
	
	public int GetAvatarJewels() {
		return jewels;
	}
	
	/// <summary>
	/// A negative n removes jewels, clamped at zero; n of zero takes the decrease branch. With
	/// giveHealth, one health point is added up to startHealth, e.g. 3 becomes 4 when startHealth
	/// is 4.
	/// </summary>
	public void AddAvatarJewels(int n, bool giveHealth) {
		jewels += n;
		if (jewels < 0) {
			jewels = 0;
		}
		if (n > 0) {
			hud.IncreaseJewelsTo(jewels);
		} else {
			hud.DecreaseJewelsTo(jewels);
		}
		
		if (giveHealth && health < startHealth) {
			health += 1;
			hud.IncreaseHealthTo(GetAvatarHealth());
		}
	}
	
	public int GetAvatarExperience() {
		return experience;
	}
	
	/// <summary>
	/// Only stores a pending increase, replacing any earlier pending value;
	/// DoShowExperienceIncrease applies it, adds it to experience and saves.
	/// </summary>
	public void AddAvatarExperience(int n) {
		experienceIncrease = n;
	}
	
	/// <summary>
	/// Switches back to the game state if MustReturnToGameState was called, then shows any pending
	/// experience gain.
	/// </summary>
	public void FadeInFinished() {
		if (returnToGameState) {
			SetGameState();
			returnToGameState = false;
		}
		
		if (experienceIncrease != 0) {
			StartCoroutine(DoShowExperienceIncrease());
		}
	}
	
	public IEnumerator DoShowExperienceIncrease() {
		yield return new WaitForSeconds(showExperienceIncreaseDelay);
		
		experience += experienceIncrease; 
		hud.IncreaseVideogamesTo(experience);
		experienceIncrease = 0;
		
		AudioSource.PlayClipAtPoint(experienceIncreaseSound, Vector3.zero, experienceIncreaseSoundVolume);
		Application.ExternalCall("SaveInfo", id, StateToString());
	}
	
	public void AvatarDied() {
		// Destroyed immediately so that, within this frame, GameObject.Find("Avatar") returns only
		// the newly spawned avatar.
		DestroyImmediate(avatarCamera);
		DestroyImmediate(avatar);
		
		// Respawns at the most recently set checkpoint with full health, then tells each zone and
		// NPC in the scene to reset for the respawn.
		SpawnAvatar(activeCheckpoint.respawnLocation.position, activeCheckpoint.respawnLocation.rotation);
		
		health = startHealth;
		UpdateHealthGUI();
		
		foreach (LightingZone lz in (LightingZone[])FindObjectsOfType(typeof(LightingZone))) {
			lz.AvatarRespawned();
		}
		
		foreach (CameraHintsZone chz in (CameraHintsZone[])FindObjectsOfType(typeof(CameraHintsZone))) {
			chz.AvatarRespawned();
		}
		
		foreach (NPCMotor npc in (NPCMotor[])FindObjectsOfType(typeof(NPCMotor))) {
			npc.AvatarRespawned();
		}
		
		foreach (SpinZone sz in (SpinZone[])FindObjectsOfType(typeof(SpinZone))) {
			sz.AvatarRespawned();
		}
		
		foreach (FireZone f in (FireZone[])FindObjectsOfType(typeof(FireZone))) {
			f.AvatarRespawned();
		}
	}
	
	public void DisableGameGUI() {
		// Without the includeInactive flag, only components on active children are disabled;
		// EnableGameGUI passes true and so also reaches inactive ones.
		GUITexture[] guiTextures = GetComponentsInChildren<GUITexture>();
		foreach (GUITexture guiTexture in guiTextures) {
			guiTexture.enabled = false;
		}
		
		GUIText[] guiTexts = GetComponentsInChildren<GUIText>();
		foreach (GUIText guiText in guiTexts) {
			guiText.enabled = false;
		}
		
		hud.Hide();
	}
	
	public void EnableGameGUI() {
		GUITexture[] guiTextures = GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture guiTexture in guiTextures) {
			guiTexture.enabled = true;
		}
		
		GUIText[] guiTexts = GetComponentsInChildren<GUIText>(true);
		foreach (GUIText guiText in guiTexts) {
			guiText.enabled = true;
		}
		
		hud.Show();
	}
	
	/// <summary>
	/// Only one message exists at a time; a previous one is destroyed first. The copy is parented
	/// to this object.
	/// </summary>
	public void ShowMessage(GameObject msg) {
		if (message) {
			HideMessage();
		}
		
		message = Instantiate(msg, new Vector3(0, 0, 40), Quaternion.identity) as GameObject;
		message.transform.parent = transform;
	}
	
	public void HideMessage() {
		if (message) {
			Destroy(message);
			message = null;
		}
	}
	
	public void Update() {
		// A pending unpause is applied at the start of the next Update, so UnpauseGame takes
		// effect a frame later; SetGameState and SetMiniGameState cancel it so the flags set by
		// those states are not overwritten.
		if (shouldUnpause) {
			avatarEnabled = savedAvatarEnabled;
			miniGameEnabled = savedMiniGameEnabled;
			shouldUnpause = false;
		}
	
		fsm.Update();
		UpdateSecret();
	}
	
	private void UpdateSecret() {
		// The index only moves forward when the expected key is pressed; once it reaches the end
		// the sequence cannot fire again.
		if (_secretIndex >= _secret.Length) {
			return;
		}
		
		if (Input.GetKeyDown(_secret[_secretIndex])) {
			Debug.Log(_secret[_secretIndex]);
		
			_secretIndex += 1;
			if (_secretIndex == _secret.Length) {
				AddAvatarExperience(32);
				StartCoroutine(DoShowExperienceIncrease());
			}
		}
	}
		
	/// <summary>
	/// Shows the average rate since start and the rate of the last frame, rounded to whole numbers;
	/// e.g. 120 frames in 2 seconds at a 0.02 s frame gives "60/50". It writes to this object's
	/// guiText, if present.
	/// </summary>
	public void UpdateFPS() {
		frameCount += 1;
		frameTimes += Time.deltaTime;
		
		float fps = 1.0f / Time.deltaTime;
		
		if (guiText) {
			if (enableFPS) {
				guiText.text = (frameCount / frameTimes).ToString("f0") + "/" + fps.ToString("f0");
			} else {
				guiText.text = string.Empty;
			}
		}
	}
	
	private void UpdateInput() {
		if (avatarViewEnabled) {
			inputCameraToggle = Input.GetButtonDown("Camera");
		} else {
			inputCameraToggle = false;
		}
		
		inputJump = Input.GetButton("Jump");
		inputSpin = Input.GetButton("Spin");
		inputPunch = Input.GetButton("Punch");
		inputVertical = Input.GetAxis("Vertical");
		inputHorizontal = Input.GetAxis("Horizontal");
		
		// Camera yaw is read only when rotation is allowed or the avatar view is on; in the avatar
		// view the inverted vertical axis pitches the camera, and horizontal movement input falls
		// back to yaw when the camera axis is idle.
		if (rotateCameraEnabled || avatarViewOn) {
			inputCameraHorizontal = Input.GetAxisRaw("CameraHorizontal");
		} else {
			inputCameraHorizontal = 0.0f;
		}
		if (avatarViewOn) {
			inputCameraVertical = -Input.GetAxisRaw("Vertical");
		} else {
			inputCameraVertical = 0.0f;
		}
		
		if (avatarViewOn && inputCameraHorizontal == 0.0f) {
			inputCameraHorizontal = Input.GetAxisRaw("Horizontal");
		}
	}
	
    private void CheckExit() {
		// The exit message can appear only inside a pushed level, where there is a level to return
		// to.
		if (levels.Count > 0 && Input.GetKeyDown(KeyCode.Escape)) {
			ShowMessage(exitPrefab);
		}
	}
	
	private void UpdateHealthGUI() {
		hud.SetHealth(GetAvatarHealth());
	}
	
	private void UpdateJewelsGUI() {
		hud.SetJewels(GetAvatarJewels());
	}
	
	private void UpdateExperienceGUI() {
		hud.SetVideogames(GetAvatarExperience());
	}
	
	/// <summary>
	/// The name "Avatar" is what HitHazard and other lookups find by GameObject.Find.
	/// </summary>
	private void SpawnAvatar(Vector3 position, Quaternion rotation) {
		avatar = Instantiate(avatarPrefab, position, rotation) as GameObject;
		avatar.name = "Avatar";
		
		avatarCamera = Instantiate(avatarCameraPrefab, position, rotation) as GameObject;
		avatarCamera.name = "Camera";
	}
	
	public void MustReturnToGameState() {
		returnToGameState = true;
	}
	
	/// <summary>
	/// Clearing shouldUnpause keeps a pending unpause from overwriting avatarEnabled after the game
	/// state sets it.
	/// </summary>
	public void SetGameState() {
		shouldUnpause = false;
		fsm.OnMessage(GameManagerMessage.GotoGameState);
	}
	
	public void SetDialogState() {
		fsm.OnMessage(GameManagerMessage.GotoDialogState);
	}
	
	public void SetMiniGameState() {
		shouldUnpause = false;
		fsm.OnMessage(GameManagerMessage.GotoMiniGameState);
	}
	
	public void EnterPortalAt(Vector3 p) {
		AudioSource.PlayClipAtPoint(portalSound, p);
	}
	
	public void EnterVideogameAt(Vector3 p) {
		AudioSource.PlayClipAtPoint(videogameSound, p);
	}
	
	public void GameOverWon() {
		StartCoroutine(DoGameOver(gameWon));
	}
	
	public void GameOverLost() {
		StartCoroutine(DoGameOver(gameLost));
	}
	
	public void GameOver() {
		StartCoroutine(DoGameOver(null));
	}
	
	/// <summary>
	/// Fades the music out linearly over musicFadeoutTime, e.g. with 1 s and 0.25 s elapsed volume
	/// is 75 percent, then stops it and restores the original volume for the next track before
	/// playing an optional win or loss clip.
	/// </summary>
	private IEnumerator DoGameOver(AudioClip sound) {
        float volume = audio.volume;
        
        float time = musicFadeoutTime;
        while (time > 0.0f) {
            yield return null;

            time -= Time.deltaTime;

            float v = time / musicFadeoutTime;
            if (v < 0.0f) {
                v = 0.0f;
            }

            audio.volume = Mathf.Lerp(0.0f, volume, v);
        }
        
        audio.Stop();
        audio.volume = volume;
        currentMusic = Music.None;
        
		if (sound != null) {
			AudioSource.PlayClipAtPoint(sound, Vector3.zero, wonLostVolume);
		}
	}
	
	/// <summary>
	/// currentMusic is updated at once, so repeated calls with the same value do nothing and do not
	/// restart the fade.
	/// </summary>
	public void SetMusic(Music music) {
		if (music == Music.NoChange) {
			return;
		}
		
		if (music != currentMusic) {
			StartCoroutine(DoSetMusic(music, currentMusic));
			currentMusic = music;
		}
	}
	
	private IEnumerator DoSetMusic(Music music, Music oldMusic) {
		float volume = audio.volume;
		
		if (oldMusic != Music.None) {
			float time = musicFadeoutTime;
			while (time > 0.0f) {
				yield return null;
		
				time -= Time.deltaTime;
			
				float v = time / musicFadeoutTime;
				if (v < 0.0f) {
					v = 0.0f;
				}
			
				audio.volume = Mathf.Lerp(0.0f, volume, v);
			}
		
			audio.Stop();
		}

		audio.volume = volume;
		
		if (music != Music.None) {
			// The track for a Music value k is musicTracks[k - 1].
			audio.clip = musicTracks[(int)music - 1];
			audio.Play();
		}
	}
	
	/// <summary>
	/// Ids reported between LoadLevel and the end of DoInit are ignored.
	/// </summary>
	public void Destroyed(int id) {
		if (notLoading) {
			destroyedObjects.Add(id);
		}
	}
	
	/// <summary>
	/// Saves progress before leaving. A push stores the current checkpoint's respawn point for the
	/// later return; pop flags tell DoInit which saved point to use. The page is told the old and
	/// new scene indices, then the iris camera fades out to the new level.
	/// </summary>
	public void LoadLevel(int level, Portal.Type type) {
		Application.ExternalCall("SaveInfo", id, StateToString());
    
		notLoading = false;
		
		if (type == Portal.Type.PushLevel) {
			savedPositions.Push(activeCheckpoint.respawnLocation.position);
			savedRotations.Push(activeCheckpoint.respawnLocation.rotation);
			
		} else if (type == Portal.Type.PopLevel) {
			mustPopLevel = true;
			
		} else if (type == Portal.Type.PopAllLevels) {
			mustPopAllLevels = true;
		}
		
		HideMessage();
		
		GameObject icgo = Instantiate(irisCameraPrefab, new Vector3(0.0f, 2000.0f, 0.0f), Quaternion.identity) as GameObject;
		IrisCamera irisCamera = icgo.GetComponent<IrisCamera>();
		
		Application.ExternalCall("SceneChanged", id, Application.loadedLevel, level);
		irisCamera.FadeOutToLevel(level);
	}
	
	/// <summary>
	/// The current scene is stacked so PopLevel can return to it; the dialog state stops input
	/// during the transition.
	/// </summary>
	public void PushLevel(int level) {
		levels.Push(Application.loadedLevel);
		SetDialogState();
		
		LoadLevel(level, Portal.Type.PushLevel);
	}
	
	public void PopLevel() {
		LoadLevel(levels.Pop(), Portal.Type.PopLevel);
	}
	
	/// <summary>
	/// Discards every stacked scene and returns to the bottom one, e.g. a stack of 1, 3, 5 with 5
	/// on top loads 1.
	/// </summary>
	public void PopAllLevels() {
		int i = levels.Pop();
		
		while (levels.Count > 0) {
			i = levels.Pop();
		}
		
		LoadLevel(i, Portal.Type.PopAllLevels);
	}
	
	/// <summary>
	/// Must pair with UnpauseGame, which restores these saved flags on the next Update.
	/// </summary>
	public void PauseGame() {
		savedAvatarEnabled = avatarEnabled;
		savedMiniGameEnabled = miniGameEnabled;
		
		avatarEnabled = false;
		miniGameEnabled = false;
	}
	
	public void UnpauseGame() {
		shouldUnpause = true;
	}
	
	/// <summary>
	/// Format: health, jewels, experience, stand count with each stand's player level, then the
	/// word count and the 32-bit words of a bit set where bit d is set for each destroyed id d. The
	/// bit buffer is sized from the largest id plus one, e.g. ids 3 and 40 give 41 bits.
	/// </summary>
	private string StateToString() {
		int m = 0;
		foreach (int d in destroyedObjects) {
			if (d > m) {
				m = d;
			}
		}
		
		BitBuffer bb = new BitBuffer(m + 1);
		foreach (int d in destroyedObjects) {
			bb[d] = true;
		}
		
		uint[] bits = bb.bits;
		
		MemoryStream memoryStream = new MemoryStream();
		        
		using (Stream zs = new DeflateStream(memoryStream, CompressionMode.Compress)) {
			using (BinaryWriter w = new BinaryWriter(zs)) {
				w.Write(health);
				w.Write(jewels);
				w.Write(experience);

				w.Write(miniGameStands.Length);
				foreach (MiniGameStand stand in miniGameStands) {
					w.Write(stand.playerLevel);
				}

				w.Write(bits.Length);
				foreach (uint u in bits) {
					w.Write(u);
				}
			}
		}
		
		// The memory stream is read after the deflate stream is disposed, so all compressed data
		// has been written out.
		return Convert.ToBase64String(memoryStream.ToArray());
	}
	
	private void RestoreStateFromString(string s) {
		MemoryStream ms = new MemoryStream(Convert.FromBase64String(s));
		
		using (Stream zs = new DeflateStream(ms, CompressionMode.Decompress)) {
			using (BinaryReader r = new BinaryReader(zs)) {
				health = r.ReadInt32();
				jewels = r.ReadInt32();
				experience = r.ReadInt32();
				
				int n = r.ReadInt32();
				for (int i = 0; i < n; i++) {
					int playerLevel = r.ReadInt32();
					
					// Levels beyond the current stand array are read but dropped, keeping the
					// reader aligned for the fields that follow.
					if (i < miniGameStands.Length) {
						miniGameStands[i].playerLevel = playerLevel;
					}
				}
				
				n = r.ReadInt32();
				uint[] bits = new uint[n];
				
				for (int i = 0; i < n; i++) {
					bits[i] = r.ReadUInt32();
				}
				
				BitBuffer bb = new BitBuffer(bits);
				
				destroyedObjects.Clear();
				// Every bit of the n words is tested, e.g. n = 2 checks ids 0 to 63, and the set
				// is rebuilt from them.
				for (int i = 0; i < n * 32; i++) {
					if (bb[i]) {
						destroyedObjects.Add(i);
					}
				}
			}
		}
	}
	
	enum GameManagerMessage {
		GotoGameState,
		GotoDialogState,
		GotoMiniGameState
	}
	
	/// <summary>
	/// Handles the state-change messages in any state, returning true when a message was
	/// recognised.
	/// </summary>
	class GlobalState : State<GameManager, GameManagerMessage> {
		public override bool OnMessage(GameManagerMessage message) {
            if (message == GameManagerMessage.GotoGameState) {
                fsm.GotoState(owner.gameState);
                return true;
            }
            if (message == GameManagerMessage.GotoDialogState) {
                fsm.GotoState(owner.dialogState);
                return true;
            }
            if (message == GameManagerMessage.GotoMiniGameState) {
                fsm.GotoState(owner.miniGameState);
                return true;
            }

            return false;
        }
	}
	
	/// <summary>
	/// Resets the counters and checkpoint to their starting values, then moves straight to the game
	/// state.
	/// </summary>
	class StartState : State<GameManager, GameManagerMessage> {
		public override void OnEnter() {
			owner.health = owner.startHealth;
			owner.jewels = 0;
			owner.experience = 0;
			owner.SetCheckpoint(owner.startCheckpoint);
			fsm.GotoState(owner.gameState);
		}
	}
	
	class GameState : State<GameManager, GameManagerMessage> {
		/// <summary>
		/// Refreshes the HUD from the current counters without animation and lets the avatar move;
		/// OnExit disables it again.
		/// </summary>
		public override void OnEnter() {
			owner.UpdateHealthGUI();
			owner.UpdateJewelsGUI();
			owner.UpdateExperienceGUI();
			
			owner.avatarEnabled = true;
		}
		
		public override void Update() {
			owner.CheckExit();
			owner.UpdateInput();
			owner.UpdateFPS();
		}
		
		public override void OnExit() {
			owner.avatarEnabled = false;
		}
	}
	
	class DialogState : State<GameManager, GameManagerMessage> {
	}
	
	class MiniGameState : State<GameManager, GameManagerMessage> {
		/// <summary>
		/// Hides the game GUI; it is shown again only through a call to EnableGameGUI.
		/// </summary>
		public override void OnEnter() {
			owner.DisableGameGUI();
			owner.miniGameEnabled = true;
		}
		
		public override void Update() {
			owner.CheckExit();
		}
		
		public override void OnExit() {
			owner.miniGameEnabled = false;
		}
	}
}

/*
 * Builds the two scenes in code. Register names layers 8 and 9, makes the shared prefabs inside a
 * Host.Build callback, and registers one builder for each scene number. Both builders are closures
 * over those prefabs. Small helpers build each piece: Make places objects, Box adds colliders, Art
 * and Sound make blank assets, and Quad makes rendered quads. The scenes are tied together by
 * matching values. The hub's machine has Destroyable id 3, and its zone opens scene 2, whose
 * MiniGameManagement has destroyableId 3. In that scene, the order of the screens array must match
 * the screen numbers stored in the welcome and game screens.
 */
using UnityEngine;

/// <summary>
/// The host's part: two scenes as the Unity editor would have saved them, with their prefabs and
/// blank placeholder art and sound. Scene 1 is a small hub, scene 2 the NumericTower mini-game.
/// </summary>
public static class Scenes
{
	public const int AvatarLayer = 9;

	/// <summary>Registers both scenes; the prefabs are made once and shared, as assets are.</summary>
	public static void Register()
	{
		// Layer 8 holds the HUD; layer 9, AvatarLayer, holds the avatar and its parts.
		LayerMask.SetLayerName(8, "HUD");
		LayerMask.SetLayerName(AvatarLayer, "Avatar");
		// The scene lambdas capture these variables, not their current nulls, so they read
		// whatever the Build callback assigned.
		GameObject gameManager = null, button = null, jewel = null, tower = null;
		Host.Build(() => {
			gameManager = GameManagerPrefab();
			button = ActionButtonPrefab();
			jewel = JewelPrefab();
			tower = NumericTowerScreenPrefab();
		});
		// Scene 1 is what Program loads first; 2 is the number the hub's action zone names as
		// miniGameScene.
		Host.Scene(1, () => Hub(gameManager, jewel, button));
		Host.Scene(2, () => MiniGameScene(gameManager, tower));
	}

	/// <summary>
	/// The position is set while the object has no parent, so it is a world position; Unity keeps
	/// the world position when a parent is then assigned.
	/// </summary>
	public static GameObject Make(string name, Vector3 position, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		if (parent != null) {
			go.transform.parent = parent;
		}
		return go;
	}

	public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Every call makes a new material with its own blank 512x512 texture; only the name differs.
	/// </summary>
	public static Material Art(string name)
	{
		Material m = new Material();
		m.name = name;
		m.mainTexture = new Texture2D(512, 512);
		return m;
	}

	public static AudioClip Sound(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = 1f;
		return clip;
	}

	/// <summary>
	/// Placed at the parent's position, so its local offset is zero; with no parent it sits at the
	/// origin.
	/// </summary>
	public static GameObject Quad(string name, Transform parent)
	{
		GameObject go = Make(name, parent != null ? parent.position : Vector3.zero, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().material = Art(name);
		return go;
	}

	/// <summary>The persistent manager with its HUD, iris, avatar, camera and one mini-game stand.</summary>
	public static GameObject GameManagerPrefab()
	{
		GameObject go = new GameObject("GameManager");
		go.AddComponent<AudioSource>();
		go.AddComponent<GUIText>();
		GameManager gm = go.AddComponent<GameManager>();
		// Eight tracks, each named after Music value i + 1, so index i holds the clip for that
		// value.
		gm.musicTracks = new AudioClip[8];
		for (int i = 0; i < gm.musicTracks.Length; i++) {
			gm.musicTracks[i] = Sound(((Music)(i + 1)).ToString());
		}
		gm.avatarPrefab = AvatarPrefab();
		gm.avatarCameraPrefab = CameraPrefab();
		gm.irisCameraPrefab = IrisPrefab();
		gm.hudPrefab = HudPrefab();
		// A GUIText, so (0.5, 0.5) is the centre of the screen.
		GameObject exit = Make("Exit", new Vector3(0.5f, 0.5f, 0f), null);
		exit.AddComponent<GUIText>().text = "Esc";
		gm.exitPrefab = Host.Prefab(exit);
		gm.experienceIncreaseSound = Sound("experience");
		gm.portalSound = Sound("portal");
		gm.videogameSound = Sound("videogame");
		gm.gameWon = Sound("won");
		gm.gameLost = Sound("lost");
		MiniGameStand stand = new MiniGameStand();
		// Names the Stand1 object that Hub creates at (6, 0, 10).
		stand.standLocation = "Stand1";
		GameObject standPrefab = Quad("Stand", null);
		stand.standPrefab = Host.Prefab(standPrefab);
		gm.miniGameStands = new MiniGameStand[] { stand };
		return Host.Prefab(go);
	}

	static GameObject AvatarPrefab()
	{
		GameObject go = new GameObject("Avatar");
		// CameraHintsZone, Checkpoint and FireZone react only to colliders tagged "Avatar", and
		// FireZone finds the motor at the path "/Avatar".
		go.tag = "Avatar";
		go.layer = AvatarLayer;
		GameObject character = Make("Character", Vector3.zero, go.transform);
		character.layer = AvatarLayer;
		Animation animation = character.AddComponent<Animation>();
		// Fourteen clips, each half a second long.
		foreach (string clip in new string[] { "idle", "walk", "run", "jump", "doublejump", "glide", "fall", "grab", "stun", "death", "lavadeath", "punch", "spin", "climb" }) {
			animation.AddClip(clip, 0.5f);
		}
		go.AddComponent<AudioSource>();
		TrailRenderer trail = go.AddComponent<TrailRenderer>();
		// The box is 1.2 high and centred 0.6 up, so its bottom is at the avatar's origin: 0.6 -
		// 0.6 = 0.
		Box(go, new Vector3(0.8f, 1.2f, 0.8f), false).center = new Vector3(0f, 0.6f, 0f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		Avatar avatar = go.AddComponent<Avatar>();
		// The avatar gets its own jewel prefab, separate from the one Register passes to Hub.
		avatar.jewelPrefab = JewelPrefab();
		AvatarMotor motor = go.AddComponent<AvatarMotor>();
		motor.obstacles = 1;
		motor.pitchTransform = character.transform;
		motor.rollTransform = character.transform;
		AvatarAnimation anim = go.AddComponent<AvatarAnimation>();
		anim.character = character;
		anim.trailRenderer = trail;
		anim.footstep1 = Sound("footstep1");
		anim.footstep2 = Sound("footstep2");
		anim.jump = Sound("jump");
		anim.glide = Sound("glide");
		anim.spin = Sound("spin");
		anim.hitGround = Sound("hitGround");
		anim.stunned = Sound("stunned");
		anim.dead = Sound("dead");
		anim.fallVoidDead = Sound("fallVoidDead");
		anim.drown = Sound("drown");
		anim.punch = Sound("punch");
		anim.firePrefab = Host.Prefab(new GameObject("Fire"));
		AvatarLighting lighting = go.AddComponent<AvatarLighting>();
		lighting.material = Art("avatar");
		lighting.cutoutMaterial = Art("avatarCutout");
		lighting.shadowCasters = 1;
		// The punch trigger sits 0.6 ahead at mid-body height, on the avatar's layer like the
		// character.
		GameObject punch = Make("PunchZone", new Vector3(0f, 0.6f, 0.6f), go.transform);
		punch.layer = AvatarLayer;
		punch.AddComponent<SphereCollider>().isTrigger = true;
		punch.AddComponent<PunchZone>();
		return Host.Prefab(go);
	}

	static GameObject CameraPrefab()
	{
		GameObject go = new GameObject("Camera");
		// The MainCamera tag makes this Camera.main, which Player.Click uses to turn world points
		// into screen points.
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent<AudioListener>();
		AvatarCamera ac = go.AddComponent<AvatarCamera>();
		ac.cameraControlHints = new CameraHints();
		ac.cameraObstacles = 1;
		ac.cameraOccluders = 1;
		ac.groundSlope = 1;
		return Host.Prefab(go);
	}

	static GameObject IrisPrefab()
	{
		GameObject go = new GameObject("IrisCamera");
		go.AddComponent<Camera>();
		go.AddComponent<IrisCamera>().irisMaterial = Art("iris");
		return Host.Prefab(go);
	}

	static GameObject HudPrefab()
	{
		GameObject go = new GameObject("HUD");
		HUD hud = go.AddComponent<HUD>();
		// Program's Show reports the HUD as hidden whenever this camera is disabled.
		hud.hudCamera = Make("HudCamera", Vector3.zero, go.transform).AddComponent<Camera>();
		HudHealth health = hud.health = Make("Health", new Vector3(-300f, 200f, 0f), go.transform).AddComponent<HudHealth>();
		// Four prefabs, each a QuadrantN holding one Piece quad; Player.Quadrants counts the
		// health object's children.
		health.quadrantPrefabs = new GameObject[4];
		for (int i = 0; i < 4; i++) {
			GameObject quadrant = new GameObject("Quadrant" + (i + 1));
			Quad("Piece", quadrant.transform);
			health.quadrantPrefabs[i] = Host.Prefab(quadrant);
		}
		Material sprites = Art("sprites");
		// Both counters share one sprites material; jewels read row 1 and videogames keep the
		// default row. Player.Digits reads the digits from their child tile names.
		hud.videogames = Make("Videogames", new Vector3(100f, 200f, 0f), go.transform).AddComponent<HudNumber>();
		hud.videogames.spritesMaterial = sprites;
		hud.jewels = Make("Jewels", new Vector3(100f, 140f, 0f), go.transform).AddComponent<HudNumber>();
		hud.jewels.spritesMaterial = sprites;
		hud.jewels.spriteRow = 1;
		GameObject levelUp = Make("LevelUp", Vector3.zero, go.transform);
		hud.levelUp = levelUp.AddComponent<HudLevelUp>();
		hud.levelUp.spritesMaterial = sprites;
		// The level-up number goes 40 units below the LevelUp origin.
		hud.levelUp.numberPosition = Make("NumberPosition", new Vector3(0f, -40f, 0f), levelUp.transform).transform;
		hud.levelUp.message = Quad("Message", levelUp.transform).GetComponent<MeshRenderer>();
		return Host.Prefab(go);
	}

	public static GameObject JewelPrefab()
	{
		GameObject go = new GameObject("Jewel");
		go.AddComponent<TrailRenderer>();
		go.AddComponent<SphereCollider>().isTrigger = true;
		Jewel jewel = go.AddComponent<Jewel>();
		jewel.theJewel = Make("Gem", Vector3.zero, go.transform).transform;
		jewel.jewelRenderer = Quad("GemRenderer", jewel.theJewel);
		jewel.sound = Sound("jewel");
		jewel.collectParticlesPrefab = Host.Prefab(new GameObject("Sparkles"));
		return Host.Prefab(go);
	}

	/// <summary>The button that ActionZone shows: a GUI texture in the lower left of the screen.</summary>
	static GameObject ActionButtonPrefab()
	{
		// GUI positions are in viewport units: (0.1, 0.1) is near the lower left, and the scale
		// makes the button 0.2 of the screen wide and 0.1 high.
		GameObject go = Make("ActionButton", new Vector3(0.1f, 0.1f, 1f), null);
		go.transform.localScale = new Vector3(0.2f, 0.1f, 1f);
		go.AddComponent<GUITexture>();
		go.AddComponent<GUIActionButton>();
		return Host.Prefab(go);
	}

	/// <summary>Every scene's manager: it finds or makes the persistent GameManager.</summary>
	public static LevelManager LevelManager(GameObject gameManager, Checkpoint start, Music music)
	{
		// Checkpoint and Destroyable find this object by the name "__LevelManager" in Awake, so
		// the name must match.
		LevelManager lm = new GameObject("__LevelManager").AddComponent<LevelManager>();
		lm.gameManagerPrefab = gameManager;
		lm.startCheckpoint = start;
		lm.cameraHints = new CameraHints();
		lm.musicTrack = music;
		return lm;
	}

	/// <summary>Scene 1: ground, sun, the start checkpoint, a jewel and the NumericTower machine with its zone.</summary>
	public static void Hub(GameObject gameManager, GameObject jewel, GameObject button)
	{
		// The ground is 60 by 60 and 1 thick, centred at -0.5, so its top is at y = 0.
		Box(Make("Ground", new Vector3(0f, -0.5f, 0f), null), new Vector3(60f, 1f, 60f), false);
		Make("Sun", Vector3.zero, null).transform.rotation = Quaternion.Euler(50f, -30f, 0f);
		GameObject start = Make("StartCheckpoint", Vector3.zero, null);
		// The start checkpoint is a 3-unit trigger cube around the origin; the respawn point is
		// 0.1 above it.
		Box(start, new Vector3(3f, 3f, 3f), true);
		Checkpoint checkpoint = start.AddComponent<Checkpoint>();
		checkpoint.respawnLocation = Make("Respawn", new Vector3(0f, 0.1f, 0f), start.transform).transform;
		LevelManager(gameManager, checkpoint, Music.House);
		// Walking forward from the origin crosses the jewel at z = 4 before reaching the zone at z
		// = 8.
		Object.Instantiate(jewel, new Vector3(0f, 0.7f, 4f), Quaternion.identity);
		GameObject machine = Make("NumericTowerMachine", new Vector3(0f, 0f, 10f), null);
		// Id 3 is the destroyableId that MiniGameScene gives its MiniGameManagement.
		machine.AddComponent<Destroyable>().id = 3;
		// Make sets the position before parenting, so the zone is at world z = 8, two units in
		// front of the machine.
		GameObject zone = Make("NumericTowerZone", new Vector3(0f, 1f, 8f), machine.transform);
		Box(zone, new Vector3(4f, 2f, 2f), true);
		MiniGameActionZone action = zone.AddComponent<MiniGameActionZone>();
		action.actionButtonPrefab = button;
		action.miniGameScene = 2;
		Make("Stand1", new Vector3(6f, 0f, 10f), null);
	}

	/// <summary>A mini-game's scene: the camera and MiniGameManagement with its welcome, game and game-over screens.</summary>
	public static void MiniGameScene(GameObject gameManager, GameObject gameScreen)
	{
		// The mini-game scene has no start checkpoint, so null is passed.
		LevelManager(gameManager, null, Music.MiniGame);
		GameObject cam = Make("MiniGameCamera", new Vector3(10f, 20f, -50f), null);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().orthographicSize = 35f;
		MiniGameManagement mgm = new GameObject("MiniGame").AddComponent<MiniGameManagement>();
		mgm.destroyableId = 3;
		mgm.levelPoints = new int[] { 25, 50, 100 };
		// The order matters: the welcome screen moves on to index 1, and the game screen's
		// nextScreenNumber 2 is the game-over screen.
		mgm.myScreens = new GameObject[] { WelcomeScreen(1), gameScreen, GameOverScreen() };
	}

	public static GUIText Text(string name, Vector3 viewport, Transform parent)
	{
		return Make(name, viewport, parent).AddComponent<GUIText>();
	}

	public static GameObject WelcomeScreen(int next)
	{
		GameObject go = new GameObject("WelcomeScreen");
		// Both the welcome text and the game-over text sit at the screen centre.
		go.AddComponent<WelcomeScreenInfo>().welcomeText = Text("WelcomeText", new Vector3(0.5f, 0.5f, 0f), go.transform);
		go.AddComponent<SwitchOnKeyPress>().nextScreenNumber = next;
		return Host.Prefab(go);
	}

	public static GameObject GameOverScreen()
	{
		GameObject go = new GameObject("GameOverScreen");
		go.AddComponent<GameOverScreenInfo>().gameOverText = Text("GameOverText", new Vector3(0.5f, 0.5f, 0f), go.transform);
		// The continue text sits near the bottom centre of the screen.
		go.AddComponent<WaitAndExitOnKeyPress>().continueMessage = Text("Continue", new Vector3(0.5f, 0.1f, 0f), go.transform).gameObject;
		return Host.Prefab(go);
	}

	/// <summary>A mini-game screen: score, time and message texts, MiniGameScreenInfo going on to the game-over screen.</summary>
	public static MiniGameScreenInfo GameScreen(string name, int totalTime)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<AudioSource>();
		MiniGameScreenInfo info = go.AddComponent<MiniGameScreenInfo>();
		// Index 2 of myScreens is the game-over screen.
		info.nextScreenNumber = 2;
		info.scoreText = Text("Score", new Vector3(0.1f, 0.95f, 0f), go.transform);
		info.timeLeftText = Text("Time", new Vector3(0.9f, 0.95f, 0f), go.transform);
		info.messageDisplay = Text("Message", new Vector3(0.5f, 0.5f, 0f), go.transform).gameObject;
		// The background has z = -1, below the message text's 0, at the same viewport point.
		info.messageBackground = Make("MessageBackground", new Vector3(0.5f, 0.5f, -1f), go.transform).AddComponent<GUITexture>();
		return info;
	}

	/// <summary>The NumericTower screen: nine blocks valued 1 to 9, each 2 units high per point.</summary>
	static GameObject NumericTowerScreenPrefab()
	{
		MiniGameScreenInfo info = GameScreen("NumericTowerScreen", 30);
		// The logic shares the object with the screen info, which becomes myScreens[1].
		NumericTower_Logic logic = info.gameObject.AddComponent<NumericTower_Logic>();
		logic.gameTime = 30;
		logic.clipWin = Sound("win");
		logic.clipLose = Sound("lose");
		GameObject text = new GameObject("Text");
		text.AddComponent<GUIText>();
		logic.textTrans = Host.Prefab(text).transform;
		for (int i = 0; i < 9; i++) {
			GameObject block = new GameObject("Block" + (i + 1));
			GameObject face = Quad("Face", block.transform);
			face.AddComponent<AudioSource>();
			// Collider height grows with the value: block 1 is 2 units high and block 9 is 18.
			Box(face, new Vector3(4f, 2f * (i + 1), 1f), false);
			// valorBloque is the value Program searches for when it clicks the block of value 1.
			face.AddComponent<Click>().valorBloque = i + 1;
			logic.prefabs[i] = Host.Prefab(block).transform;
		}
		// Three challenges with 2, 3 and 4 pieces, each played 3 times for 25 points and 5 extra
		// seconds.
		for (int i = 0; i < 3; i++) {
			logic.challenges[i] = new NumericTowerChallenge();
			logic.challenges[i].totalTimes = 3;
			logic.challenges[i].pieces = 2 + i;
			logic.challenges[i].pointsPerChallenge = 25;
			logic.challenges[i].timePerChallenge = 5;
		}
		return Host.Prefab(info.gameObject);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The hub world: input and game modes, the avatar, its camera and tint, damage, HUD, jewels and gates, portals, music.</summary>
public class HubTests : GameTest
{
	GameObject gmPrefab, jewelPrefab;
	Vector3 spawn = new Vector3(0f, 0.1f, 0f);

	/// <summary>Scene n as the editor saves a hub level: ground, sun, the start checkpoint at the origin facing +z, the level manager, and the test's things.</summary>
	void Level(int n, Music music, Action things)
	{
		Host.Scene(n, () => {
			Scenes.Box(Scenes.Make("Ground", new Vector3(0f, -0.5f, 0f), null), new Vector3(60f, 1f, 60f), false);
			Scenes.Make("Sun", Vector3.zero, null).transform.rotation = Quaternion.Euler(50f, -30f, 0f);
			Scenes.LevelManager(gmPrefab, Checkpoint(Vector3.zero, spawn), music);
			things();
		});
	}

	/// <summary>Loads scene 1 built from the things, as the player starts it, until the avatar is in.</summary>
	GameManager Play(Music music, Action things)
	{
		Scenes.Register();
		Host.Build(() => { gmPrefab = Scenes.GameManagerPrefab(); jewelPrefab = Scenes.JewelPrefab(); });
		Level(1, music, things);
		Host.Load(1);
		Assert.True(Player.RunUntil(() => Avatar != null, 2f));
		return GameObject.Find("_GameManager").GetComponent<GameManager>();
	}

	static GameObject Avatar { get { return GameObject.Find("Avatar"); } }
	static Vector3 At { get { return Avatar.transform.position; } }
	static HUD Hud { get { return Find<HUD>(); } }

	/// <summary>How far the avatar stands from a point, on the ground plane.</summary>
	static float Off(Vector3 p) { return new Vector3(At.x - p.x, 0f, At.z - p.z).magnitude; }

	static Checkpoint Checkpoint(Vector3 at, Vector3 respawn)
	{
		Checkpoint c = Zone<Checkpoint>(at, new Vector3(3f, 3f, 3f));
		c.respawnLocation = Scenes.Make("Respawn", respawn, c.transform).transform;
		return c;
	}

	/// <summary>A trigger box with the component.</summary>
	static T Zone<T>(Vector3 at, Vector3 size) where T : Component
	{
		GameObject go = Scenes.Make(typeof(T).Name, at, null);
		Scenes.Box(go, size, true);
		return go.AddComponent<T>();
	}

	GameObject Jewel(Vector3 at) { return (GameObject)Object.Instantiate(jewelPrefab, at, Quaternion.identity); }

	static bool Anim(string clip) { return Avatar.GetComponentInChildren<Animation>().IsPlaying(clip); }

	static void Walk(float vertical) { Input.SetAxis("Vertical", vertical); }

	static void Press(string button)
	{
		Input.SetButton(button, true);
		Player.Run(0.1f);
		Input.SetButton(button, false);
	}

	/// <summary>The texts that the manager shows on screen: its messages.</summary>
	static string Shown()
	{
		string s = "";
		foreach (GUIText t in GameObject.Find("_GameManager").GetComponentsInChildren<GUIText>()) {
			s += t.enabled ? t.text : "";
		}
		return s;
	}

	class Punchbag : MonoBehaviour
	{
		public int punches;
		public void Punched() { punches++; }
	}

	[Fact]
	public void AvatarRunsPunchesTurnsJumpsDoubleJumpsAndGlides()
	{
		Punchbag bag = null;
		Play(Music.House, () => {
			GameObject target = Scenes.Make("Bag", new Vector3(0f, 1f, 5f), null);
			Scenes.Box(target, new Vector3(2f, 2f, 0.4f), false);
			bag = target.AddComponent<Punchbag>();
		});
		// Running, a punch reaches the bag once; the footsteps alternate their two clips.
		Walk(1f);
		Player.Run(0.5f);
		Assert.True(Anim("run"));
		Press("Punch");
		Assert.True(Anim("punch"));
		Assert.True(Player.RunUntil(() => bag.punches == 1, 1f));
		Player.Run(1f);
		Assert.Equal(1, bag.punches);
		Assert.True(Anim("run"));
		Assert.Contains(AudioSource.played, c => c == Avatar.GetComponent<AvatarAnimation>().footstep2);

		// Reversing pauses switchDirectionDelay (0.2 s) on the spot, then runs back.
		Walk(-1f);
		Player.Run(0.1f);
		Vector3 turning = At;
		Player.Run(0.1f);
		Assert.True(Off(turning) < 1e-4f);
		Player.Run(0.5f);
		Assert.True(At.z < turning.z - 1f);

		// Held, jump; released and pressed again, double jump; once more, glide until let go.
		Walk(0f);
		Player.Run(1f);
		Input.SetButton("Jump", true);
		Player.Run(0.3f);
		Assert.True(Anim("jump") && At.y > 1f);
		Input.SetButton("Jump", false);
		Player.Run(0.1f);
		Press("Jump");
		float y = At.y;
		Assert.True(Anim("doublejump"));
		Player.Run(0.1f);
		Assert.True(At.y > y + 0.5f);
		Input.SetButton("Jump", true);
		Player.Run(0.1f);
		Assert.True(Anim("glide"));
		Vector3 from = At;
		Player.Run(0.5f);
		Assert.InRange(new Vector3(At.x - from.x, 0f, At.z - from.z).magnitude, 2.5f, 3f);
		Input.SetButton("Jump", false);
		Player.Run(0.1f);
		Assert.True(Anim("fall"));
		Assert.True(Player.RunUntil(() => Anim("idle"), 1f));
	}

	[Fact]
	public void AvatarClimbsATubeLeapsOffAndRidesATurningPlatform()
	{
		Transform disc = null;
		Play(Music.House, () => {
			Zone<Tube>(new Vector3(0f, 3f, 2.5f), new Vector3(1f, 6f, 1f)).height = 6f;
			disc = Scenes.Make("Disc", new Vector3(3f, 0.05f, -5f), null).transform;
			Scenes.Box(disc.gameObject, new Vector3(8f, 0.2f, 8f), false);
			disc.gameObject.AddComponent<Rotator>().speed = 90f;
		});
		// Jumping into the tube grabs it, 0.25 in front of its axis; up climbs to its top less the avatar's height.
		Walk(1f);
		Player.Run(0.4f);
		Press("Jump");
		Assert.True(Player.RunUntil(() => Anim("climb"), 1f));
		Assert.True(Off(new Vector3(0f, 0f, 2.25f)) < 1e-3f);
		Assert.True(Player.RunUntil(() => At.y >= 4.8f - 1e-4f, 2f));
		Player.Run(0.3f);
		Assert.Equal(4.8f, At.y, 3);
		Walk(0f);
		Press("Jump");
		Assert.True(Anim("jump"));
		Assert.Equal(180f, Avatar.transform.rotation.eulerAngles.y, 1);

		// It lands on the disc, which carries it round its axis and turns it with it.
		Assert.True(Player.RunUntil(() => Anim("idle"), 2f));
		Vector3 p = At - disc.position;
		Quaternion disc0 = disc.rotation, avatar0 = Avatar.transform.rotation;
		Player.Run(0.5f);
		Quaternion turn = disc.rotation * Quaternion.Inverse(disc0);
		Assert.Equal(45f, Quaternion.Angle(turn, Quaternion.identity), 1);
		Assert.True((turn * p + disc.position - At).magnitude < 0.05f);
		Assert.True(Quaternion.Angle(turn * avatar0, Avatar.transform.rotation) < 0.5f);
	}

	static Transform Cam { get { return GameObject.Find("Camera").transform; } }

	/// <summary>The camera's place seen from above the avatar's feet: distance, azimuth and altitude in degrees.</summary>
	static Vector3 View { get { return Utils.CartesianToSpherical(Cam.position - At - Vector3.up); } }

	[Fact]
	public void CameraFollowsBehindTakesZoneHintsAndTogglesToManual()
	{
		CameraHints far = new CameraHints();
		far.distance = 10f;
		far.altitude = 45f;
		far.enableCameraControl = false;
		Play(Music.House, () => Zone<CameraHintsZone>(new Vector3(0f, 1f, 8f), new Vector3(8f, 2f, 4f)).cameraHints = far);
		// Behind the avatar at the level's hints, at the zone's while in it, and back at the level's after.
		WalkTo(3f);
		Player.Run(1f);
		AssertView(5f, 15f);
		WalkTo(7.5f);
		Player.Run(3f);
		AssertView(10f, 45f);
		Walk(1f);
		Player.Run(2.5f);
		Walk(0f);
		Player.Run(1f);
		AssertView(5f, 15f);

		// Manual: the movement axes and CameraHorizontal turn the camera round the still avatar;
		// back to normal, the avatar walks away from where the camera now is.
		Press("Camera");
		Vector3 still = At;
		Walk(1f);
		Input.SetAxis("CameraHorizontal", 1f);
		Player.Run(1f);
		Assert.True((still - At).magnitude < 1e-3f);
		Assert.InRange(View.y, -100f, -70f);
		Assert.Equal(-45f, View.z, 1);
		Input.SetAxis("CameraHorizontal", 0f);
		Walk(0f);
		Press("Camera");
		Walk(1f);
		Player.Run(1f);
		Assert.True(At.x > still.x + 2f && Mathf.Abs(At.z - still.z) < 0.5f);
	}

	static void AssertView(float distance, float altitude)
	{
		Assert.InRange(View.x, distance - 0.3f, distance + 0.3f);
		Assert.InRange(View.y, 179f, 181f);
		Assert.InRange(View.z, altitude - 2f, altitude + 2f);
	}

	[Fact]
	public void AvatarTakesAZonesTintAndBackAndDarkensInShadow()
	{
		Play(Music.House, () => {
			Zone<LightingZone>(new Vector3(0f, 1f, 4f), new Vector3(4f, 3f, 2f)).color = Color.red;
			Scenes.Box(Scenes.Make("Roof", new Vector3(0f, 4f, 10f), null), new Vector3(10f, 0.5f, 6f), false);
		});
		Material skin = Avatar.GetComponent<AvatarLighting>().material;
		WalkTo(3f);
		Player.Run(2f);
		Assert.Equal(1f, skin.color.r);
		Assert.InRange(skin.color.g, 0f, 0.05f);
		WalkTo(6f);
		Player.Run(2f);
		Assert.InRange(skin.color.g, 0.95f, 1f);
		WalkTo(10f);
		Player.Run(2f);
		Assert.InRange(skin.color.r, 0.49f, 0.51f);
		Assert.InRange(skin.color.g, 0.49f, 0.51f);
		Assert.Equal(1f, skin.color.a);
	}

	/// <summary>Walks forward until past z, then lets go.</summary>
	static void WalkTo(float z)
	{
		Walk(1f);
		Assert.True(Player.RunUntil(() => At.z > z, 5f));
		Walk(0f);
	}

	static Hit Knock()
	{
		Hit hit = new Hit();
		hit.hitImpulse = new Vector3(0f, 4f, -4f);
		hit.impulseTime = 0.3f;
		hit.damage = 1;
		return hit;
	}

	/// <summary>A solid box that hurts the avatar touching it.</summary>
	static HitHazard Hazard(Vector3 at)
	{
		GameObject go = Scenes.Make("Hazard", at, null);
		go.tag = "Touchable";
		Scenes.Box(go, new Vector3(4f, 2f, 0.5f), false);
		HitHazard h = go.AddComponent<HitHazard>();
		h.hit = Knock();
		return h;
	}

	[Fact]
	public void FallsAndHazardsTakeJewelsFirstThenHealth()
	{
		spawn = new Vector3(0f, 14f, 0f);
		Play(Music.House, () => {
			Jewel(new Vector3(0f, 0.7f, 3f));
			Hazard(new Vector3(0f, 1f, 6f));
		});
		// The 14 m fall lands too fast: one point of health and a stun that a timer ends.
		Assert.True(Player.RunUntil(() => Anim("stun"), 3f));
		Player.Run(0.5f);
		Assert.True(Anim("stun"));
		Assert.True(Player.RunUntil(() => !Anim("stun"), 0.2f));
		Player.Run(0.3f);
		Assert.Equal(3, Player.Quadrants(Hud.health));

		// A jewel gives a point back; the hazard then takes the jewel, thrown out, and not health.
		Walk(1f);
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.jewels) == "1", 3f));
		Assert.Equal(4, Player.Quadrants(Hud.health));
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.jewels) == "0", 3f));
		Assert.Single(Object.FindObjectsOfType(typeof(Jewel)));
		Player.Run(1f);
		Assert.Equal(4, Player.Quadrants(Hud.health));

		// Pressing on against it, the avatar is safe for hitInvulnerableTime (4 s), then loses health.
		Player.Run(2f);
		Assert.Equal(4, Player.Quadrants(Hud.health));
		Assert.True(Player.RunUntil(() => Player.Quadrants(Hud.health) == 3, 2f));
	}

	[Fact]
	public void DeathRespawnsAtTheLastCheckpointTouched()
	{
		Play(Music.House, () => {
			Checkpoint(new Vector3(0f, 1f, 5f), new Vector3(0f, 0.1f, 5f)).respawnLocation.rotation = Quaternion.Euler(0f, 180f, 0f);
			Zone<FireZone>(new Vector3(0f, 1f, 9f), new Vector3(4f, 2f, 1f));
			Zone<VoidFallZone>(new Vector3(0f, 1f, -5f), new Vector3(4f, 2f, 1f));
		});
		// Past the second checkpoint into the fire: it burns, loses all health and comes back there.
		GameObject first = Avatar;
		Walk(1f);
		Assert.True(Player.RunUntil(() => Anim("lavadeath"), 3f));
		Assert.True(Player.RunUntil(() => Player.Quadrants(Hud.health) == 0, 1f));
		Assert.True(Player.RunUntil(() => first == null, 1f));
		Assert.True(Off(new Vector3(0f, 0f, 5f)) < 1e-3f);
		Assert.Equal(180f, Avatar.transform.rotation.eulerAngles.y, 1);

		// Walking on from there, back over the start checkpoint and into the void: back at the start.
		GameObject second = Avatar;
		Assert.True(Player.RunUntil(() => second == null, 5f));
		Assert.True(Off(spawn) < 1e-3f);
		Player.Run(1f);
		Assert.Equal(4, Player.Quadrants(Hud.health));
	}

	[Fact]
	public void JewelsSpinWhenSeenAreCollectedAndThrownOnesExpireUnpicked()
	{
		GameObject near = null, far = null;
		Play(Music.House, () => {
			near = Jewel(new Vector3(0f, 0.7f, 3f));
			Jewel(new Vector3(0f, 0.7f, 3.5f));
			far = Jewel(new Vector3(20f, 0.7f, 3f));
			Hazard(new Vector3(0f, 1f, 6f));
		});
		Player.Run(0.5f);
		Assert.True(Quaternion.Angle(near.GetComponent<Jewel>().theJewel.rotation, Quaternion.identity) > 10f);
		Assert.Equal(Quaternion.identity, far.GetComponent<Jewel>().theJewel.rotation);

		Walk(1f);
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.jewels) == "2", 3f));
		Assert.Equal(4, Player.Quadrants(Hud.health));
		Assert.Equal(2, AudioSource.played.FindAll(c => c == jewelPrefab.GetComponent<Jewel>().sound).Count);

		// The hazard throws both out of the avatar: none comes back, and they are gone after thrownLifetime.
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.jewels) == "0", 2f));
		Walk(0f);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(Jewel)).Length);
		Player.Run(3f);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(Jewel)).Length);
		Assert.True(Player.RunUntil(() => Object.FindObjectsOfType(typeof(Jewel)).Length == 1, 3f));
		Assert.Equal("0", Player.Digits(Hud.jewels));
	}

	/// <summary>A gate's trigger, with the sound it plays as it opens.</summary>
	static T Gate<T>(Vector3 at) where T : Component
	{
		T gate = Zone<T>(at, new Vector3(4f, 2f, 1f));
		gate.gameObject.AddComponent<AudioSource>();
		return gate;
	}

	/// <summary>A message prefab: the text that the manager shows.</summary>
	static GameObject Msg(string text)
	{
		GameObject go = new GameObject(text);
		go.AddComponent<GUIText>().text = text;
		return Host.Prefab(go);
	}

	[Fact]
	public void GatesOpenOnTheirConditionElseShowTheirMessage()
	{
		JewelsGate open = null;
		LevelGate level = null;
		ShapeGate shapeGate = null;
		GameObject shape = null;
		Play(Music.House, () => {
			JewelsGate closed = Gate<JewelsGate>(new Vector3(0f, 1f, 3f));
			closed.requiredJewels = 1;
			closed.messagePrefab = Msg("Trae 1 joya");
			Jewel(new Vector3(0f, 0.7f, 5f));
			open = Gate<JewelsGate>(new Vector3(0f, 1f, 7f));
			open.requiredJewels = 1;
			level = Gate<LevelGate>(new Vector3(0f, 1f, 10f));
			level.requiredLevel = 32;
			LevelGate higher = Gate<LevelGate>(new Vector3(0f, 1f, 12f));
			higher.requiredLevel = 33;
			higher.messagePrefab = Msg("Nivel 33");
			Gate<ShapeGate>(new Vector3(0f, 1f, 15f)).messagePrefab = Msg("Trae la forma");
			shapeGate = Gate<ShapeGate>(new Vector3(8f, 1f, 3f));
			shapeGate.keyTag = "Shape";
			shapeGate.shapeVanishPrefab = Host.Prefab(new GameObject("Vanish"));
			shape = Scenes.Make("Cube", new Vector3(8f, 6f, 3f), null);
			shape.tag = "Shape";
			Scenes.Box(shape, new Vector3(1f, 1f, 1f), false);
			shape.AddComponent<Rigidbody>();
		});
		Type(KeyCode.T, KeyCode.H, KeyCode.X, KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha3, KeyCode.Alpha8);
		Walk(1f);
		Assert.True(Player.RunUntil(() => Shown() == "Trae 1 joya", 2f));
		Assert.True(Player.RunUntil(() => Shown() == "", 1f));
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.jewels) == "1", 1f));
		Assert.True(Player.RunUntil(() => open.transform.position.y < 0.9f, 1f));
		Assert.True(Player.RunUntil(() => level.transform.position.y < 0.9f, 1f));
		Assert.Equal("", Shown());
		Assert.True(Player.RunUntil(() => Shown() == "Nivel 33", 2f));
		Assert.True(Player.RunUntil(() => Shown() == "Trae la forma", 2f));
		Assert.True(Player.RunUntil(() => open == null && level == null, 2f));

		// The shape that fell into its gate stopped there, vanished, and the gate sank away.
		Assert.True(shape == null && shapeGate == null);
		Assert.NotNull(GameObject.Find("Vanish(Clone)"));
	}

	/// <summary>Types the keys, one a frame.</summary>
	static void Type(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys) {
			Input.PressKey(key);
			Player.Run(0.02f);
		}
	}

	[Fact]
	public void CheatTypedInOrderGivesExperienceOnceWithLevelUpBannerAndSaves()
	{
		Play(Music.House, () => {});
		Type(KeyCode.T, KeyCode.H, KeyCode.X, KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha3);
		Player.Run(1f);
		Assert.Equal("0", Player.Digits(Hud.videogames));
		Assert.False(Hud.levelUp.message.enabled);
		int calls = Application.calls.Count;
		Type(KeyCode.Alpha8);
		Player.Run(0.3f);
		Assert.Equal("0", Player.Digits(Hud.videogames));
		Assert.True(Player.RunUntil(() => Player.Digits(Hud.videogames) == "32", 0.3f));
		Assert.True(Hud.levelUp.message.enabled);
		Assert.Equal("32", Player.Digits(Hud.levelUp));
		Assert.Equal("SaveInfo", Application.calls[calls].name);
		Assert.Equal(Player.id, Application.calls[calls].args[0]);
		Player.Run(3.5f);
		Assert.False(Hud.levelUp.message.enabled);

		Type(KeyCode.T, KeyCode.H, KeyCode.X, KeyCode.Alpha1, KeyCode.Alpha1, KeyCode.Alpha3, KeyCode.Alpha8);
		Player.Run(1f);
		Assert.Equal("32", Player.Digits(Hud.videogames));
		Assert.Equal(calls + 1, Application.calls.Count);
	}

	[Fact]
	public void InputMovesTheAvatarOnlyInGameStateAndEscapePromptsOnlyWhenNested()
	{
		Play(Music.House, () => {
			Portal portal = Zone<Portal>(new Vector3(0f, 1f, 6f), new Vector3(4f, 2f, 1f));
			portal.type = Portal.Type.PushLevel;
			portal.level = 2;
		});
		GameObject manager = GameObject.Find("_GameManager");
		Input.PressKey(KeyCode.Escape);
		Player.Run(0.1f);
		Assert.Equal("", Shown());

		// The page pauses the game; unpausing takes effect at the manager's next Update, after the avatar's step.
		manager.SendMessage("PauseGame");
		Walk(1f);
		Player.Run(0.5f);
		Assert.True((At - spawn).magnitude < 0.2f);
		Vector3 paused = At;
		manager.SendMessage("UnpauseGame");
		Player.Run(0.02f);
		Assert.Equal(paused, At);
		Player.Run(0.5f);
		Assert.True(At.z > paused.z + 0.5f);

		// Into the portal: the avatar stops while the iris closes; the mini-game hides the HUD and Escape prompts.
		Assert.True(Player.RunUntil(() => Application.calls.FindIndex(c => c.name == "SceneChanged") >= 0, 3f));
		Vector3 stopped = At;
		Player.Run(0.3f);
		Assert.Equal(stopped, At);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == 2, 1f));
		Player.Run(0.5f);
		Assert.False(Hud.hudCamera.enabled);
		Input.PressKey(KeyCode.Escape);
		Player.Run(0.1f);
		Assert.Equal("Esc", Shown());
	}

	/// <summary>
	/// The things of the portals' levels: a checkpoint across the way at z 2 whose respawn is at x,
	/// portal a ahead of the start at z 4 and portal b ahead of that respawn.
	/// </summary>
	static Action Portals(Portal.Type a, int aLevel, Portal.Type b, int bLevel, float x)
	{
		return () => {
			Checkpoint c = Zone<Checkpoint>(new Vector3(0f, 1f, 2f), new Vector3(16f, 2f, 1f));
			c.respawnLocation = Scenes.Make("Respawn", new Vector3(x, 0.1f, 0f), c.transform).transform;
			Portal p = Zone<Portal>(new Vector3(0f, 1f, 4f), new Vector3(2f, 2f, 1f));
			p.type = a;
			p.level = aLevel;
			p = Zone<Portal>(new Vector3(x, 1f, 4f), new Vector3(2f, 2f, 1f));
			p.type = b;
			p.level = bLevel;
		};
	}

	/// <summary>Walks on until scene n is in, and stops there.</summary>
	static void WalkInto(int n)
	{
		Walk(1f);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == n && Avatar != null, 4f));
		Walk(0f);
		Player.Run(0.1f);
	}

	[Fact]
	public void PortalsPushAndPopLevelsAndTheAvatarComesBackWhereItLeft()
	{
		Play(Music.House, Portals(Portal.Type.PushLevel, 3, Portal.Type.Plain, 4, 6f));
		Level(3, Music.House, Portals(Portal.Type.PushLevel, 4, Portal.Type.PopAllLevels, 0, -6f));
		Level(4, Music.House, Portals(Portal.Type.PopLevel, 0, Portal.Type.PopLevel, 0, 6f));

		// Pushing 3 saves through the page, tells it of the change, and loads once the iris is closed.
		Walk(1f);
		Assert.True(Player.RunUntil(() => Application.calls.FindIndex(c => c.name == "SceneChanged") >= 0, 3f));
		PageCall[] calls = Application.calls.ToArray();
		Assert.Equal("SaveInfo", calls[calls.Length - 2].name);
		Assert.Equal(new object[] { Player.id, 1, 3 }, calls[calls.Length - 1].args);
		Player.Run(0.4f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.InRange(Find<IrisCamera>().irisMaterial.GetFloat("_Radius"), 0.1f, 0.3f);
		WalkInto(3);
		Assert.True(Off(spawn) < 1e-3f);

		// Pushing 4 from 3; nested, Escape prompts; popping comes back to 3 at the checkpoint it had.
		WalkInto(4);
		Input.PressKey(KeyCode.Escape);
		Player.Run(0.1f);
		Assert.Equal("Esc", Shown());
		WalkInto(3);
		Assert.True(Off(new Vector3(-6f, 0f, 0f)) < 1e-3f);

		// Popping all from 3 comes back to 1 where it left it; a plain portal then just loads 4.
		WalkInto(1);
		Assert.True(Off(new Vector3(6f, 0f, 0f)) < 1e-3f);
		WalkInto(4);
		Assert.True(Off(spawn) < 1e-3f);
		Input.PressKey(KeyCode.Escape);
		Player.Run(0.1f);
		Assert.Equal("", Shown());
	}

	[Fact]
	public void MusicFollowsLevelsAndZonesNoChangeKeepsNoneStopsAndLosingPlaysItsClip()
	{
		GameManager gm = Play(Music.House, () => {
			Zone<MusicZone>(new Vector3(0f, 1f, 3f), new Vector3(4f, 2f, 1f)).musicTrack = Music.NoChange;
			Zone<MusicZone>(new Vector3(0f, 1f, 8f), new Vector3(4f, 2f, 1f)).musicTrack = Music.Volcano;
			Zone<MusicZone>(new Vector3(0f, 1f, 16f), new Vector3(4f, 2f, 1f)).musicTrack = Music.None;
			Portal portal = Zone<Portal>(new Vector3(0f, 1f, 22f), new Vector3(4f, 2f, 1f));
			portal.type = Portal.Type.PushLevel;
			portal.level = 2;
		});
		AudioSource music = gm.audio;
		Assert.True(music.isPlaying && music.clip.name == "House");
		WalkTo(5f);
		Player.Run(1f);
		Assert.True(music.isPlaying && music.clip.name == "House" && music.volume == 1f);
		WalkTo(10f);
		Player.Run(1f);
		Assert.True(music.isPlaying && music.clip.name == "Volcano" && music.volume == 1f);
		WalkTo(18f);
		Player.Run(1f);
		Assert.False(music.isPlaying);
		Walk(1f);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == 2, 4f));
		Assert.True(music.isPlaying && music.clip.name == "MiniGame");

		// NumericTower's time runs out: the music fades away and the lost clip plays.
		Input.PressKey(KeyCode.X);
		Assert.True(Player.RunUntil(() => AudioSource.played.Contains(gm.gameLost), 40f));
		Assert.False(music.isPlaying);
		Assert.DoesNotContain(gm.gameWon, AudioSource.played);
	}

	/// <summary>A state that writes down what it is told and whether it takes messages.</summary>
	class Noted : State<List<string>, int>
	{
		string name;
		bool takes;

		public Noted(string name, bool takes)
		{
			this.name = name;
			this.takes = takes;
		}

		public override void OnEnter() { owner.Add("+" + name); }
		public override void OnExit() { owner.Add("-" + name); }
		public override bool OnMessage(int m)
		{
			owner.Add(name + m);
			return takes;
		}
	}

	[Fact]
	public void FsmPassesUntakenMessagesToTheGlobalStateAndTimerEventsFireOnceUnlessCancelled()
	{
		List<string> log = new List<string>();
		FSM<List<string>, int> fsm = new FSM<List<string>, int>(log, new Noted("g", true), new Noted("a", false));
		fsm.OnMessage(1);
		fsm.GotoState(new Noted("b", true));
		fsm.OnMessage(2);
		Assert.Equal(new string[] { "+a", "a1", "g1", "-a", "+b", "b2" }, log);

		// Of three events due together, one was cancelled and one is cancelled by the first to fire.
		FSMTimer timer = fsm.GetTimer();
		int fired = 0, second = 0;
		timer.CancelEvent(timer.ScheduleEvent(0.05f, () => fired += 100));
		timer.ScheduleEvent(0.05f, () => { fired++; timer.CancelEvent(second); });
		second = timer.ScheduleEvent(0.05f, () => fired += 10);
		fsm.Update();
		Assert.Equal(0, fired);
		Host.Run(0.06f);
		fsm.Update();
		fsm.Update();
		Assert.Equal(1, fired);
	}
}

/*
 * Plays scripted sessions in the hub level to check gameplay end to end. Hub builds the shared
 * prefabs, places the hub scene plus each test's extra objects, loads level 1 and waits for the
 * avatar. The tests then drive Input with Player.Run or RunUntil and assert on transforms,
 * animations, HUD digits, played sounds and page calls. Helpers build marker chains and NPCs as
 * their prefab is saved, and measure distances on the ground plane. WinNumericTower is shared by
 * the two tests that finish the level-2 mini game; one of them also feeds the resulting save into
 * a fresh start.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WorldTests : GameTest
{
	/// <summary>
	/// Layer given to every NPC root; the zone's activeObjects mask 1 &lt;&lt; 10 selects exactly
	/// this layer.
	/// </summary>
	const int NpcLayer = 10;

	/// <summary>The example hub with more of the editor's objects in scene 1.</summary>
	static GameManager Hub(Action extras)
	{
		Scenes.Register();
		GameObject gm = null, jewel = null, button = null;
		Host.Build(() => {
			gm = Scenes.GameManagerPrefab();
			jewel = Scenes.JewelPrefab();
			// The button prefab's scale (0.2, 0.1, 1) is the full size the action-zone test later
			// expects it to grow to.
			button = Host.Prefab(Scenes.Make("ActionButton", new Vector3(0.1f, 0.1f, 1f), null));
			button.transform.localScale = new Vector3(0.2f, 0.1f, 1f);
			button.AddComponent<GUITexture>();
			button.AddComponent<GUIActionButton>();
		});
		// extras runs inside the same scene callback as the hub, so objects it makes exist when
		// level 1 is loaded.
		Host.Scene(1, () => { Scenes.Hub(gm, jewel, button); extras(); });
		Host.Load(1);
		// The avatar appears only after the load, so this waits up to 2 seconds before finding the
		// persistent manager by name.
		Assert.True(Player.RunUntil(() => GameObject.Find("Avatar") != null, 2f));
		return GameObject.Find("_GameManager").GetComponent<GameManager>();
	}

	/// <summary>
	/// Makes a root at the first point with one child per point, named "0", "1", and so on. This
	/// lets tests look waypoints up as "Ring/0". For example, Markers("Path", a, b) gives Path at a
	/// with children 0 at a and 1 at b.
	/// </summary>
	static Transform Markers(string name, params Vector3[] points)
	{
		Transform root = Scenes.Make(name, points[0], null).transform;
		for (int i = 0; i < points.Length; i++) {
			Scenes.Make(i.ToString(), points[i], root);
		}
		return root;
	}

	/// <summary>An NPC as its prefab is saved: controller and sensor on the root, a touchable body, the animated model.</summary>
	static NPCMotor Npc(Vector3 at, SteeringPath path, float height, bool ai)
	{
		GameObject go = Scenes.Make("NPC", at, null);
		go.layer = NpcLayer;
		CharacterController cc = go.AddComponent<CharacterController>();
		// Center at half the height puts the capsule's bottom on the root: height 1.2 gives center
		// y 0.6.
		cc.center = new Vector3(0f, height / 2f, 0f);
		cc.radius = 0.4f;
		cc.height = height;
		go.AddComponent<AudioSource>();
		go.AddComponent<NPCSensor>();
		GameObject model = Scenes.Make("Model", at, go.transform);
		Animation animation = model.AddComponent<Animation>();
		// These are the clips the tests poll with IsPlaying and whose walk speed they read.
		foreach (string clip in new string[] { "walk", "idle", "surprised" }) {
			animation.AddClip(clip, 0.5f);
		}
		GameObject body = Scenes.Make("Body", at, go.transform);
		body.tag = "Touchable";
		// The touchable body shares the controller's center and height but is 1.2 wide, wider than
		// the controller's 0.8 diameter.
		Scenes.Box(body, new Vector3(1.2f, height, 1.2f), false).center = cc.center;
		body.AddComponent<NPCSensor>();
		NPCMotor m = go.AddComponent<NPCMotor>();
		m.seek = new SteerSeekFlee();
		m.seek.maxAcceleration = 0f;	// it never seeks: patrols follow its path
		m.flee = new SteerSeekFlee();
		m.arrive = new SteerSeekArrive();
		m.pursue = new SteerPursueEvade();
		m.evade = new SteerPursueEvade();
		m.wander = new SteerWander();
		m.followPath = new SteerFollowPath();
		m.followPath.path = path;
		m.ram = new SteerRam();
		m.hit = new Hit();
		// Damage 1 matches one health quadrant lost per ram, as the patrol test checks (4 down to
		// 3).
		m.hit.hitImpulse = new Vector3(0f, 4f, 6f);
		m.hit.impulseTime = 0.3f;
		m.hit.damage = 1;
		m.jewelPrefab = Scenes.JewelPrefab();
		// The death prefab is named so tests can find its instance as "Tornado(Clone)".
		m.deathPrefab = Host.Prefab(new GameObject("Tornado"));
		// Without NPCAI the motor keeps whatever steeringBehavior the test sets, as the shy NPC
		// does.
		if (ai) {
			go.AddComponent<NPCAI>();
		}
		NPCAnimation a = go.AddComponent<NPCAnimation>();
		a.npc = model;
		a.footstep1 = Scenes.Sound("step1");
		a.footstep2 = Scenes.Sound("step2");
		a.surprised = Scenes.Sound("surprised");
		return m;
	}

	/// <summary>
	/// Distance with the y difference dropped, so different heights of avatar and NPC don't count:
	/// an offset of (3, 5, 4) gives 5.
	/// </summary>
	static float Flat(Component a, Component b) { Vector3 d = a.transform.position - b.transform.position; d.y = 0f; return d.magnitude; }

	[Fact]
	public void NpcPatrolsSpotsChasesAndRamsTheAvatarSearchesAgainAndWalksBackToItsPathOnLeavingItsZone()
	{
		NPCMotor npc = null, shy = null;
		Hub(() => {
			// A square loop with corners at x -12 and -20 and z -4 and 4; the NPC starts on its
			// first corner.
			SteeringPath path = Markers("Path", new Vector3(-12f, 0f, -4f), new Vector3(-12f, 0f, 4f), new Vector3(-20f, 0f, 4f), new Vector3(-20f, 0f, -4f)).gameObject.AddComponent<SteeringPath>();
			npc = Npc(new Vector3(-12f, 0f, -4f), path, 1.2f, true);
			// A shy one that only evades the avatar.
			shy = Npc(new Vector3(4f, 0f, -3f), null, 0.5f, false);
			shy.steeringBehavior = NPCMotor.SteeringBehavior.Evade;
			// With pursue acceleration zero the shy NPC can only get away, never close in.
			shy.pursue.maxAcceleration = 0f;
			GameObject zone = Scenes.Make("NPCZone", new Vector3(-9f, 1f, 0f), null);
			Scenes.Box(zone, new Vector3(30f, 4f, 16f), true);
			// The zone is 30 by 16 centred at x -9, so it spans x -24 to 6 and z -8 to 8.
			zone.AddComponent<NPCZone>().activeObjects = 1 << NpcLayer;
		});
		Transform avatar = GameObject.Find("Avatar").transform;
		Animation anim = npc.transform.Find("Model").gameObject.animation;
		HUD hud = Find<HUD>();
		// The starting values are beaten by the first sample; the NPC's x stays between -20 and
		// -12.
		float minX = 0f, maxX = -100f;
		Player.watch = () => { minX = Mathf.Min(minX, npc.transform.position.x); maxX = Mathf.Max(maxX, npc.transform.position.x); };
		Player.Run(8f);
		// Out of sight the NPC walks its square loop, with footsteps.
		Assert.True(minX < -19f && maxX > -13f && maxX < -11f, minX + " " + maxX);
		Assert.True(anim.IsPlaying("walk"));
		Assert.Contains(AudioSource.played, c => c.name == "step2");
		Assert.DoesNotContain(AudioSource.played, c => c.name == "surprised");
		Assert.True(Flat(shy, avatar) > 15f);

		// The player steps left, into the NPC's zone; coming round its loop it sees the avatar.
		Input.SetAxis("Horizontal", -1f);
		// 0.6 seconds of walking left takes the avatar from the origin into the zone.
		Player.Run(0.6f);
		Input.SetAxis("Horizontal", 0f);
		Player.watch = null;
		// Up to 20 seconds are allowed for the loop to bring the avatar into view.
		Assert.True(Player.RunUntil(() => anim.IsPlaying("surprised"), 20f));
		Assert.Contains(AudioSource.played, c => c.name == "surprised");
		float spotted = Flat(npc, avatar);
		// It chases, stops near the avatar with its legs racing, then charges into it.
		Assert.True(Player.RunUntil(() => anim["walk"].speed == 3f, 6f));
		// Closer than both the spotting distance and 5 units, so the chase closed in.
		Assert.True(Flat(npc, avatar) < Mathf.Min(spotted, 5f));
		Vector3 stop = npc.transform.position;
		Player.Run(0.5f);
		Assert.True(Vector3.Distance(stop, npc.transform.position) < 0.01f);
		Assert.Equal(4, Player.Quadrants(hud.health));
		// The charge lands within 1.5 seconds and costs exactly one quadrant.
		Assert.True(Player.RunUntil(() => Player.Quadrants(hud.health) == 3, 1.5f));
		// After the charge it stands a while, then searches, sees the avatar again and chases it.
		Assert.True(Player.RunUntil(() => anim.IsPlaying("idle"), 1.5f));
		stop = npc.transform.position;
		Player.Run(1.5f);
		Assert.True(Vector3.Distance(stop, npc.transform.position) < 0.01f);
		Assert.True(Player.RunUntil(() => anim.IsPlaying("surprised"), 1f));

		// The chase takes it out of its zone: it walks back to its loop.
		Assert.True(Player.RunUntil(() => npc.transform.position.x > 6f, 5f));
		// Back near the loop's near side at x -12, walking at normal speed again.
		Assert.True(Player.RunUntil(() => npc.transform.position.x < -11.5f, 15f));
		Assert.True(anim.IsPlaying("walk") && anim["walk"].speed == 1f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NpcDiesStompedOrPunchedLeavingItsDeathEffectAndAJewel(bool stomp)
	{
		NPCMotor npc = null;
		Hub(() => {
			// A two-point path from z 11 to z 5 in front of the avatar; the NPC starts at the
			// path's root, the first point.
			SteeringPath path = Markers("Path", new Vector3(0f, 0f, 11f), new Vector3(0f, 0f, 5f)).gameObject.AddComponent<SteeringPath>();
			npc = Npc(path.transform.position, path, 1.2f, true);
			// The stomp run uses a shorter wait before the charge than the punch run.
			npc.GetComponent<NPCAI>().timeBeforeRam = stomp ? 2.5f : 3f;
			// A wall behind the avatar stops a charge right below it.
			Scenes.Box(Scenes.Make("Wall", new Vector3(0f, 1.5f, -1f), null), new Vector3(6f, 3f, 1f), false);
		});
		Transform avatar = GameObject.Find("Avatar").transform;
		Animation anim = npc.transform.Find("Model").gameObject.animation;
		if (stomp) {
			// The NPC stops before its charge: the player waits a moment and jumps high.
			Assert.True(Player.RunUntil(() => anim["walk"].speed == 3f, 8f));
			Player.Run(0.4f);
			Input.SetButton("Jump", true);
			Player.Run(0.3f);
			Input.SetButton("Jump", false);
		} else {
			// Within 2.2 units a 0.1-second Punch tap is enough.
			Assert.True(Player.RunUntil(() => Flat(npc, avatar) < 2.2f, 8f));
			Input.SetButton("Punch", true);
			Player.Run(0.1f);
			Input.SetButton("Punch", false);
		}
		// A destroyed NPC compares equal to null under Unity's equality.
		Assert.True(Player.RunUntil(() => npc == null, 2f));
		// Its death effect stands where it died, under or in front of the avatar, and it throws a jewel.
		Assert.True(Flat(GameObject.Find("Tornado(Clone)").transform, avatar) < (stomp ? 0.6f : 2.2f));
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Jewel)).Length);
		// Full health shows the kill came before any ram landed.
		Assert.Equal(4, Player.Quadrants(Find<HUD>().health));
	}

	/// <summary>In level 2, past the welcome screen: stacks block 1 to the goal, waits for the game over and goes back to the hub.</summary>
	static void WinNumericTower()
	{
		// The mini game is scene 2; the hub reloads as scene 1 afterwards.
		Assert.True(Player.RunUntil(() => Application.loadedLevel == 2, 5f));
		Player.Run(0.5f);
		Input.PressKey(KeyCode.X);
		Player.Run(0.5f);
		// Clicks only the first block worth 1 that has logic attached, then stops.
		foreach (Click block in (Click[])Object.FindObjectsOfType(typeof(Click))) {
			if (block.valorBloque == 1 && block.logic != null) {
				Player.Click(block.transform.position);
				break;
			}
		}
		// Up to 60 seconds for the game-over screen to appear.
		Assert.True(Player.RunUntil(() => Object.FindObjectsOfType(typeof(GameOverScreenInfo)).Length > 0, 60f));
		Player.Run(1f);
		Input.PressKey(KeyCode.X);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == 1 && GameObject.Find("Avatar") != null, 5f));
		// The videogames counter reads 1 once the first win is counted.
		Assert.True(Player.RunUntil(() => Player.Digits(Find<HUD>().videogames) == "1", 3f));
	}

	static int Count(Type t) { return Object.FindObjectsOfType(t).Length; }

	[Fact]
	public void ActionZoneOffersButtonAndArrowThatEnterTheMiniGameWhoseFirstWinLeavesItsStandInTheHub()
	{
		Projector projector = null;
		Hub(() => {
			// The hub already holds a mini-game zone; the test only adds its arrow, arrow location
			// and projector.
			MiniGameActionZone zone = Find<MiniGameActionZone>();
			GameObject arrow = Host.Prefab(new GameObject("Arrow"));
			Scenes.Box(arrow, new Vector3(1f, 1f, 1f), false);
			arrow.AddComponent<ArrowButton>();
			arrow.AddComponent<ArrowAnimation>();
			zone.arrowPrefab = arrow;
			zone.arrowLocation = Scenes.Make("ArrowLocation", new Vector3(0f, 3f, 10f), zone.transform).transform;
			zone.projector = projector = Scenes.Make("Projector", new Vector3(0f, 3f, 8f), zone.transform).AddComponent<Projector>();
		});
		Player.Run(0.1f);
		// The projector starts off until the avatar enters the zone.
		Assert.False(projector.enabled);
		// Walking in shows the button, growing from nothing, the arrow over the machine and the projector.
		Input.SetAxis("Vertical", 1f);
		Assert.True(Player.RunUntil(() => Count(typeof(GUIActionButton)) == 1, 10f));
		Input.SetAxis("Vertical", 0f);
		// The button appears at zero scale and reaches the prefab's full scale within 0.5 seconds.
		Assert.Equal(Vector3.zero, Find<GUIActionButton>().transform.localScale);
		Player.Run(0.5f);
		Assert.Equal(new Vector3(0.2f, 0.1f, 1f), Find<GUIActionButton>().transform.localScale);
		// The arrow sits within 0.2 of its location at (0, 3, 10), allowing for its bobbing.
		Assert.True(Vector3.Distance(Find<ArrowButton>().transform.position, new Vector3(0f, 3f, 10f)) <= 0.2f);
		Assert.True(projector.enabled);
		// Walking out takes them away; back in, the player clicks the arrow.
		Input.SetAxis("Vertical", -1f);
		// Walking out removes both the button and the arrow, and turns the projector off.
		Assert.True(Player.RunUntil(() => Count(typeof(GUIActionButton)) + Count(typeof(ArrowButton)) == 0, 5f));
		Assert.False(projector.enabled);
		Input.SetAxis("Vertical", 1f);
		Assert.True(Player.RunUntil(() => Count(typeof(ArrowButton)) == 1, 5f));
		Input.SetAxis("Vertical", 0f);
		Player.Run(0.3f);
		Player.Click(Find<ArrowButton>().transform.position);
		WinNumericTower();
		// After the first win the machine is gone and a Stand instance stands at (6, 0, 10).
		Assert.Null(GameObject.Find("NumericTowerMachine"));
		Assert.Equal(new Vector3(6f, 0f, 10f), GameObject.Find("Stand(Clone)").transform.position);
	}

	[Fact]
	public void SaveAfterTheFirstWinRestoresCountersStandAndDestroyedMachine()
	{
		StartHub();
		Input.SetAxis("Vertical", 1f);
		Assert.True(Player.RunUntil(() => Count(typeof(GUIActionButton)) == 1, 10f));
		Input.SetAxis("Vertical", 0f);
		Player.Run(0.3f);
		// The GUI button's transform position is in viewport coordinates, hence ClickViewport
		// instead of Click.
		Player.ClickViewport(Find<GUIActionButton>().transform.position);
		WinNumericTower();
		// The last SaveInfo call carries the player id first and the save string second.
		PageCall saved = Application.calls.FindLast(c => c.name == "SaveInfo");
		Assert.Equal(Player.id, saved.args[0]);

		// A new visit: the page answers GetInitialInfo with that save.
		Player.Reset();
		Player.save = (string)saved.args[1];
		StartHub();
		Player.Run(0.5f);
		HUD hud = Find<HUD>();
		Assert.Equal("1", Player.Digits(hud.jewels));
		Assert.Equal("1", Player.Digits(hud.videogames));
		Assert.Null(GameObject.Find("NumericTowerMachine"));
		Assert.Equal(new Vector3(6f, 0f, 10f), GameObject.Find("Stand(Clone)").transform.position);
	}

	static T Add<T>(string name, Vector3 at) where T : Component { return Scenes.Make(name, at, null).AddComponent<T>(); }

	/// <summary>
	/// World direction of the component's local +z axis.
	/// </summary>
	static Vector3 Forward(Component c) { return c.transform.TransformDirection(Vector3.forward); }

	[Fact]
	public void MoversFollowTheirPathsWanderInTheirPenChainAndTurn()
	{
		SimplePathFollower bus = null;
		TrivialPathFollower boat = null;
		Wanderer critter = null, roamer = null;
		Worm worm = null;
		VerticalPlatform lift = null;
		Rotator fan = null;
		WaterMill mill = null;
		Hub(() => {
			// Ping-pong route A (10, 0, -10), B (10, 0, -4), C (16, 0, -4); C is reached moving
			// along +x.
			SimplePath route = Markers("Route", new Vector3(10f, 0f, -10f), new Vector3(10f, 0f, -4f), new Vector3(16f, 0f, -4f)).gameObject.AddComponent<SimplePath>();
			route.pathType = SimplePath.Type.PingPong;
			bus = Add<SimplePathFollower>("Bus", Vector3.zero);
			bus.path = route;
			SimplePath ring = Markers("Ring", new Vector3(-10f, 1f, -10f), new Vector3(-4f, 1f, -10f), new Vector3(-7f, 1f, -6f)).gameObject.AddComponent<SimplePath>();
			boat = Add<TrivialPathFollower>("Boat", Vector3.zero);
			boat.path = ring;
			// The boat starts at waypoint 1 of a three-point ring raised to y 1.
			boat.startWaypoint = 1;
			// A pen of four walls.
			for (int i = 0; i < 4; i++) {
				float d = i % 2 == 0 ? 4.5f : -4.5f;
				Scenes.Box(Scenes.Make("Wall" + i, new Vector3(20f + (i < 2 ? 0f : d), 1f, 10f + (i < 2 ? d : 0f)), null), i < 2 ? new Vector3(10f, 2f, 1f) : new Vector3(1f, 2f, 10f), false);
			}
			critter = Add<Wanderer>("Critter", new Vector3(20f, 0f, 10f));
			// Mask 1 is layer 0, the layer the pen walls are on.
			critter.obstacles = 1;
			critter.maxRot = 180f;
			critter.sensorObject = Scenes.Make("Shell", critter.transform.position, critter.transform);
			Scenes.Box(critter.sensorObject, new Vector3(1f, 1f, 1f), false).center = new Vector3(0f, 0.5f, 0f);
			critter.sensorObject.tag = "Touchable";
			// Nothing stands on this one's obstacle layer: open all round.
			roamer = Add<Wanderer>("Roamer", new Vector3(-20f, 0f, -20f));
			roamer.obstacles = 1 << 13;
			roamer.sensorObject = Scenes.Make("Fur", roamer.transform.position, roamer.transform);
			worm = Add<Worm>("Worm", new Vector3(10f, 0f, -10f));
			worm.target = bus.transform;
			GameObject segment = Host.Prefab(new GameObject("Segment"));
			// A child one unit behind each segment; the test then expects segments about 1 apart.
			Scenes.Make("Target", new Vector3(0f, 0f, -1f), segment.transform);
			worm.segments = new WormSegment[] { new WormSegment() };
			worm.segments[0].prefab = segment.transform;
			worm.segments[0].count = 3;
			lift = Add<VerticalPlatform>("Lift", new Vector3(20f, 0f, -10f));
			lift.high = 3f;
			lift.speed = 0.5f;
			lift.changeDelay = 0.5f;
			fan = Add<Rotator>("Fan", new Vector3(-20f, 3f, 0f));
			fan.axis = Vector3.right;
			mill = Add<WaterMill>("Mill", new Vector3(-20f, 1f, 10f));
			// A 90-degree turn about z points the mill's up axis along -x, as checked after
			// running.
			mill.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
		});
		Transform[] ring = new Transform[3];
		for (int k = 0; k < 3; k++) {
			ring[k] = GameObject.Find("Ring/" + k).transform;
		}
		// Records each waypoint the boat touches within 0.01, skipping repeats of the last one.
		string visits = "";
		float minY = 10f, maxY = -10f, walked = 0f;
		Vector3 was = critter.transform.position;
		Player.watch = () => {
			minY = Mathf.Min(minY, lift.transform.position.y);
			maxY = Mathf.Max(maxY, lift.transform.position.y);
			for (int k = 0; k < 3; k++) {
				if (Vector3.Distance(boat.transform.position, ring[k].position) < 0.01f && !visits.EndsWith(k.ToString())) {
					visits += k;
				}
			}
			Vector3 p = critter.transform.position;
			// Fails at the first step the critter leaves the pen's interior, whose inner faces are
			// 4 from the centre.
			Assert.True(Mathf.Abs(p.x - 20f) < 4f && Mathf.Abs(p.z - 10f) < 4f, "out of the pen at " + p);
			walked += Vector3.Distance(p, was);
			was = p;
		};
		Quaternion fan0 = fan.transform.rotation, mill0 = mill.transform.rotation;
		Player.Run(2f);
		// Rotator: 30 degrees a second about its own x axis; the mill 15 about its tilted up.
		Assert.InRange(Quaternion.Angle(fan0, fan.transform.rotation), 59f, 61.5f);
		// Turning about x keeps forward in the y-z plane, so its x stays 0.
		Assert.Equal(0f, Forward(fan).x, 3);
		// 15 degrees a second for 2 seconds gives 30.
		Assert.InRange(Quaternion.Angle(mill0, mill.transform.rotation), 29.5f, 31f);
		Assert.True(Vector3.Distance(mill.transform.TransformDirection(Vector3.up), new Vector3(-1f, 0f, 0f)) < 0.001f);
		// The bus runs its ping-pong route A B C B A, turning at each stop; the worm follows it.
		Assert.True(Player.RunUntil(() => Vector3.Distance(bus.transform.position, new Vector3(16f, 0f, -4f)) < 0.01f, 6f));
		// At C the bus still faces +x, the direction it arrived in.
		Assert.True(Vector3.Distance(Forward(bus), new Vector3(1f, 0f, 0f)) < 0.01f);
		Transform[] segments = new Transform[3];
		int n = 0;
		foreach (Transform t in (Transform[])Object.FindObjectsOfType(typeof(Transform))) {
			if (t.name == "Segment(Clone)") {
				segments[n++] = t;
			}
		}
		// While the bus turns on the spot, the worm's head keeps its heading.
		Player.Run(0.1f);
		Assert.True(Vector3.Distance(Forward(segments[0]), new Vector3(1f, 0f, 0f)) < 0.01f);
		Player.Run(1.5f);
		// After 1.5 seconds the bus has turned back along -x and left C behind.
		Assert.True(bus.transform.position.x < 15f && Vector3.Distance(Forward(bus), new Vector3(-1f, 0f, 0f)) < 0.01f);
		Assert.True(Vector3.Distance(segments[0].position, bus.transform.position) < 0.1f);
		for (int k = 1; k < 3; k++) {
			// Each following segment keeps about one unit behind the one before it.
			Assert.InRange(Vector3.Distance(segments[k].position, segments[k - 1].position), 0.9f, 1.1f);
		}
		Player.Run(5f);
		// The boat loops its ring on from waypoint 1; the lift travels between its heights; the critter roams its pen.
		Assert.StartsWith("2012", visits);
		// The lift reaches both ends, 0 and its high value of 3, without overshooting.
		Assert.True(minY < 0.01f && maxY > 2.99f && maxY < 3.01f);
		Assert.True(walked > 10f, "walked " + walked);
		// The roamer's obstacle mask matches nothing, yet it still moves more than a unit.
		Assert.True(Vector3.Distance(roamer.transform.position, new Vector3(-20f, 0f, -20f)) > 1f);
		// The critter's sensor has a WandererSensor at run time, though the test never adds one.
		Assert.NotNull(critter.sensorObject.GetComponent<WandererSensor>());
	}

	[Fact]
	public void GuideTalksButtonRaisesABridgeForAWhileRaftDipsAndSpinZoneLaunchesIntoACrate()
	{
		InfoChimpZone chimpZone = null;
		PushDownButton button = null;
		Rigidbody raft = null;
		SpinTarget crate = null;
		Hub(() => {
			// The respawn point is moved so the avatar walks +z through the chimp zone (z -20),
			// button (-15), raft (-11) and spin zone (-6) in order.
			GameObject.Find("Respawn").transform.position = new Vector3(15f, 0.1f, -25f);
			chimpZone = Add<InfoChimpZone>("ChimpZone", new Vector3(15f, 1f, -20f));
			Scenes.Box(chimpZone.gameObject, new Vector3(3f, 2f, 4f), true);
			chimpZone.chimp = Scenes.Make("Chimp", new Vector3(17.5f, 0f, -19f), null);
			chimpZone.chimp.AddComponent<Animation>().AddClip("talking", 1f);
			chimpZone.projector = Scenes.Make("Projector", new Vector3(15f, 3f, -20f), chimpZone.transform).AddComponent<Projector>();
			button = Add<PushDownButton>("Button", new Vector3(15f, 0.1f, -15f));
			Scenes.Box(button.gameObject, new Vector3(1.5f, 0.2f, 1.5f), false);
			button.gameObject.AddComponent<AudioSource>();
			button.ticksSound = Scenes.Sound("ticks");
			// The bridge stays 5 seconds, flashing in its last 2.
			button.downTime = 5f;
			button.warnTime = 2f;
			MeshPushDownTarget bridge = Add<MeshPushDownTarget>("BridgePlace", new Vector3(20f, 0f, -15f));
			bridge.meshPrefab = Host.Prefab(new GameObject("Bridge"));
			Scenes.Quad("Planks", bridge.meshPrefab.transform);
			button.target = bridge;
			raft = Add<Rigidbody>("Raft", new Vector3(15f, 0.2f, -11f));
			raft.useGravity = false;
			Scenes.Box(raft.gameObject, new Vector3(2f, 0.2f, 2f), false);
			raft.gameObject.AddComponent<PushDownToForce>();
			SpinZone spin = Add<SpinZone>("SpinZone", new Vector3(15f, 1f, -6f));
			// The spin zone is tilted 30 degrees about x, so its throw is along a slope.
			spin.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
			Scenes.Box(spin.gameObject, new Vector3(2f, 2f, 1f), true);
			spin.spin = new SpinInfo();
			spin.spin.speed = 10f;
			// The crate hangs above the spin zone, in the path of the throw.
			crate = Add<SpinTarget>("Crate", new Vector3(15f, 4f, -4.6f));
			Scenes.Box(crate.gameObject, new Vector3(1f, 1f, 1f), false);
			crate.explosionPrefab = Host.Prefab(new GameObject("Explosion"));
			Scenes.Box(Scenes.Make("MoreGround", new Vector3(0f, -0.5f, 50f), null), new Vector3(60f, 1f, 40f), false);
		});
		Transform avatar = GameObject.Find("Avatar").transform;
		Transform chimp = chimpZone.chimp.transform;
		Animation talk = chimp.gameObject.animation;
		Input.SetAxis("Vertical", 1f);
		// The guide talks and turns to the player while the avatar is in its zone.
		Assert.True(Player.RunUntil(() => talk.IsPlaying("talking"), 3f));
		Assert.True(chimpZone.projector.enabled);
		Input.SetAxis("Vertical", 0f);
		Player.Run(1f);
		Vector3 toAvatar = avatar.position - chimp.position;
		toAvatar.y = 0f;
		// A dot product above 0.99 means the chimp faces within about 8 degrees of the avatar.
		Assert.True(Vector3.Dot(Forward(chimp), toAvatar.normalized) > 0.99f);
		Input.SetAxis("Vertical", 1f);
		Assert.True(Player.RunUntil(() => talk.IsPlaying("idle"), 3f));
		Assert.False(chimpZone.projector.enabled);
		// Stepping on the button sinks it, raises the bridge and starts the ticking.
		Assert.True(Player.RunUntil(() => button.transform.position.y < 0f, 2f));
		// A jump onto the floating raft pushes it down.
		Assert.True(Player.RunUntil(() => avatar.position.z > -14.3f, 2f));
		Input.SetButton("Jump", true);
		Player.Run(0.1f);
		Input.SetButton("Jump", false);
		// The button rests pushDistance below its start height of 0.1.
		Assert.Equal(0.1f - button.pushDistance, button.transform.position.y, 4);
		Transform bridge = GameObject.Find("Bridge(Clone)").transform;
		Assert.Equal(new Vector3(20f, 0f, -15f), bridge.position);
		Assert.True(button.audio.isPlaying && button.audio.clip.name == "ticks");
		// The raft, starting at y 0.2, dips below 0.11 under the avatar.
		Assert.True(Player.RunUntil(() => raft.transform.position.y < 0.11f, 2f));
		// The spin zone throws the avatar up its slope, through the crate.
		Vector3 cratePlace = crate.transform.position;
		Assert.True(Player.RunUntil(() => crate == null, 3f));
		Input.SetAxis("Vertical", 0f);
		// The avatar is above 3 when the crate at y 4 goes, so the throw carried it up into the
		// crate.
		Assert.True(avatar.position.y > 3f);
		Assert.Equal(cratePlace, GameObject.Find("Explosion(Clone)").transform.position);
		Assert.Contains(AudioSource.played, c => c.name == "spin");
		// In its last seconds the bridge flashes; then it goes and the button comes back up, silent.
		Material planks = bridge.GetComponentInChildren<MeshRenderer>().material;
		string alphas = "";
		// Appends the plank alpha only when it changes and only while the bridge exists. Steady
		// stretches therefore add one entry each.
		Player.watch = () => { if (bridge != null && !alphas.EndsWith(planks.color.a + " ")) { alphas += planks.color.a + " "; } };
		Assert.True(Player.RunUntil(() => button.transform.position.y > 0.09f, 5f));
		// Alternating 1 and 0.5 shows the warning flashes.
		Assert.StartsWith("1 0.5 1 0.5 ", alphas);
		Assert.Null(GameObject.Find("Bridge(Clone)"));
		Assert.False(button.audio.isPlaying);
		// Back out of range, the chimp has turned back to its starting rotation.
		Assert.True(Quaternion.Angle(chimp.rotation, Quaternion.identity) < 1f);
	}

	[Fact]
	public void DecorationsScrollTurnAndCycleTheirPicturesAndPlantsGrowInTheirAreaShadedUnderCover()
	{
		Renderer river = null, swirl = null;
		Material lava = Scenes.Art("lava");
		MeshRenderer[] screens = new MeshRenderer[3];
		SlideShow show = null;
		Texture2D[] slides = { new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8) };
		ArrowAnimation arrow = null;
		Hub(() => {
			river = Scenes.Quad("River", null).GetComponent<MeshRenderer>();
			river.gameObject.AddComponent<RiverFlow>();
			Add<VolcanoLavaFlow>("Volcano", Vector3.zero).material = lava;
			swirl = Scenes.Quad("Swirl", null).GetComponent<MeshRenderer>();
			swirl.gameObject.AddComponent<RotateTexture>();
			Videoscreen tv = Add<Videoscreen>("TV", Vector3.zero);
			for (int i = 0; i < 3; i++) {
				screens[i] = Scenes.Quad("Screen" + i, tv.transform).GetComponent<MeshRenderer>();
			}
			tv.screens = screens;
			show = Scenes.Quad("Slides", null).AddComponent<SlideShow>();
			show.slides = slides;
			arrow = Add<ArrowAnimation>("Arrow", new Vector3(5f, 2f, 5f));
			LayerMask.SetLayerName(11, "Cover");
			GameObject cover = Scenes.Make("Cover", new Vector3(-20f, 1.5f, -15f), null);
			cover.layer = 11;
			Scenes.Box(cover, new Vector3(10f, 0.2f, 20f), false);
			GameObject rock = Scenes.Make("Rock", new Vector3(-13f, 0.5f, -13f), null);
			rock.layer = 12;
			Scenes.Box(rock, new Vector3(2f, 1f, 2f), false);
			GameObject tile = Host.Prefab(new GameObject("Plants"));
			tile.AddComponent<ParticleEmitter>();
			Vegetation plants = tile.AddComponent<Vegetation>();
			plants.ground = 1;
			plants.shadowCasters = 1 << 11;
			plants.noVegetation = 1 << 12;
			VegetationPlacer placer = Add<VegetationPlacer>("Meadow", new Vector3(-15f, 10f, -15f));
			placer.vegetationPrefab = plants;
			placer.xSize = placer.zSize = 8f;
			placer.xCount = placer.zCount = 2;
			placer.particleCount = 30;
		});
		Assert.Same(slides[0], show.renderer.material.GetTexture("_tex0"));
		// NextSlide(0.5) fades to the next slide over 0.5 seconds; a quarter of a second in, the
		// fader is about halfway.
		show.NextSlide(0.5f);
		Player.Run(0.25f);
		Assert.Same(slides[1], show.renderer.material.GetTexture("_tex1"));
		Assert.InRange(show.renderer.material.GetFloat("_Fader"), 0.4f, 0.6f);
		Player.Run(0.5f);
		Assert.Equal(1f, show.renderer.material.GetFloat("_Fader"));
		// NextSlide(0) moves on at once: slide 2 goes on _tex0 and the fader is back at 0.
		show.NextSlide(0f);
		Player.Run(0.1f);
		Assert.Same(slides[2], show.renderer.material.GetTexture("_tex0"));
		Assert.Equal(0f, show.renderer.material.GetFloat("_Fader"));
		// The river and the lava scroll with the time, the swirl turns about the texture's centre.
		Assert.Equal(Time.time * 0.1f, river.material.mainTextureOffset.x, 4);
		Assert.Equal(Time.time * 0.3f, lava.GetTextureOffset("_tex2").x, 4);
		Matrix4x4 m = swirl.material.GetMatrix("_Rotation");
		// The rotation matrix maps the texture centre (0.5, 0.5) to itself, so the swirl turns
		// about it.
		Assert.Equal(0.5f, m.m00 * 0.5f + m.m01 * 0.5f + m.m03, 4);
		Assert.Equal(0.5f, m.m10 * 0.5f + m.m11 * 0.5f + m.m13, 4);
		// The matrix angle minus 60 times Time.time, shifted by 180 and wrapped, gives 180 only
		// when the swirl turns at 60 degrees a second.
		Assert.Equal(180f, Mathf.Repeat(Mathf.Atan2(m.m10, m.m00) * Mathf.Rad2Deg - Time.time * 60f + 180f, 360f), 2);
		// One screen at a time, the next each second; the arrow spins and bobs about its place.
		int on = Array.FindIndex(screens, r => r.enabled);
		Assert.Single(Array.FindAll(screens, r => r.enabled));
		Vector3 facing = Forward(arrow);
		Player.Run(1f);
		Assert.True(screens[(on + 1) % 3].enabled && !screens[on].enabled);
		// One second turns the arrow about 120 degrees about its place.
		Assert.InRange(Vector3.Angle(facing, Forward(arrow)), 119f, 123f);
		// The arrow bobs within 0.2 of its height of 2.
		Assert.InRange(arrow.transform.position.y, 1.8f, 2.2f);
		// Plants grow inside the meadow, on the ground, not under the rock, darker where the cover hides the sun.
		int placed = 0;
		foreach (Vegetation v in (Vegetation[])Object.FindObjectsOfType(typeof(Vegetation))) {
			Assert.Equal(30, v.particleEmitter.particles.Length);
			foreach (Particle p in v.particleEmitter.particles) {
				if (p.size > 0f) {
					placed++;
					Vector3 at = p.position;
					// Plants stay within the 8 by 8 meadow centred at (-15, -15), on the ground at
					// y 0.15.
					Assert.True(Mathf.Abs(at.x + 15f) < 4f && Mathf.Abs(at.z + 15f) < 4f && at.y == 0.15f, "plant at " + at);
					// The rock covers x and z from -14 to -12 on the noVegetation layer.
					Assert.False(Mathf.Abs(at.x + 13f) < 1f && Mathf.Abs(at.z + 13f) < 1f, "plant on the rock at " + at);
					// The cover spans x -25 to -15: plants west of -16 are shaded to 0.4. Those
					// east of -15.2 are full 1, and the band between is left unchecked.
					Assert.True(at.x < -16f ? p.color.r == 0.4f : at.x < -15.2f || p.color.r == 1f, "shade at " + at);
				}
			}
		}
		Assert.InRange(placed, 100, 119);
	}

	[Fact]
	public void HelpersBuildLineMeshesChannelsAlongRoutesAndAngles()
	{
		StartHub();
		// One rectangle per segment, the segment's ends stretched by half the width, uv = xy.
		Mesh mesh = LineMesh.GenerateMesh(new Vector3[] { Vector3.zero, new Vector3(4f, 0f, 0f), new Vector3(4f, 3f, 0f) }, 1f, Scenes.Art("line")).GetComponent<MeshFilter>().mesh;
		Assert.Equal(new Vector3(-0.5f, -0.5f, -1f), mesh.vertices[0]);
		Assert.Equal(new Vector3(4.5f, 3.5f, -1f), mesh.vertices[6]);
		Assert.Equal(3.5f, mesh.uv[6].y);
		// Two triangles per quad, the second quad's indices offset by 4.
		Assert.Equal(new int[] { 0, 2, 1, 0, 3, 2, 4, 6, 5, 4, 7, 6 }, mesh.triangles);

		// A channel through six waypoints; the two set back in z make a low stretch.
		KNSplineInterpolator channel = null;
		Host.Build(() => {
			channel = Add<KNSplineInterpolator>("Channel", Vector3.zero);
			channel.startPrefab = Host.Prefab(new GameObject("Start"));
			channel.endHolePrefab = Host.Prefab(new GameObject("Hole"));
		});
		// Waypoints 3 and 4 lie at z 2, which maps to the low stretch at channel z 11.
		Vector3[] ways = { Vector3.zero, new Vector3(4f, 0f, 0f), new Vector3(4f, 4f, 0f), new Vector3(8f, 4f, 2f), new Vector3(12f, 4f, 2f), new Vector3(12f, 0f, 0f) };
		channel.DefineRoute(Markers("Route", ways).gameObject);
		// The end of the usable channel is its full length minus the hole offset.
		float end = channel.fullLength - channel.holeOffset;
		// A negative distance returns the zero vector and reports BeforeStart.
		Assert.Equal(Vector3.zero, channel.ObtainPosition(-0.1f));
		Assert.Equal(KNElementStatus.BeforeStart, channel.elementStatus);
		// Distance 0 gives the start at (0, 0, 10), where the start prefab instance is also
		// placed.
		Assert.Equal(new Vector3(0f, 0f, 10f), channel.ObtainPosition(0f));
		Assert.Equal(KNElementStatus.OnChannel, channel.elementStatus);
		Assert.True(Vector3.Distance(new Vector3(12f, 0f, 10f), channel.ObtainPosition(end)) < 0.001f);
		// The full length lands on the hole prefab instance.
		Assert.True(Vector3.Distance(channel.ObtainPosition(channel.fullLength), GameObject.Find("Hole(Clone)").transform.position) < 0.001f);
		Assert.Equal(new Vector3(0f, 0f, 10f), GameObject.Find("Start(Clone)").transform.position);
		channel.ObtainPosition(channel.fullLength + 0.1f);
		Assert.Equal(KNElementStatus.AfterEnd, channel.elementStatus);
		// High legs run at z 10, the low stretch at 11; the channel goes through every waypoint.
		Assert.Equal(new float[] { 10f, 11f, 10f }, new float[] { channel.ObtainPosition(11f).z, channel.ObtainPosition(16f).z, channel.ObtainPosition(end).z });
		foreach (Vector3 w in ways) {
			float nearest = 9f;
			// Sweeps the channel in steps of 0.02 with z set to the waypoint's, so only x and y
			// count. nearest starts at 9, above any expected gap.
			for (float d = 0f; d <= end; d += 0.02f) {
				Vector3 p = channel.ObtainPosition(d);
				p.z = w.z;
				nearest = Mathf.Min(nearest, Vector3.Distance(p, w));
			}
			Assert.True(nearest < 0.05f, "waypoint " + w + " off the channel by " + nearest);
		}
		// A route of one waypoint leaves no channel: from 0 on, every distance is after its end.
		channel.DefineRoute(Markers("Stub", Vector3.zero).gameObject);
		Assert.Equal(Vector3.zero, channel.ObtainPosition(0f));
		Assert.Equal(KNElementStatus.AfterEnd, channel.elementStatus);

		// Sums wrap into 0 to 360: 350 plus 20 gives 370, which becomes 10, and 10 minus 20 gives
		// 350.
		Assert.Equal(10f, Utils.AddAngles(350f, 20f));
		Assert.Equal(350f, Utils.SubstractAngles(10f, 20f));
		// Points project onto the segment: (1, 5, 0) drops to (1, 0, 0), while (7, 1, 0) lies past
		// the end and is clamped to (2, 0, 0).
		Assert.Equal(new Vector3(1f, 0f, 0f), Utils.PointOnLineSegment(new Vector3(1f, 5f, 0f), Vector3.zero, new Vector3(2f, 0f, 0f)));
		Assert.Equal(new Vector3(2f, 0f, 0f), Utils.PointOnLineSegment(new Vector3(7f, 1f, 0f), Vector3.zero, new Vector3(2f, 0f, 0f)));
		// (0, 1, 1) becomes radius √2, 0 and 45 degrees, and converting back returns the original
		// point.
		Vector3 s = Utils.CartesianToSpherical(new Vector3(0f, 1f, 1f));
		Assert.True(Vector3.Distance(new Vector3(Mathf.Sqrt(2f), 0f, 45f), s) < 0.001f && Vector3.Distance(new Vector3(0f, 1f, 1f), Utils.SphericalToCartesian(s)) < 0.001f);
	}
}

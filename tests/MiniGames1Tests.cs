/*
 * Builds each mini-game's scene in code, loads it through Host, plays it with Player clicks, drags
 * and key presses, and checks scores, timers, slot materials, sounds and the calls reported to
 * Application. MiniGameScene wraps a game screen with a welcome screen and a game-over screen.
 * Load builds the prefabs and loads that scene as level 3, and Play then clicks "Jugar" to reach
 * the game screen. Each screen builder wires one logic component with its prefabs, materials and
 * challenges. Readers such as ClockTime, Wedge, Slots and Secs recover what the player sees, so a
 * test can drop every piece on its right slot; private state is read by reflection through Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The mini-game framework, Angles, ClockMatch, From1To9, Columns, FractionsExchange and falling balls.</summary>
public class MiniGames1Tests : GameTest
{
	/// <summary>
	/// A mini-game scene around this screen: the camera on the origin, a "Jugar" button on the
	/// welcome screen and a "Salir" one on the game-over screen, which also takes a key.
	/// </summary>
	static void MiniGameScene(GameObject gm, GameObject screen)
	{
		// Scenes.MiniGameScene must run first: the camera and the screens array adjusted below are
		// looked up only after it returns.
		Scenes.MiniGameScene(gm, screen);
		Camera cam = GameObject.Find("MiniGameCamera").GetComponent<Camera>();
		// The camera sits 50 units back from the origin with an orthographic half-height of 40, so
		// the view spans y from -40 to 40 and the buttons at y -30 are in view.
		cam.transform.position = new Vector3(0f, 0f, -50f);
		cam.orthographicSize = 40f;
		// Index 0 is replaced by a fresh welcome screen, "Jugar" switches to index 1, and "Salir"
		// goes on whatever screen sits at index 2.
		GameObject[] screens = Find<MiniGameManagement>().myScreens;
		screens[0] = new GameObject("WelcomeScreen");
		screens[0].AddComponent<WelcomeScreenInfo>().welcomeText = Scenes.Text("WelcomeText", new Vector3(0.5f, 0.5f, 0f), screens[0].transform);
		SwitchOnMouseUp play = Button("Jugar", screens[0]).AddComponent<SwitchOnMouseUp>();
		play.nextScreenNumber = 1;
		play.sceneBase = Host.Prefab(screens[0]);
		Button("Salir", screens[2]).AddComponent<ExitOnMouseUp>().sceneBase = screens[2];
	}

	static GameObject Button(string name, GameObject screen)
	{
		// The button is a quad on its screen, moved to y -30 and given a 12 by 6 box, so a click
		// at its position lands on it.
		GameObject button = Scenes.Quad(name, screen.transform);
		button.transform.position = new Vector3(0f, -30f, 0f);
		Scenes.Box(button, new Vector3(12f, 6f, 1f), false);
		return button;
	}

	/// <summary>That scene loaded, on its welcome screen.</summary>
	static void Load(Func<GameObject> screen, int standLevel)
	{
		Scenes.Register();
		// gm and s are filled inside Host.Build and captured by the level-3 callback, so that
		// callback has to run after Build, when Host.Load(3) loads the scene.
		GameObject gm = null, s = null;
		Host.Build(() => {
			gm = Scenes.GameManagerPrefab();
			// Only stand 0 is set. Play passes 0, and
			// MiniGameResultFollowsTheStandLevelAndTheScore passes 1 to 3, whose welcome and end
			// texts follow this level.
			gm.GetComponent<GameManager>().miniGameStands[0].playerLevel = standLevel;
			s = Host.Prefab(screen());
		});
		Host.Scene(3, () => MiniGameScene(gm, s));
		Host.Load(3);
		// The short run lets the loaded scene start, so the welcome screen and its "Jugar" button
		// can be found.
		Player.Run(0.3f);
	}

	/// <summary>The player clicks "Jugar": the game is on.</summary>
	static MiniGameScreenInfo Play()
	{
		// The click is at the button's world position; the game screen's info is looked up only
		// afterwards, once the button has switched to it.
		Player.Click(GameObject.Find("Jugar").transform.position);
		return Find<MiniGameScreenInfo>();
	}

	static MiniGameScreenInfo Play(Func<GameObject> screen)
	{
		Load(screen, 0);
		return Play();
	}

	static T Get<T>(object o, string field)
	{
		// GetField returns null when no instance field has that name, so a wrong name fails here
		// with a NullReferenceException, and a field of another type fails the cast.
		return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
	}

	static T[] All<T>() where T : Component { return (T[])Object.FindObjectsOfType(typeof(T)); }

	static int Secs(MiniGameScreenInfo info)
	{
		// The timer reads like "Tiempo 1:00": splitting on the space and the colon gives "Tiempo",
		// "1" and "00", so the result is 1 * 60 + 0 = 60 seconds.
		string[] t = info.timeLeftText.text.Split(' ', ':');
		return int.Parse(t[1]) * 60 + int.Parse(t[2]);
	}

	static GameObject Prefab(string name, Type component)
	{
		// A named object with only that component, handed to the logic as a prefab.
		GameObject go = new GameObject(name);
		go.AddComponent(component);
		return Host.Prefab(go);
	}

	/// <summary>A draggable tile: the root moves, its face takes the mouse and forwards it.</summary>
	static GameObject Tile(string name, Type detection, float size)
	{
		GameObject go = new GameObject(name);
		// The root carries the AudioSource and the movement component that each caller adds; the
		// face holds the box and the detection component that the mouse hits.
		go.AddComponent<AudioSource>();
		GameObject face = Scenes.Quad("Face", go.transform);
		Scenes.Box(face, new Vector3(size, size, 1f), false);
		face.AddComponent(detection);
		return go;
	}

	/// <summary>A slot: a quad that shows right or wrong, with a label.</summary>
	static Transform Slot()
	{
		// The Label child's TextMesh is how Slots finds this quad again, by mapping the label's
		// text back to its parent.
		GameObject go = Scenes.Quad("Slot", null);
		Scenes.Make("Label", Vector3.zero, go.transform).AddComponent<TextMesh>();
		return Host.Prefab(go).transform;
	}

	/// <summary>The slots of the round, by the label they show.</summary>
	static Dictionary<string, Transform> Slots()
	{
		// Keyed by label text, so two labels with the same text keep only the last one found.
		// Every TextMesh in the scene counts, so the result lists only slots when the labels are
		// the scene's only TextMeshes, as in ClockMatch.
		Dictionary<string, Transform> slots = new Dictionary<string, Transform>();
		foreach (TextMesh label in All<TextMesh>()) {
			slots[label.text] = label.transform.parent;
		}
		return slots;
	}

	static GameObject ClockMatchScreen(int pieces, int time, int points)
	{
		MiniGameScreenInfo info = Scenes.GameScreen("ClockMatchScreen", time);
		ClockMatch_Logic logic = info.gameObject.AddComponent<ClockMatch_Logic>();
		// totalTime and the screen's time both come from time, so the timer starts at that many
		// seconds: 60 shows as "Tiempo 1:00".
		logic.totalTime = time;
		logic.placementMat = Scenes.Make("PlacementMat", Vector3.zero, info.transform);
		logic.placementMat.AddComponent<CMPlacementLogic>();
		logic.textNoAction = Prefab("Text", typeof(GUIText)).transform;
		logic.placement = Slot();
		logic.correct = Scenes.Art("correct");
		logic.wrong = Scenes.Art("wrong");
		logic.incomplete = Scenes.Art("incomplete");
		logic.shortRow = Scenes.Art("short");
		logic.largeRow = Scenes.Art("large");
		// Each clock is a draggable tile of size 8 with the ClockMatch detection and movement
		// components; the movement holds the win and lose sounds the tests look for.
		GameObject clock = Tile("Clock", typeof(CMMouseDetection), 8f);
		CMTitleMovement m = clock.AddComponent<CMTitleMovement>();
		m.win = Scenes.Sound("win");
		m.lose = Scenes.Sound("lose");
		logic.clockPrefab = Host.Prefab(clock).transform;
		CMChallenge c = new CMChallenge();
		c.totalTimes = 1;
		c.pieces = pieces;
		c.pointsPerChallenge = points;
		// The 5 seconds here are the bonus the win message reports and the timer gains on a full
		// board.
		c.timePerChallenge = 5;
		// With this typeClock, the test expects every slot label to fall on a quarter hour.
		c.typeClock = 2;
		logic.challenges = new CMChallenge[] { c };
		return info.gameObject;
	}

	/// <summary>What a clock's hands show, read as the player reads it.</summary>
	static string ClockTime(Transform clock)
	{
		float minute = 0f, hour = 0f;
		foreach (Transform hand in clock) {
			// Unity's z angle turns counterclockwise from the x axis, so 90 minus it is the
			// clockwise angle from twelve, wrapped into 0 to 360 and made a fraction of a turn. A
			// z of 262.5 gives 90 - 262.5 = -172.5, wrapped to 187.5, which is 0.521 of a turn.
			float turn = Mathf.Repeat(90f - hand.rotation.eulerAngles.z, 360f) / 360f;
			// Hands are told apart by name prefix: "lRow" gives the minutes and "sRow" the hour;
			// any other child is skipped.
			if (hand.name.StartsWith("lRow")) {
				minute = Mathf.Round(turn * 60f) % 60f;
			} else if (hand.name.StartsWith("sRow")) {
				// The hour is the fraction times 12, floored, with 0.01 added so a hand a rounding
				// error short of a whole hour still reads that hour. 0.521 * 12 = 6.25 reads 6,
				// and with the minute hand at z 0, a quarter turn, the clock reads "06:15".
				hour = (int)(turn * 12f + 0.01f);
			}
		}
		// An hour of 0 reads as 12, as on a clock face.
		return (hour == 0f ? 12f : hour).ToString("00") + ":" + minute.ToString("00");
	}

	[Fact]
	public void ClockMatchClocksGoOnTheSlotsOfTheTimesTheyShowAndAFullBoardWins()
	{
		MiniGameScreenInfo info = Play(() => ClockMatchScreen(9, 60, 10));
		ClockMatch_Logic logic = Find<ClockMatch_Logic>();
		Dictionary<string, Transform> slots = Slots();
		Transform[] clocks = logic.prefabs;
		Assert.Equal("Tiempo 1:00", info.timeLeftText.text);
		Assert.Equal(9, slots.Count);
		Assert.Contains(slots.Keys, t => t.EndsWith(":45"));
		// Labels read "hh:mm", so Substring(3) is the minutes.
		Assert.All(slots.Keys, t => Assert.Contains(t.Substring(3), new string[] { "00", "15", "30", "45" }));

		// A clock dropped on another clock's slot stays there, shown wrong; a clock dropped on a
		// taken slot goes back where it was.
		Transform other = slots[ClockTime(clocks[1])];
		Drag(clocks[0].position, other.position);
		Assert.Same(logic.wrong, other.renderer.material);
		Vector3 home = clocks[1].position;
		Drag(home, other.position);
		// The second clock is given a second to travel back home before its position is compared.
		Player.Run(1f);
		Assert.Equal(home, clocks[1].position);
		Assert.Same(clocks[1].GetComponent<CMTitleMovement>().lose, AudioSource.played[AudioSource.played.Count - 1]);

		// before is re-read just ahead of each drop, so after the loop it holds the timer from
		// before the last, winning drop. clocks[0] is picked up again from the wrong slot where it
		// was left.
		int before = 0;
		foreach (Transform clock in clocks) {
			before = Secs(info);
			Drag(clock.position, slots[ClockTime(clock)].position);
		}
		Assert.All(slots.Values, s => Assert.Same(logic.correct, s.renderer.material));
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		// The 5-second bonus is added, less at most one second that ticks away during the last
		// drag, hence before + 4 to before + 5.
		Assert.InRange(Secs(info), before + 4, before + 5);
		Assert.True(info.messageDisplay.active);
		Assert.Equal("Ganaste 5\nsegundos de\ntiempo extra", info.messageDisplay.GetComponent<GUIText>().text);
		// While the message shows, the timer stands still: 1.5 seconds later it reads the same.
		before = Secs(info);
		Player.Run(1.5f);
		Assert.Equal(before, Secs(info));
		// One more second and the message is gone and a fresh round is laid out, with a new clock
		// array and every slot back to incomplete.
		Player.Run(1f);
		Assert.False(info.messageDisplay.active);
		Assert.NotSame(clocks, logic.prefabs);
		Assert.All(Slots().Values, s => Assert.Same(logic.incomplete, s.renderer.material));
	}

	static GameObject From1To9Screen()
	{
		// Like ClockMatchScreen, but with nine numbered tiles, one per value, and separate prefabs
		// for the grid slots and the sum places.
		MiniGameScreenInfo info = Scenes.GameScreen("From1To9Screen", 60);
		From1To9_Logic logic = info.gameObject.AddComponent<From1To9_Logic>();
		logic.totalTime = 60;
		logic.placementMat = Scenes.Make("PlacementMat", Vector3.zero, info.transform);
		logic.placementMat.AddComponent<F19PlacementLogic>();
		logic.textNoAction = Prefab("Text", typeof(GUIText)).transform;
		logic.placement = Host.Prefab(Scenes.Quad("Slot", null)).transform;
		logic.resultPlacement = Host.Prefab(Scenes.Quad("Sum", null)).transform;
		logic.correct = Scenes.Art("correct");
		logic.wrong = Scenes.Art("wrong");
		logic.incomplete = Scenes.Art("incomplete");
		// This writes into logic.prefabs by index, so the component must already hold an array of
		// at least nine entries. Tile v goes at v - 1 and carries v both as its text and as
		// valueBlock.
		for (int v = 1; v <= 9; v++) {
			GameObject tile = Tile("Tile" + v, typeof(F19MouseDetection), 8f);
			tile.AddComponent<TextMesh>().text = v.ToString();
			F19TitleMovement m = tile.AddComponent<F19TitleMovement>();
			m.valueBlock = v;
			m.win = Scenes.Sound("win");
			m.lose = Scenes.Sound("lose");
			logic.prefabs[v - 1] = Host.Prefab(tile).transform;
		}
		F19Challenge c = new F19Challenge();
		c.totalTimes = 1;
		// For this challenge, the test finds three tiles placed in advance and four sums shown.
		c.placedPieces = 3;
		c.sums = 4;
		c.pointsPerChallenge = 10;
		c.timePerChallenge = 5;
		logic.challenges = new F19Challenge[] { c };
		return info.gameObject;
	}

	[Fact]
	public void From1To9TilesDraggedOntoTheirHiddenSlotsWinAndAWrongOneShowsWrong()
	{
		MiniGameScreenInfo info = Play(From1To9Screen);
		From1To9_Logic logic = Find<From1To9_Logic>();
		// grid holds the hidden answer and options holds the slot transforms; both are private and
		// read by reflection. Slot index k belongs to value grid[k].
		int[] grid = Get<int[]>(logic, "grid");
		Transform[] slots = Get<Transform[]>(logic, "options");
		Assert.Equal(new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, ((int[])grid.Clone()).OrderBy(v => v));

		// Each sum shown beside a row or below a column is that line's sum.
		int sums = 0;
		foreach (GUIText text in All<GUIText>()) {
			int shown;
			// Texts that do not parse as a number, such as the score and the timer, are skipped.
			if (!int.TryParse(text.text, out shown)) {
				continue;
			}
			// GUIText positions are viewport coordinates; turned into world points, they tell a
			// row sum, left of x -40, from a column sum.
			Vector3 at = Camera.main.ViewportToWorldPoint(text.transform.position);
			int sum = 0;
			for (int i = 0; i < 3; i++) {
				// The test reads grid column by column, with index column * 3 + row. A row sum at
				// y 2 is row Round((22 - 2) / 20) = 1 and adds grid[1], grid[4] and grid[7]. A
				// column sum at x -15 is column Round((-15 + 35) / 20) = 1 and adds grid[3],
				// grid[4] and grid[5].
				sum += at.x < -40f ? grid[i * 3 + (int)Math.Round((22f - at.y) / 20f)] : grid[(int)Math.Round((at.x + 35f) / 20f) * 3 + i];
			}
			Assert.Equal(sum, shown);
			sums++;
		}
		Assert.Equal(4, sums);

		// Three tiles sit greyed on their own slots and do not move; the rest wait beside the grid.
		List<F19TitleMovement> free = new List<F19TitleMovement>();
		foreach (F19TitleMovement tile in All<F19TitleMovement>()) {
			// A tile's own slot is the index of its value in grid.
			int slot = Array.IndexOf(grid, tile.valueBlock);
			if (tile.GetComponentInChildren<Renderer>().material.color == Color.gray) {
				// Only x and y are compared, so the tile may sit at another depth than its slot.
				Assert.Equal(new Vector2(slots[slot].position.x, slots[slot].position.y), (Vector2)tile.transform.position);
				Assert.Same(logic.correct, slots[slot].renderer.material);
				Vector3 at = tile.transform.position;
				// A drag of 20 units to the right must leave a tile placed in advance where it
				// was.
				Drag(at, at + Vector3.right * 20f);
				Assert.Equal(at, tile.transform.position);
			} else {
				free.Add(tile);
			}
		}
		Assert.Equal(6, free.Count);

		// A tile dropped on a slot that is not its number shows the slot wrong.
		Transform wrongSlot = slots[Array.IndexOf(grid, free[1].valueBlock)];
		Drag(free[0].transform.position, wrongSlot.position);
		Assert.Same(logic.wrong, wrongSlot.renderer.material);
		Assert.Equal("Puntos: 00000", info.scoreText.text);

		int before = 0;
		foreach (F19TitleMovement tile in free) {
			before = Secs(info);
			// As in ClockMatch, before ends as the timer ahead of the winning drop, and free[0] is
			// lifted again from the wrong slot.
			Drag(tile.transform.position, slots[Array.IndexOf(grid, tile.valueBlock)].position);
		}
		Assert.All(slots, s => Assert.Same(logic.correct, s.renderer.material));
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		Assert.InRange(Secs(info), before + 4, before + 5);
		Assert.True(info.messageDisplay.active);
		Assert.Equal("\n¡Ganaste 5 segundos de tiempo extra!", info.messageDisplay.GetComponent<GUIText>().text);
		Player.Run(2.5f);
		Assert.False(info.messageDisplay.active);
		// A new grid is drawn for the next round, again with six tiles to place.
		Assert.NotSame(grid, Get<int[]>(logic, "grid"));
		Assert.Equal(6, Array.FindAll(All<F19TitleMovement>(), t => t.GetComponentInChildren<Renderer>().material.color != Color.gray).Length);
	}

	static GameObject AnglesScreen()
	{
		MiniGameScreenInfo info = Scenes.GameScreen("AnglesScreen", 60);
		Angles_Logic logic = info.gameObject.AddComponent<Angles_Logic>();
		logic.totalTime = 60;
		// Unlike the tile games, the materials and sounds sit on the logic itself, so the test
		// checks logic.lose rather than a tile's sound.
		logic.correct = Scenes.Art("correct");
		logic.wrong = Scenes.Art("wrong");
		logic.incomplete = Scenes.Art("incomplete");
		logic.angleMaterial = Scenes.Art("angle");
		logic.originMaterial = Scenes.Art("origin");
		logic.anguloTextPrefab = Prefab("AngleText", typeof(TextMesh));
		logic.win = Scenes.Sound("win");
		logic.lose = Scenes.Sound("lose");
		logic.placementPosition = Scenes.Make("Placement", new Vector3(-15f, -5f, 0f), info.transform).transform;
		logic.piecesPosition = Scenes.Make("Pieces", new Vector3(25f, -8f, 0f), info.transform).transform;
		ANGChallenge c = new ANGChallenge();
		c.totalTimes = 1;
		c.pieces = 4;
		c.pointsPerChallenge = 10;
		c.timePerChallenge = 5;
		c.typeAngle = 1;
		logic.challenges = new ANGChallenge[] { c };
		return info.gameObject;
	}

	/// <summary>The angle that a piece's wedge opens, as the player sees it, in the slots' words.</summary>
	static string Wedge(Transform piece)
	{
		Vector3 edge = Vector3.zero;
		foreach (Transform wedge in piece) {
			// Only the last child's mesh counts. Its vertex 6, seen from the piece's origin, gives
			// the opened angle through atan2.
			edge = wedge.GetComponent<MeshFilter>().mesh.vertices[6];
		}
		// Degrees are rounded and shifted into 1 to 360, so a full turn reads 360 rather than 0.
		// An atan2 of 0 gives (0 + 359) % 360 + 1 = 360, and -90 gives 269 + 1 = 270 "grados".
		return (((int)Math.Round(Math.Atan2(edge.y, edge.x) * 180.0 / Math.PI) + 359) % 360 + 1) + " grados";
	}

	[Fact]
	public void AnglesWedgesDraggedOntoTheirDegreeSlotsWinTheRound()
	{
		MiniGameScreenInfo info = Play(AnglesScreen);
		Angles_Logic logic = Find<Angles_Logic>();
		// Each label names the slot just above it.
		Dictionary<string, Transform> slots = new Dictionary<string, Transform>();
		foreach (TextMesh label in All<TextMesh>()) {
			Assert.Matches("^(30|45|60|90|120|180|240|270|360) grados$", label.text);
			// Place_0 is the starting guess; the nearest "Place_" child of the label's parent then
			// replaces it.
			slots[label.text] = GameObject.Find("Place_0").transform;
			foreach (Transform place in label.transform.parent) {
				if (place.name.StartsWith("Place_") && (place.position - label.transform.position).magnitude < (slots[label.text].position - label.transform.position).magnitude) {
					slots[label.text] = place;
				}
			}
		}
		Transform[] pieces = Array.ConvertAll(All<ANGTileMovement>(), p => p.transform);
		Assert.Equal(4, slots.Count);
		Assert.Equal(4, pieces.Length);

		// A wedge on another angle's slot shows it wrong; one dropped off the slots goes back.
		Transform other = slots[Wedge(pieces[1])];
		Drag(pieces[0].position, other.position);
		Assert.Same(logic.wrong, other.renderer.material);
		Vector3 home = pieces[1].position;
		// Dropped 12 units to the left, off the slots, the piece goes back within half a second,
		// and the logic's lose sound is the last one played.
		Drag(home, home - Vector3.right * 12f);
		Player.Run(0.5f);
		Assert.Equal(home, pieces[1].position);
		Assert.Same(logic.lose, AudioSource.played[AudioSource.played.Count - 1]);

		int before = 0;
		foreach (Transform piece in pieces) {
			before = Secs(info);
			Drag(piece.position, slots[Wedge(piece)].position);
		}
		Assert.All(slots.Values, s => Assert.Same(logic.correct, s.renderer.material));
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		Assert.InRange(Secs(info), before + 4, before + 5);
		Assert.Equal("\n¡Ganaste 5 segundos de tiempo extra!", info.messageDisplay.GetComponent<GUIText>().text);
		Assert.True(info.messageDisplay.active);
		Player.Run(2.5f);
		Assert.False(info.messageDisplay.active);
		// A destroyed Unity object converts to false, so the first round's pieces are gone and
		// four new ones have been made.
		Assert.False(pieces[0]);
		Assert.Equal(4, All<ANGTileMovement>().Length);
	}

	static GameObject ColumnsScreen()
	{
		MiniGameScreenInfo info = Scenes.GameScreen("ColumnsScreen", 60);
		// errorSound is a child with its own AudioSource; the test compares its clip with the
		// sound played when a full column refuses a piece.
		info.errorSound = Scenes.Make("ErrorSound", Vector3.zero, info.transform);
		info.errorSound.AddComponent<AudioSource>().clip = Scenes.Sound("error");
		ColumnsLogic logic = info.gameObject.AddComponent<ColumnsLogic>();
		logic.timeLimit = 60;
		logic.piecesArea = 60f;
		GameObject columns = new GameObject("Columns");
		COLColumns cols = columns.AddComponent<COLColumns>();
		cols.columnMaterial = Scenes.Art("column");
		cols.baseMaterial = Scenes.Art("base");
		cols.topMaterial = Scenes.Art("top");
		logic.columnsPrefab = Host.Prefab(columns);
		logic.columnsCentralPosition = Scenes.Make("ColumnsCentre", Vector3.zero, info.transform).transform;
		logic.startPieces = Scenes.Make("StartPieces", new Vector3(-25f, -30f, 0f), info.transform).transform;
		logic.piecesMaterials = new Material[9];
		for (int i = 0; i < 9; i++) {
			logic.piecesMaterials[i] = Scenes.Art("piece" + (i + 1));
		}
		logic.placedPiece = Scenes.Sound("placed");
		logic.notPlacedPiece = Scenes.Sound("notPlaced");
		COLChallenge c = new COLChallenge();
		// The first round has two columns of 4 steps, each cut into up to 2 segments, worth 10
		// points and 5 extra seconds.
		c.points = 10;
		c.numColumns = 2;
		c.size = 4;
		c.maxNumSegments = 2;
		c.extraTime = 5;
		// The second round: five columns of 2 steps, cut into up to 3 segments.
		COLChallenge small = new COLChallenge();
		small.size = 2;
		logic.challenges = new COLChallenge[] { c, small };
		logic.numRepeats = 1;
		return info.gameObject;
	}

	/// <summary>Drags a piece by its middle so that its foot lands on the point.</summary>
	static void DragPiece(COLPiece piece, Vector3 foot)
	{
		// A piece's position is its foot, so the drag grabs it half its height up, where its body
		// is, and adds the same offset to the target. A piece 8 high dropped at (-10, 2, 0) is
		// dragged from 4 above its foot to (-10, 6, 0).
		Vector3 middle = Vector3.up * (piece.height / 2f);
		Drag(piece.transform.position + middle, foot + middle);
	}

	[Fact]
	public void ColumnsFilledExactlyWithThePiecesWinAndAFullColumnRefusesAPiece()
	{
		MiniGameScreenInfo info = Play(ColumnsScreen);
		ColumnsLogic logic = Find<ColumnsLogic>();
		COLPiece[] pieces = All<COLPiece>();
		// Largest first; the pieces of both columns add up to 8 steps.
		Array.Sort(pieces, (a, b) => b.size - a.size);
		Assert.Equal(8, pieces.Sum(p => p.size));
		// Two columns of 4 steps at x -10 and 10: the biggest pieces first, each where it fits.
		int[] room = { 4, 4 };
		int[] column = new int[pieces.Length];
		for (int i = 0; i < pieces.Length; i++) {
			// Each piece goes to column 0 if it still has room, or else to column 1. Sizes 3, 2,
			// 2, 1 go to columns 0, 1, 1, 0, and both rooms end at 0.
			column[i] = room[0] >= pieces[i].size ? 0 : 1;
			room[column[i]] -= pieces[i].size;
		}
		COLPiece last = pieces[pieces.Length - 1];
		for (int i = 0; i < pieces.Length - 1; i++) {
			// Column 0 is at x -10 and column 1 at x 10, through column * 20 - 10. Every piece but
			// the last is placed here.
			DragPiece(pieces[i], new Vector3(column[i] * 20f - 10f, 2f, 0f));
		}
		Player.Run(0.5f);

		// The other column is full: it refuses the last piece, which goes back to the tray.
		Vector3 tray = last.transform.position;
		// 10 - column * 20 is the other column's x: 10 for a piece meant for column 0, and -10 for
		// one meant for column 1.
		DragPiece(last, new Vector3(10f - column[pieces.Length - 1] * 20f, 2f, 0f));
		Player.Run(1f);
		Assert.Equal(tray, last.transform.position);
		// The error sound is second to last among the sounds played, and the game goes on.
		Assert.Same(info.errorSound.audio.clip, AudioSource.played[AudioSource.played.Count - 2]);
		Assert.Equal(COLGameState.Playing, logic.gameState);

		DragPiece(last, new Vector3(column[pieces.Length - 1] * 20f - 10f, 2f, 0f));
		// before is read after the right drop, so the bonus shows as exactly five more seconds.
		int before = Secs(info);
		Assert.True(Player.RunUntil(() => info.messageDisplay.active, 1f));
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		Assert.Equal(before + 5, Secs(info));
		float[] top = { 0f, 0f };
		foreach (COLPiece piece in pieces) {
			int c = piece.transform.position.x < 0f ? 0 : 1;
			// Pieces stand in each column in the order they were dropped, largest first, each foot
			// on top of the piece below to 3 decimals. Each step is 4 units high, so a full column
			// of 4 steps tops out at 16.
			Assert.Equal(top[c], piece.transform.position.y, 3);
			top[c] += piece.height;
		}
		Assert.Equal(new float[] { 16f, 16f }, top);
		Assert.Equal("\n¡Ganaste 5 segundos de tiempo extra!", info.messageDisplay.GetComponent<GUIText>().text);
		Player.Run(2.5f);
		Assert.False(info.messageDisplay.active);
		// The last piece is destroyed with its round; the next round's pieces add up to 10 steps.
		Assert.False(last);
		Assert.Equal(10, All<COLPiece>().Sum(p => p.size));
	}

	static GameObject BallsScreen()
	{
		MiniGameScreenInfo info = Scenes.GameScreen("BallsScreen", 10);
		// The target stays on show, at the top, clear of the field.
		info.messageDisplay.transform.position = new Vector3(0.5f, 0.9f, 0f);
		info.messageBackground.transform.position = new Vector3(0.5f, 0.9f, -1f);
		info.messageBackground.transform.localScale = new Vector3(0.4f, 0.15f, 1f);
		FB_GameLogic logic = info.gameObject.AddComponent<FB_GameLogic>();
		logic.totalTime = 10;
		logic.maxValue = Scenes.Text("MaxValue", new Vector3(0.1f, 0.85f, 0f), info.transform);
		logic.checkedBalls = Scenes.Text("Checked", new Vector3(0.9f, 0.85f, 0f), info.transform);
		// The floor box is centred at y -6 and is 2 high, so its top is at y -5, and a ball of
		// radius 1 rests with its centre at y -4, as the test checks.
		Scenes.Box(Scenes.Make("Floor", new Vector3(0f, -6f, 0f), info.transform), new Vector3(80f, 2f, 10f), false);
		logic.availableBalls = new GameObject[2];
		for (int v = 1; v <= 2; v++) {
			GameObject ball = new GameObject("Ball" + v);
			// Two balls, valued 1 and 2, each a physics sphere of radius 1 with a label showing
			// its value.
			ball.AddComponent<SphereCollider>().radius = 1f;
			ball.AddComponent<Rigidbody>();
			ball.AddComponent<AudioSource>();
			FB_Ball b = ball.AddComponent<FB_Ball>();
			b.value = v;
			b.explosionPrefab = Host.Prefab(new GameObject("Explosion"));
			Scenes.Make("Label", Vector3.zero, ball.transform).AddComponent<TextMesh>().text = v.ToString();
			logic.availableBalls[v - 1] = Host.Prefab(ball);
		}
		// Both rules ask for two balls around value 1. The test reads the first as "= 1" and the
		// second, with comparacion 1, as "> 1". Each right ball is worth 5 points.
		FBChallenge equal = new FBChallenge();
		equal.maxValue = 1;
		equal.maxDisplay = 2;
		equal.pointsPerChallenge = 5;
		equal.timePerChallenge = 3;
		equal.balls = 2;
		FBChallenge greater = new FBChallenge();
		greater.maxValue = 1;
		greater.maxDisplay = 2;
		greater.pointsPerChallenge = 5;
		greater.balls = 2;
		greater.comparacion = 1;
		logic.challenges = new FBChallenge[] { equal, greater };
		return info.gameObject;
	}

	/// <summary>A ball of that value lying on the floor, once one comes down.</summary>
	static FB_Ball Landed(float value)
	{
		FB_Ball found = null;
		// A ball counts as landed once it is below y -3.9 and moving slower than 0.01. The wait
		// fails the test after 10 seconds, and the first match is returned.
		Assert.True(Player.RunUntil(() => (found = Array.Find(All<FB_Ball>(), b => b.value == value && b.transform.position.y < -3.9f && b.rigidbody.velocity.magnitude < 0.01f)) != null, 10f));
		return found;
	}

	[Fact]
	public void FallingBallsClickedByTheRuleScoreAndTheNextRuleComesTillTimeRunsOut()
	{
		MiniGameScreenInfo info = Play(BallsScreen);
		GUIText message = info.messageDisplay.GetComponent<GUIText>();
		Assert.Equal("Haz click en \n2 bolas \ncon valor = 1", message.text);
		Assert.True(info.messageDisplay.active);
		Assert.Equal("Tiempo 0:10", info.timeLeftText.text);

		// A ball that breaks the rule stays; the balls fall and rest on the floor.
		FB_Ball two = Landed(2f);
		Assert.Equal(-4f, two.transform.position.y, 2);
		// A value-2 ball breaks the "= 1" rule: clicking it leaves it in place and scores nothing.
		Player.Click(two.transform.position);
		Assert.True(two);
		Assert.Equal("Puntos: 00000", info.scoreText.text);

		FB_Ball one = Landed(1f);
		int before = Secs(info);
		Player.Click(one.transform.position);
		Assert.False(one);
		Assert.Equal("Puntos: 00005", info.scoreText.text);
		Assert.Equal("Faltan 1", Find<FB_GameLogic>().checkedBalls.text);
		// A right ball adds 5 points and the first rule's 3 seconds, less up to one second that
		// ticks away meanwhile.
		Assert.InRange(Secs(info), before + 2, before + 3);

		// The second one ends the rule: the field clears and the next rule comes.
		Player.Click(Landed(1f).transform.position);
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		Assert.Equal("Intentemos \n otro valor", message.text);
		Assert.Empty(All<FB_Ball>());
		Assert.True(Player.RunUntil(() => message.text == "Haz click en \n2 bolas \ncon valor > 1", 5f));
		// Under "> 1", the ball of value 2 is the right one.
		Player.Click(Landed(2f).transform.position);
		Assert.Equal("Puntos: 00015", info.scoreText.text);

		Assert.True(Player.RunUntil(() => All<GameOverScreenInfo>().Length > 0, 30f));
		Assert.StartsWith("Llegaste a 15 puntos", All<GameOverScreenInfo>()[0].gameOverText.text);
	}

	static FractionsExchange.PieceDef Piece(int count, int weight, int height)
	{
		// Every piece is 40 wide, and height times count is 120 for all three, so a whole, two
		// halves or three thirds stand equally tall.
		FractionsExchange.PieceDef def = new FractionsExchange.PieceDef();
		def.count = count;
		def.probabilityWeight = weight;
		def.width = 40;
		def.height = height;
		def.material = Scenes.Art("1/" + count);
		return def;
	}

	/// <summary>The FractionsExchange scene: its own cameras and texts, a whole, halves and thirds.</summary>
	static void FractionsScene(GameObject gm)
	{
		// FractionsExchange does not use the shared mini-game scene; it brings its own cameras and
		// texts into the level.
		Scenes.LevelManager(gm, null, Music.MiniGame);
		GameObject go = new GameObject("FractionsExchange");
		go.AddComponent<AudioSource>();
		FractionsExchange fx = go.AddComponent<FractionsExchange>();
		fx.moveDownDelay = 1.5f;
		fx.destroyableId = 5;
		fx.levelPoints = new int[] { 2, 4 };
		// The main, cover and results cameras are far apart, at x 140 and at y 1000 and 2000; the
		// test tells the phase by which camera is enabled.
		fx.mainCamera = Scenes.Make("MainCamera", new Vector3(140f, 0f, -10f), null).AddComponent<Camera>();
		fx.coverCamera = Scenes.Make("CoverCamera", new Vector3(0f, 1000f, -10f), null).AddComponent<Camera>();
		fx.resultsCamera = Scenes.Make("ResultsCamera", new Vector3(0f, 2000f, -10f), null).AddComponent<Camera>();
		fx.coverText = Scenes.Text("Cover", new Vector3(0.5f, 0.7f, 0f), null);
		fx.levelMessage = Scenes.Text("Level", new Vector3(0.5f, 0.5f, 0f), null);
		fx.instructionsText = Scenes.Text("Instructions", new Vector3(0.8f, 0.5f, 0f), null);
		fx.resultsMessage = Scenes.Text("ResultsMessage", new Vector3(0.5f, 0.5f, 0f), null);
		fx.resultsText = Scenes.Text("Results", new Vector3(0.5f, 0.7f, 0f), null);
		fx.scoreDisplay = Scenes.Text("Score", new Vector3(0.8f, 0.9f, 0f), null);
		// Piece types 0, 1 and 2 are the whole, the halves and the thirds.
		fx.pieceDefinitions = new FractionsExchange.PieceDef[] { Piece(1, 0, 120), Piece(2, 1, 60), Piece(3, 1, 40) };
		fx.padMaterial = Scenes.Art("pad");
		fx.padColumnMaterial = Scenes.Art("padColumn");
		fx.scoreSound = Scenes.Sound("score");
		fx.pieceSound = Scenes.Sound("piece");
		fx.paddleSound = Scenes.Sound("paddle");
	}

	/// <summary>Moves the pad with the arrows to the column, then presses Jump.</summary>
	static void PadJump(int column)
	{
		Transform pad = GameObject.Find("Pad").transform;
		// The axis is the distance to column * 40, clamped to -1..1, which gives the direction.
		// From x 40 to column 3 at x 120 it is 1, and it is 0 when the pad is already there.
		Input.SetAxis("Horizontal", Mathf.Clamp(column * 40f - pad.position.x, -1f, 1f));
		// The exact equality means the pad must stop right on the column within 2 seconds.
		Assert.True(Player.RunUntil(() => pad.position.x == column * 40f, 2f));
		Input.SetAxis("Horizontal", 0f);
		// Jump is held for 0.04 seconds and released, with another 0.04 seconds to settle, so a
		// single press is seen.
		Input.SetButton("Jump", true);
		Player.Run(0.04f);
		Input.SetButton("Jump", false);
		Player.Run(0.04f);
	}

	[Fact]
	public void FractionsExchangeTwoHalvesDroppedTogetherMakeAWholeAndScore()
	{
		Scenes.Register();
		GameObject gm = null;
		Host.Build(() => gm = Scenes.GameManagerPrefab());
		Host.Scene(3, () => FractionsScene(gm));
		Host.Load(3);
		Player.Run(0.5f);
		FractionsExchange fx = Find<FractionsExchange>();
		Assert.Equal("Necesitas llegar a 2 puntos para llevarte este juego", fx.levelMessage.text);
		// The cover shows the first entry of levelPoints as the target before any play.
		Assert.True(fx.coverCamera.enabled && fx.levelMessage.enabled && !fx.mainCamera.enabled);

		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		Assert.True(fx.mainCamera.enabled && fx.instructionsText.enabled && !fx.coverCamera.enabled);
		Assert.Equal("Puntos: 0000", fx.scoreDisplay.text);
		// columns is private and read by reflection. The test looks at the foot piece, index 0, of
		// each of the eight columns, and halves needs at least two of them with a half at the
		// foot.
		FractionsExchange.PiecesColumn[] columns = Get<FractionsExchange.PiecesColumn[]>(fx, "columns");
		int[] halves = Enumerable.Range(0, 8).Where(c => columns[c].pieces[0].type == 1).ToArray();
		int third = Enumerable.Range(0, 8).First(c => columns[c].pieces[0].type == 2);

		// A half taken from a column's foot and dropped under a third stays under it.
		GameObject half = columns[halves[0]].pieces[0].gameObject;
		PadJump(halves[0]);
		// The half that is taken lifts away to (column * 40, -220, 0), and its column is left
		// empty.
		Assert.Equal(new Vector3(halves[0] * 40f, -220f, 0f), half.transform.position);
		Assert.Empty(columns[halves[0]].pieces);
		PadJump(third);
		// Dropped under the third, the half becomes that column's last piece and sits at its
		// bottom.
		Assert.Same(half, columns[third].pieces[columns[third].Size() - 1].gameObject);
		Assert.Equal(columns[third].GetBottom(), half.transform.position);

		// Taken back and dropped under another half, it makes a whole: both go, the whole shows
		// and the score counts 2.
		PadJump(third);
		PadJump(halves[1]);
		// The half is destroyed when the whole is made; the score sound plays and a renderer now
		// shows the whole's material.
		Assert.False(half);
		Assert.Equal("Puntos: 0002", fx.scoreDisplay.text);
		Assert.Contains(fx.scoreSound, AudioSource.played);
		Assert.Contains(All<MeshRenderer>(), r => r.material == fx.pieceDefinitions[0].material);

		// The columns grow till one reaches the pad: the results show the win.
		Assert.True(Player.RunUntil(() => fx.resultsCamera.enabled, 40f));
		Assert.Equal("¡Conseguiste los 2  puntos que necesitabas!\n\n Ahora ya va a estar este juego junto al portal", fx.resultsMessage.text);
		// As in the other tests, the scene number is followed by the score, the level after and 1
		// for a win.
		Assert.Equal(new object[] { "alumno-1", 3, 2, 1, 1 }, Application.calls.Last().args);
	}

	/// <summary>Walks the avatar into the NumericTower zone and clicks its button: the mini-game welcomes.</summary>
	static void EnterMiniGame()
	{
		// Holding Vertical at 1 walks the avatar forward until an action button shows, within 10
		// seconds.
		Input.SetAxis("Vertical", 1f);
		Assert.True(Player.RunUntil(() => All<GUIActionButton>().Length > 0, 10f));
		Input.SetAxis("Vertical", 0f);
		Player.Run(0.5f);
		// The button is a GUI element, so it is clicked by viewport position.
		Player.ClickViewport(All<GUIActionButton>()[0].transform.position);
		Assert.True(Player.RunUntil(() => Application.loadedLevel == 2 && All<WelcomeScreenInfo>().Length > 0, 5f));
		Assert.Equal("Necesitas llegar a 25 puntos para llevarte\neste juego", All<WelcomeScreenInfo>()[0].welcomeText.text);
	}

	static string GameOver()
	{
		Assert.True(Player.RunUntil(() => All<GameOverScreenInfo>().Length > 0, 60f));
		return All<GameOverScreenInfo>()[0].gameOverText.text;
	}

	/// <summary>
	/// The hub is level 1 with the Avatar loaded.
	/// </summary>
	static void BackInHub() { Assert.True(Player.RunUntil(() => Application.loadedLevel == 1 && GameObject.Find("Avatar") != null, 5f)); }

	[Fact]
	public void MiniGameFromTheHubTimesScoresEndsReportsAndGoesBackToTheHub()
	{
		StartHub();
		// First a scene with buttons: "Jugar" starts the game, time runs out with no points, the
		// game is lost and "Salir" goes back to the hub.
		GameObject gm = null, screen = null;
		// Scene 2 is first built with a ClockMatch screen of one clock and 3 seconds, so it ends
		// with no points if left alone.
		Host.Build(() => { gm = Scenes.GameManagerPrefab(); screen = Host.Prefab(ClockMatchScreen(1, 3, 10)); });
		Host.Scene(2, () => MiniGameScene(gm, screen));
		EnterMiniGame();
		MiniGameScreenInfo info = Play();
		Assert.Equal("Puntos: 00000", info.scoreText.text);
		Assert.Equal("Tiempo 0:03", info.timeLeftText.text);
		// A little over a second takes the timer from 0:03 to 0:02.
		Player.Run(1.1f);
		Assert.Equal("Tiempo 0:02", info.timeLeftText.text);
		Assert.Equal("Llegaste a 0 puntos\n\nNo lograste conseguir los 25 puntos que\nnecesitabas para llevarte este juego", GameOver());
		// GameEnded reports scene 2, score 0, level 0 and no win.
		Assert.Equal(new object[] { "alumno-1", 2, 0, 0, 0 }, Application.calls.Last(c => c.name == "GameEnded").args);
		Player.Click(GameObject.Find("Salir").transform.position);
		BackInHub();
		Assert.NotNull(GameObject.Find("NumericTowerMachine"));

		// Then the example's NumericTower with keys, won: a key is taken only once the continue
		// message shows; the game goes to its stand beside the portal, with one experience more.
		Scenes.Register();
		EnterMiniGame();
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		// Clicks every block of value 1 that has its logic set; the score must reach 25 within 12
		// seconds.
		foreach (Click block in All<Click>()) {
			if (block.valorBloque == 1 && block.logic != null) {
				Player.Click(block.transform.position);
			}
		}
		Assert.True(Player.RunUntil(() => Find<MiniGameScreenInfo>().scoreText.text == "Puntos: 00025", 12f));
		Assert.Equal("Llegaste a 25 puntos\n\n¡Conseguiste los 25  puntos que necesitabas!\n\n Ahora ya va a estar este juego junto al portal", GameOver());
		// Won: score 25, level 1 and 1 for the win.
		Assert.Equal(new object[] { "alumno-1", 2, 25, 1, 1 }, Application.calls.Last(c => c.name == "GameEnded").args);
		GameObject more = Find<WaitAndExitOnKeyPress>().continueMessage;
		// The continue message stays hidden until X is pressed; once it shows, the game is still
		// on level 2, and a second X goes back to the hub.
		Player.Run(0.1f);
		Assert.False(more.active);
		Input.PressKey(KeyCode.X);
		Player.Run(1f);
		Assert.True(more.active);
		Assert.Equal(2, Application.loadedLevel);
		Input.PressKey(KeyCode.X);
		BackInHub();
		// The HUD's video game count rises to 1, the machine is gone and a stand clone sits at (6,
		// 0, 10).
		Assert.True(Player.RunUntil(() => Player.Digits(Find<HUD>().videogames) == "1", 3f));
		Assert.Null(GameObject.Find("NumericTowerMachine"));
		Assert.Equal(new Vector3(6f, 0f, 10f), GameObject.Find("Stand(Clone)").transform.position);
	}

	[Fact]
	public void MiniGameResultFollowsTheStandLevelAndTheScore()
	{
		// toUp and toMaster are the welcome texts for stand levels 1 and 2, and up ends both the
		// welcome and the end texts at level 1.
		string up = " para subir\ntu nivel  de experiencia en videojuegos", toUp = "Necesitas llegar a 50 puntos" + up;
		string toMaster = "Necesitas llegar a 100 puntos \npara haber dominado este juego";
		// Stand level (of 3) when played, won or lost: the welcome, the end message and the level after.
		object[][] rounds = {
			new object[] { 1, false, toUp, "No conseguiste los 50 que necesitabas" + up, 1 },
			new object[] { 1, true, toUp, "¡Conseguiste los 50 que necesitabas" + up + "!", 2 },
			new object[] { 2, false, toMaster, "No conseguiste los 100 que necesitabas\npara dominar este juego", 2 },
			new object[] { 2, true, toMaster, "¡FELICIDADES\nConseguiste los 100 que necesitabas\n para dominar este juego!", 3 },
			new object[] { 3, false, "Ya haz dominado este juego", "Ya habias dominado este juego", 3 },
		};
		foreach (object[] r in rounds) {
			// Each round starts with no exception recorded by Host so far, so a failure inside a
			// round shows up at the next one.
			Assert.Empty(Host.exceptions);
			Player.Reset();
			bool win = (bool)r[1];
			// One clock, 2 seconds and 100 points: a single correct drop scores 100, and leaving
			// the clock alone scores 0.
			Load(() => ClockMatchScreen(1, 2, 100), (int)r[0]);
			Assert.Equal(r[2], All<WelcomeScreenInfo>()[0].welcomeText.text);
			Play();
			if (win) {
				// The only clock goes on the only slot, which is its right one.
				Drag(All<CMTitleMovement>()[0].transform.position, Slots().Values.First().position);
			}
			Assert.True(Player.RunUntil(() => All<GameOverScreenInfo>().Length > 0, 20f));
			int score = win ? 100 : 0;
			Assert.Equal("Llegaste a " + score + " puntos\n\n" + r[3], All<GameOverScreenInfo>()[0].gameOverText.text);
			// The fourth argument is the level after the round, r[4]; at level 3 a loss keeps 3.
			Assert.Equal(new object[] { "alumno-1", 3, score, r[4], win ? 1 : 0 }, Application.calls.Last(c => c.name == "GameEnded").args);
		}
	}
}

/*
 * Plays more games end to end: ordering tiles, a slider board of products, fraction bars, a
 * pinball track of multiples and a cube counter, plus unit checks of the Fraction type. Games are
 * built either by StartMiniGame factories or by scenes defined with Host.Scene and then loaded.
 * Frame then places the camera so that the world points used in drags land on the pieces. Sounds
 * are counted by clip name in AudioSource.played, and the score, timer and message texts are read
 * back to check each result. The pinball tests share StartPinball for setup and PlayTrack to pick
 * a speed and play one track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zalterio;
using Object = UnityEngine.Object;

public class MiniGames3Tests : GameTest
{
	/// <summary>The game's camera as its scene frames the board: looking along +z at (x, y), 2*size high.</summary>
	static void Frame(float x, float y, float size)
	{
		// Placed at z -50 so the camera stays in front of pieces set at z 0 to 10.
		Camera.main.transform.position = new Vector3(x, y, -50f);
		Camera.main.orthographicSize = size;
	}

	static GameObject Sound(string name, Transform parent)
	{
		GameObject go = Scenes.Make(name, Vector3.zero, parent);
		go.AddComponent<AudioSource>().clip = Scenes.Sound(name);
		return go;
	}

	/// <summary>
	/// Matches by name because each Sound call makes a separate clip; null entries are skipped.
	/// </summary>
	static int Played(string name) { return AudioSource.played.Count(c => c != null && c.name == name); }

	/// <summary>A game screen with an error sound, running one minute.</summary>
	static MiniGameScreenInfo Screen(string name)
	{
		MiniGameScreenInfo info = Scenes.GameScreen(name, 60);
		// Here the error sound is found by clip name through Played, not by reference.
		info.errorSound = Sound("error", info.transform);
		return info;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return Host.Prefab(go);
	}

	static T[] All<T>() where T : Component { return (T[])Object.FindObjectsOfType(typeof(T)); }

	/// <summary>
	/// Yields text only while the message object is active, so RunUntil waits for the message to
	/// appear rather than matching text left from before.
	/// </summary>
	static string Message(MiniGameScreenInfo info) { return info.messageDisplay.active ? info.messageDisplay.GetComponent<GUIText>().text : null; }

	[Fact]
	public void OrdenarUnoTakesTilesInTheChallengesDescendingOrderAndRefusesOthers()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo info = Screen("OrdenarUnoScreen");
			OrdenarUno game = info.gameObject.AddComponent<OrdenarUno>();
			game.timeLimit = 60;
			GameObject mat = Scenes.Make("Mat", new Vector3(0f, 0f, 10f), info.transform);
			O1PlacementMatLogic logic = mat.AddComponent<O1PlacementMatLogic>();
			logic.backMaterial = Scenes.Art("mat");
			logic.leftBlock = Scenes.Make("Left", Vector3.zero, mat.transform).transform;
			logic.rightBlock = Scenes.Make("Right", Vector3.zero, mat.transform).transform;
			game.placementMat = mat;
			GameObject tile = Prefab("IntTile", typeof(TextMesh), typeof(O1IntTileInfo), typeof(O1TileMovement));
			tile.AddComponent<MeshRenderer>().material = Scenes.Art("tile");
			GameObject face = Scenes.Make("Face", Vector3.zero, tile.transform);
			// A 40-unit box on the face, so drags at this framing hit the tile.
			Scenes.Box(face, new Vector3(40f, 40f, 1f), false);
			face.AddComponent<O1MouseDetection>();
			game.intTilePrefab = tile;
			O1Challenge c = new O1Challenge();
			c.orderOption = O1OrderOption.Descending;
			c.numTokens = 3;
			c.minValue = 1;
			c.maxValue = 99;
			c.extraTime = 5;
			game.challenges = new O1Challenge[] { c };
			return info.gameObject;
		});
		// A view 500 units high around the origin, which takes in the mat and every drop point
		// from x -30 to 60.
		Frame(0f, 0f, 250f);
		MiniGameScreenInfo screen = Find<MiniGameScreenInfo>();
		// Sorted by face value, largest first; in a descending challenge, left to right on the mat
		// runs from largest to smallest.
		Transform[] tiles = All<O1TileMovement>().OrderByDescending(t => int.Parse(t.GetComponent<TextMesh>().text)).Select(t => t.transform).ToArray();
		Assert.Equal(3, tiles.Length);

		// The largest goes first onto the empty mat and scores 5.
		Drag(tiles[0].position, new Vector3(0f, 0f, 0f));
		Assert.Equal("Puntos: 00005", screen.scoreText.text);
		// The smallest to the left of the largest: refused, it goes back.
		Vector3 home = tiles[2].position;
		Drag(home, new Vector3(-30f, 0f, 0f));
		Assert.Equal(1, Played("error"));
		Assert.Equal("Puntos: 00005", screen.scoreText.text);
		// 1.5 seconds for the refused tile to travel back to exactly where it was picked up.
		Player.Run(1.5f);
		Assert.Equal(home, tiles[2].position);

		// The middle and then the smallest tile, each to the right of the one before, at 5 points
		// each, bring the score to 15.
		Drag(tiles[1].position, new Vector3(30f, 0f, 0f));
		Drag(tiles[2].position, new Vector3(60f, 0f, 0f));
		Assert.Equal("Puntos: 00015", screen.scoreText.text);
		Assert.True(tiles[0].position.x < tiles[1].position.x && tiles[1].position.x < tiles[2].position.x);
		Assert.True(Player.RunUntil(() => Message(screen) == "\n¡Ganaste 5 segundos de tiempo extra!", 1f));
		// The next round of the challenge has one tile more.
		Assert.True(Player.RunUntil(() => All<O1TileMovement>().Length == 4, 3f));
	}

	static SMChallenge Sliders(int disabled)
	{
		// Each challenge is one board with two targets and a 10-second bonus; the two challenges
		// differ only in disabledCount.
		SMChallenge c = new SMChallenge();
		c.repeats = 1;
		c.targetCount = 2;
		c.disabledCount = disabled;
		c.extraTime = 10;
		return c;
	}

	[Fact]
	public void SlidersMultiplicationScoresTargetProductsThenDisablesTheRowsAndColumnsUsed()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo info = Screen("SlidersScreen");
			SlidersMultiplication game = info.gameObject.AddComponent<SlidersMultiplication>();
			game.numberPrefab = game.areaPrefab = Prefab("Text", typeof(TextMesh));
			game.disabledPrefab = Prefab("Disabled", typeof(MeshRenderer));
			GameObject sphere = Prefab("Sphere", typeof(SMSphere));
			sphere.AddComponent<MeshRenderer>().material = Scenes.Art("sphere");
			sphere.AddComponent<SphereCollider>().radius = 10f;
			game.spherePrefab = sphere;
			SMTarget target = Prefab("Target", typeof(SMTarget)).GetComponent<SMTarget>();
			target.number = Scenes.Make("Number", Vector3.zero, target.transform).AddComponent<TextMesh>();
			target.checkmark = Scenes.Make("Check", Vector3.zero, target.transform).AddComponent<MeshRenderer>();
			target.checkmark.enabled = false;
			game.targetPrefab = target.gameObject;
			game.squareMaterial = game.frameMaterial = game.goodSquareMaterial = Scenes.Art("square");
			game.badSquareMaterial = Scenes.Art("bad");
			game.boardLocation = Scenes.Make("Board", Vector3.zero, info.transform).transform;
			game.targetsLocation = Scenes.Make("Targets", new Vector3(150f, 60f, 0f), info.transform).transform;
			game.challenges = new SMChallenge[] { Sliders(0), Sliders(8) };
			return info.gameObject;
		});
		// Framed to take in the board near the origin and the targets at x 150.
		Frame(60f, 0f, 150f);
		MiniGameScreenInfo screen = Find<MiniGameScreenInfo>();
		// The sphere's start, used as the corner of every rectangle.
		Vector3 corner = Find<SMSphere>().transform.position;
		// Rows run down and columns right from the sphere's start, the 1x1 rectangle; 36 units a square.
		Action<int, int> rectangle = (row, col) => Drag(Find<SMSphere>().transform.position, corner + new Vector3((col - 1) * 36f, (1 - row) * 36f, 0f));
		HashSet<int> rows = new HashSet<int>(), cols = new HashSet<int>();
		foreach (SMTarget t in All<SMTarget>()) {
			int product = int.Parse(t.number.text);
			// Picks the largest column from 2 to 5 that divides the product with a row of at most
			// 5: for 12, 3 and 4 qualify, so the column is 4 and the row 3.
			int col = Enumerable.Range(2, 4).Last(c => product % c == 0 && product / c <= 5);
			// Drags the sphere to the rectangle's far corner: 3 rows by 4 columns moves it 108
			// units right and 72 down from the corner.
			rectangle(product / col, col);
			Assert.True(t.checkmark.enabled);
			rows.Add(product / col);
			cols.Add(col);
		}
		// Two targets bring the score to 20.
		Assert.Equal("Puntos: 00020", screen.scoreText.text);
		Assert.True(Player.RunUntil(() => Message(screen) == "\n¡Ganaste 10 segundos de tiempo extra!", 1f));
		Assert.True(Player.RunUntil(() => All<SMTarget>().Length == 2, 3f));

		// The next board disables rows and columns picked by how often they made a target.
		HashSet<int> disabledRows = new HashSet<int>(), disabledCols = new HashSet<int>();
		foreach (MeshRenderer mark in All<MeshRenderer>().Where(r => r.name.StartsWith("Disabled"))) {
			Vector3 p = mark.transform.position;
			// Marks left of x -100 are row marks and the rest column marks; positions map back at
			// 36 units a square, so y 36 gives row 2 and x 36 gives column 4.
			if (p.x < -100f) {
				disabledRows.Add((int)Mathf.Round(3f - p.y / 36f));
			} else {
				disabledCols.Add((int)Mathf.Round(3f + p.x / 36f));
			}
		}
		Assert.Equal(rows.OrderBy(i => i), disabledRows.OrderBy(i => i));
		Assert.Equal(cols.OrderBy(i => i), disabledCols.OrderBy(i => i));
		// A rectangle that uses a disabled column must be refused, with the error sound and no
		// points.
		rectangle(1, cols.First());
		Assert.Equal(1, Played("error"));
		Assert.Equal("Puntos: 00020", screen.scoreText.text);
	}

	[Fact]
	public void TwoColumnsFillsBothBarsOfTheSizeWithUnitFractionsAndRefusesOverflow()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo info = Screen("TwoColumnsScreen");
			TwoColumnsLogic game = info.gameObject.AddComponent<TwoColumnsLogic>();
			game.pieceSound = Scenes.Sound("piece");
			game.columnsPrefab = Prefab("Columns", typeof(TCColumns));
			game.columnsCentralPosition = Scenes.Make("ColumnsAt", new Vector3(-300f, 40f, 10f), info.transform).transform;
			game.startPieces = Scenes.Make("PiecesAt", new Vector3(-300f, -60f, 10f), info.transform).transform;
			// Twelve materials named 1/1 to 1/12, one for each unit-fraction denominator.
			game.piecesMaterials = Enumerable.Range(1, 12).Select(i => Scenes.Art("1/" + i)).ToArray();
			TCChallenge c = new TCChallenge();
			c.challengeType = TCChallengeType.OverOneAndSingleDenominator;
			c.sizeOptions = new string[] { "3/2" };
			c.biggestDummyDenominator = 12;
			c.extraTime = 5;
			game.challenges = new TCChallenge[] { c };
			return info.gameObject;
		});
		Frame(0f, -25f, 260f);
		MiniGameScreenInfo screen = Find<MiniGameScreenInfo>();
		TCPiece[] pieces = All<TCPiece>();
		// Two bars of 3/2 (450 units wide, centred at y 64 and 132): a whole and four halves fill
		// them; thirds and fifths are there to mislead.
		Assert.Equal(new[] { "1", "1/2", "1/3", "1/5" }, pieces.Select(p => p.size).Distinct().OrderByDescending(f => (float)f).Select(f => f.Denominator == 1 ? "1" : f.Numerator + "/" + f.Denominator));
		// Takes a piece still in the tray below y 0. It grabs the piece half its width (300 units
		// a whole) right of its position and drops it the same distance right of x -290 at the
		// bar's height, so for 1/2 the offset is 75. The result is how far the piece moved, zero
		// when it went back home.
		Func<Fraction, float, Vector3> drop = (size, y) => {
			Transform piece = pieces.First(p => p.size == size && p.transform.position.y < 0f).transform;
			Vector3 home = piece.position, half = new Vector3(300f * (float)size / 2f, 0f, 0f);
			Drag(home + half, new Vector3(-290f, y, 0f) + half);
			Player.Run(1f);
			return home - piece.position;
		};
		// One whole and one half fill the first 3/2 bar.
		drop(1, 64f);
		drop(new Fraction(1, 2), 64f);
		// The first bar is full: a third more is refused and goes back.
		Assert.Equal(Vector3.zero, drop(new Fraction(1, 3), 64f));
		Assert.Equal(1, Played("error"));
		// Three halves fill the second bar, and each must be accepted.
		for (int i = 0; i < 3; i++) {
			Assert.NotEqual(Vector3.zero, drop(new Fraction(1, 2), 132f));
		}
		// The five accepted pieces each played the piece sound and the refused third did not.
		Assert.Equal(5, Played("piece"));
		Assert.True(Player.RunUntil(() => Message(screen) == "\n¡Ganaste 5 segundos de tiempo extra!", 1f));
		// Five pieces at 5 points each make 25.
		Assert.Equal("Puntos: 00025", screen.scoreText.text);
		// The old pieces are destroyed and the next round lays out the same number.
		Assert.True(Player.RunUntil(() => pieces[0] == null && All<TCPiece>().Length == pieces.Length, 3f));
	}

	[Fact]
	public void FractionKeepsLowestTermsAddsComparesParsesAndHashes()
	{
		// Lowest terms keep the sign on the numerator and write zero as 0/1: 2/-4 gives -1/2.
		Func<Fraction, string> terms = f => f.Numerator + "/" + f.Denominator;
		Assert.Equal("-1/2", terms(new Fraction(2, -4)));
		Assert.Equal("0/1", terms(new Fraction(0, -5)));
		Assert.Equal("5/6", terms(new Fraction(1, 2) + new Fraction(1, 3)));
		Assert.Equal("1/2", terms(new Fraction(3, 4) - new Fraction(1, 4)));
		Assert.Equal("3/2", terms(new Fraction("6/4")));
		Assert.Equal("5/1", terms(new Fraction(" 5")));
		Assert.True(new Fraction(1, 3) < new Fraction(1, 2) && new Fraction(3, 2) > 1 && new Fraction(-1, 2) < new Fraction(1, -3));
		Assert.True(new Fraction(2, 4) <= new Fraction(1, 2) && new Fraction(2, 4) >= new Fraction(1, 2) && !(new Fraction(2, 3) <= new Fraction(1, 2)));
		// Each malformed text, null and empty included, must throw FractionException with the
		// underlying error as its inner exception.
		foreach (string bad in new[] { "x", "1/0", "1/2/3", "", null }) {
			Assert.NotNull(Assert.Throws<FractionException>(() => new Fraction(bad)).InnerException);
		}
		// Equal values must hash alike for the set to fold 1/2, 2/4 and -3/-6 into one entry.
		HashSet<Fraction> set = new HashSet<Fraction> { new Fraction(1, 2), new Fraction("2/4"), new Fraction(-3, -6) };
		Assert.Single(set);
		Assert.Contains(new Fraction(4, 8), set);
		// Also checks that comparing with null on either side does not throw.
		Assert.True(new Fraction(1, 2) != new Fraction(1, 3) && new Fraction(1, 2) != null && (Fraction)null == null);
		Assert.Equal(0.75f, (float)new Fraction(6, 8));
	}

	static GameObject Item(string name, Type script, bool trigger)
	{
		GameObject go = Prefab(name, script);
		// A 0.4 by 0.4 by 1.2 box collider, made a trigger when asked.
		Scenes.Box(go, new Vector3(0.4f, 0.4f, 1.2f), trigger);
		return go;
	}

	/// <summary>The "_Pinball" scene: its four cameras and GUI texts, track prefabs, and the level manager.</summary>
	static Pinball StartPinball(float playTime)
	{
		Scenes.Register();
		GameObject gm = null;
		// The game manager prefab is built first, because scene 4's level manager takes it.
		Host.Build(() => gm = Scenes.GameManagerPrefab());
		Host.Scene(4, () => {
			Scenes.LevelManager(gm, null, Music.MiniGame);
			Pinball p = new GameObject("_Pinball").AddComponent<Pinball>();
			// Every public Camera, GUIText and AudioClip field of Pinball gets an object named
			// after the field, so tests can reach them by field.
			foreach (System.Reflection.FieldInfo f in typeof(Pinball).GetFields()) {
				if (f.FieldType == typeof(Camera)) {
					f.SetValue(p, Scenes.Make(f.Name, new Vector3(0f, 3f, -2f), null).AddComponent<Camera>());
				} else if (f.FieldType == typeof(GUIText)) {
					f.SetValue(p, Scenes.Text(f.Name, new Vector3(0.5f, 0.5f, 0f), p.transform));
				} else if (f.FieldType == typeof(AudioClip)) {
					f.SetValue(p, Scenes.Sound(f.Name));
				}
			}
			p.mainCamera.gameObject.tag = "MainCamera";
			p.numberPrefab = Prefab("Number", typeof(TextMesh));
			p.ballPrefab = Item("Ball", typeof(SphereCollider), false);
			p.ballPrefab.tag = "Ball";
			p.ballPrefab.GetComponent<SphereCollider>().radius = 0.2f;
			p.ballPrefab.AddComponent<Rigidbody>().isKinematic = true;
			p.pinPrefab = Item("Pin", typeof(PinballPin), false);
			p.pinPrefab.AddComponent<Rigidbody>().useGravity = false;
			p.spikeyPrefab = Item("Spikey", typeof(PinballSpikey), true);
			p.clockPrefab = Item("Clock", typeof(PinballClock), true);
			// Ten time scales of 4 speed up play; levelPoints[0] of 10 is the goal that the first
			// level message names.
			p.timeScales = Enumerable.Repeat(4f, 10).ToArray();
			p.levelPoints = new int[] { 10, 50, 100 };
			p.playTime = playTime;
			p.showTrackSpeed = 100f;
		});
		Host.Load(4);
		Player.Run(0.1f);
		return Find<Pinball>();
	}

	/// <summary>
	/// Plays a track once its preview ends, until the score shows: the fastest speed that reaches its
	/// end, missing the spikes if it can. Gives the track's length and item slots, and the speed.
	/// </summary>
	static List<int> PlayTrack(Pinball game, KeyCode one, out int speed)
	{
		Assert.True(Player.RunUntil(() => game.waitForInput.enabled, 10f));
		// The largest number label on the track is taken as its length.
		int length = All<TextMesh>().Max(t => int.Parse(t.text));
		List<int> spikes = All<PinballSpikey>().Select(s => s.value).ToList();
		// Gathers the length, pin and spike values, and clock slots taken from z at 2 units a
		// slot, so a clock at z 14 is slot 7.
		List<int> track = new[] { length }.Concat(All<PinballPin>().Select(p => p.value)).Concat(spikes)
			.Concat(All<PinballClock>().Select(c => (int)Mathf.Round(c.transform.position.z / 2f))).ToList();
		// From the speeds 1 to 9 that divide the length, speeds that miss every spike come first,
		// then the fastest: length 12 with a spike at 6 leaves 1, 2, 3, 4 and 6, all but 4 hit 6,
		// so 4 is chosen.
		speed = Enumerable.Range(1, 9).Where(s => length % s == 0).OrderBy(s => spikes.Any(n => n % s == 0)).ThenBy(s => -s).First();
		// The number keys are consecutive in KeyCode, so adding speed - 1 to the key for 1 gives
		// that speed's key.
		Input.PressKey(one + speed - 1);
		Assert.True(Player.RunUntil(() => game.scorePins.enabled, 30f));
		return track;
	}

	[Fact]
	public void PinballBallHopsOnTheSpeedsMultiplesScoringThePinsThere()
	{
		Pinball game = StartPinball(6f);
		Assert.True(game.coverText.enabled);
		Assert.Equal("Necesitas llegar a 10 puntos para llevarte este juego", game.levelMessage.text);
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		Assert.False(game.coverText.enabled);
		Assert.True(Player.RunUntil(() => game.waitForInput.enabled, 10f));
		List<int> pins = All<PinballPin>().Select(p => p.value).OrderBy(n => n).ToList();
		// The preview lists the pins it passed.
		Assert.Equal(string.Join(", ", pins), game.pinPositionsText.text);
		int speed;
		PlayTrack(game, KeyCode.Alpha1, out speed);
		Assert.True(Player.RunUntil(() => game.scoreContinue.enabled, 3f));
		// The pins hit are those on multiples of the speed, and their sum is the score.
		List<int> hit = pins.Where(n => n % speed == 0).ToList();
		Assert.Equal(string.Join(" + ", hit) + " puntos", game.scorePins.text);
		Assert.Equal("No", game.scoreSpikeys.text);
		Assert.Equal("Puntos: " + hit.Sum().ToString("00000"), game.scoreDisplay.text);

		// Time runs out on the next track: the results go to the page.
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		Assert.True(Player.RunUntil(() => game.scoreContinue.enabled, 20f));
		Assert.Equal("Tiempo 0:00", game.timeDisplay.text);
		Input.PressKey(KeyCode.X);
		Assert.True(Player.RunUntil(() => game.resultsMessage.enabled, 1f));
		// The last Application call is expected to carry the student id, 4, the score, and twice a
		// 1 when the score reaches the 10-point goal.
		Assert.Equal(new object[] { "alumno-1", 4, hit.Sum(), hit.Sum() >= 10 ? 1 : 0, hit.Sum() >= 10 ? 1 : 0 }, Application.calls.Last().args);
	}

	[Fact]
	public void PinballTracksAndItemsStayReachableWithASpeedAboveOne()
	{
		// 2000 seconds leaves time for 33 tracks.
		Pinball game = StartPinball(2000f);
		Input.PressKey(KeyCode.X);
		List<int> slots = new List<int>();
		int speed;
		// Every third track is up to 3 slots longer: the 31st to 33rd are 39 to 42 long.
		for (int i = 0; i < 33; i++) {
			slots.AddRange(PlayTrack(game, KeyCode.Keypad1, out speed));
			Input.PressKey(KeyCode.X);
		}
		// Some slot at 41 or more shows the longer tracks appeared.
		Assert.True(slots.Max() >= 41);
		// Every slot from 10 up must be divisible by some speed from 2 to 9, so a speed above one
		// can land there; a slot of 11 or 13 would fail.
		Assert.Empty(slots.Where(n => n >= 10 && Enumerable.Range(2, 8).All(s => n % s != 0)));
	}

	[Fact]
	public void CubesCounterCountsTo1000RecolouringEachFullTenHundredAndThousand()
	{
		// Colours by place: index 0 for loose units, 1 for a full ten, 2 for a full hundred and 3
		// for a full thousand.
		Color[] colors = { Color.white, Color.yellow, Color.red, Color.blue };
		CubesCounter counter = null;
		Host.Scene(5, () => {
			counter = new GameObject("CubesCounter").AddComponent<CubesCounter>();
			counter.unitPrefab = Prefab("Cube", typeof(MeshRenderer));
			counter.unitPrefab.GetComponent<MeshRenderer>().material = Scenes.Art("cube");
			counter.colors = colors;
			counter.pauseTime = 0.01f;
			counter.units = Scenes.Text("Units", new Vector3(0.8f, 0.9f, 0f), null);
			counter.tens = Scenes.Text("Tens", new Vector3(0.7f, 0.9f, 0f), null);
			counter.hundreds = Scenes.Text("Hundreds", new Vector3(0.6f, 0.9f, 0f), null);
			counter.thousands = Scenes.Text("Thousands", new Vector3(0.5f, 0.9f, 0f), null);
		});
		Host.Load(5);
		Func<string> digits = () => counter.thousands.text + counter.hundreds.text + counter.tens.text + counter.units.text;
		// Units stack along z, tens along x and hundreds along y, 2.5 apart.
		Func<Dictionary<int, Color>> cubes = () => All<MeshRenderer>().ToDictionary(r => {
			// Each axis divided by 2.5 and shifted by 4.5 gives a digit from 0 to 9; z is the
			// units, x the tens and y the hundreds, so (-11.25, -11.25, -8.75) is cube 1.
			Vector3 p = r.transform.position / 2.5f + new Vector3(4.5f, 4.5f, 4.5f);
			return (int)Mathf.Round(p.z) + 10 * (int)Mathf.Round(p.x) + 100 * (int)Mathf.Round(p.y);
		}, r => r.material.color);
		// At 115, cubes 0 to 99 make a full hundred and are red, 100 to 109 make a full ten and
		// are yellow, and 110 to 114 are loose and white.
		Assert.True(Player.RunUntil(() => digits() == "0115", 5f));
		Dictionary<int, Color> shown = cubes();
		Assert.Equal(Enumerable.Range(0, 115), shown.Keys.OrderBy(n => n));
		Assert.All(shown, c => Assert.Equal(colors[c.Key < 100 ? 2 : c.Key < 110 ? 1 : 0], c.Value));
		Assert.True(Player.RunUntil(() => digits() == "1000", 20f));
		shown = cubes();
		// At 1000 every cube belongs to a full thousand, so all take the last colour.
		Assert.Equal(1000, shown.Count);
		Assert.All(shown.Values, c => Assert.Equal(colors[3], c));
	}
}

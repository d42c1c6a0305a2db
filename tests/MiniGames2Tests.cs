/*
 * Plays five maths mini-games from their start with scripted drags and clicks, then checks what
 * each screen shows, scores and plays. Each test builds its screen in a StartMiniGame factory or
 * loads a registered scene. It lets the frame loop run briefly, then reads game state through
 * FindObjectsOfType and private fields read by reflection to choose its moves. Errors counts plays
 * of the clip that the last Screen call stored in the static error field, so Screen must run
 * before Errors means anything. TimeGained hooks Player.watch to add up clock rises while it waits
 * for the bonus message.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Fraction sums, Multiply, NumberTwins, NumericTower and Operaciones, each played from its start.</summary>
public class MiniGames2Tests : GameTest
{
	/// <summary>
	/// Overwritten by each Screen call; Errors compares played clips to it by reference, so it only
	/// counts the error clip of the most recently built screen.
	/// </summary>
	static AudioClip error;

	/// <summary>A game screen whose error sound plays the "error" clip.</summary>
	static MiniGameScreenInfo Screen(string name)
	{
		MiniGameScreenInfo info = Scenes.GameScreen(name, 60);
		info.errorSound = Scenes.Make("ErrorSound", Vector3.zero, info.transform);
		// The chained assignment stores this very clip in the static field, so later Errors calls
		// count plays of exactly this clip and of no other.
		info.errorSound.AddComponent<AudioSource>().clip = error = Scenes.Sound("error");
		return info;
	}

	/// <summary>
	/// A bare TextMesh object registered through Host.Prefab so the games can instantiate it for
	/// digits and labels.
	/// </summary>
	static GameObject TextPrefab()
	{
		GameObject t = new GameObject("Text");
		t.AddComponent<TextMesh>();
		return Host.Prefab(t);
	}

	static Transform Place(string name, float x, float y, MiniGameScreenInfo info)
	{
		return Scenes.Make(name, new Vector3(x, y, 0f), info.transform).transform;
	}

	static T Get<T>(object o, string field)
	{
		// GetField returns null when no non-public instance field of that name is declared on the
		// runtime type, and GetValue then throws NullReferenceException, so field names must match
		// the game classes exactly.
		return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	static T[] All<T>() where T : Component { return (T[])Object.FindObjectsOfType(typeof(T)); }

	/// <summary>
	/// Counts plays of this test's error clip in the shared played list by reference, so clips from
	/// other screens are not counted.
	/// </summary>
	static int Errors() { return AudioSource.played.FindAll(c => c == error).Count; }

	static int Secs(MiniGameScreenInfo info)
	{
		// Splits the timer text on spaces and colons into a label, minutes and seconds: "Tiempo
		// 1:05" gives "Tiempo", "1" and "05", which is 1*60 + 5 = 65 seconds.
		string[] t = info.timeLeftText.text.Split(' ', ':');
		return int.Parse(t[1]) * 60 + int.Parse(t[2]);
	}

	/// <summary>Runs until done and returns how many seconds the clock gained on the way.</summary>
	static int TimeGained(MiniGameScreenInfo info, Func<bool> done, float seconds)
	{
		// before holds the last reading and only rises are added up, so the normal countdown never
		// subtracts: readings of 50, 49 and then 59 give 0 + 10 = 10.
		int before = Secs(info), gained = 0;
		Player.watch = () => { int now = Secs(info); gained += Math.Max(0, now - before); before = now; };
		Assert.True(Player.RunUntil(done, seconds));
		// Cleared so later runs in the same test do not keep calling a closure over this screen.
		Player.watch = null;
		return gained;
	}

	/// <summary>The material name of the background that an equation shows, or null.</summary>
	static string Background(Transform equation)
	{
		Transform b = equation.Find("Background");
		// Null stands for the neutral state, such as an equation whose pieces have all been
		// dragged back out.
		return b == null ? null : b.renderer.material.name;
	}

	static GameObject Equation<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject("Equation");
		T eq = go.AddComponent<T>();
		foreach (string f in new string[] { "targetMaterial", "greenMaterial", "redMaterial" }) {
			// The art name is the field name without "Material", so greenMaterial loads "green";
			// Background compares against these names.
			typeof(T).GetField(f).SetValue(eq, Scenes.Art(f.Replace("Material", "")));
		}
		// Filled by reflection so the same helper serves both I2Equation and OPEquation.
		typeof(T).GetField("textPrefab").SetValue(eq, TextPrefab());
		return Host.Prefab(go);
	}

	static bool Sums(I2Fraction a, I2Fraction b, I2Fraction r)
	{
		// Checks a + b == r by cross-multiplying, with no division: for 1/2 + 1/3 against 5/6,
		// (1*3 + 1*2)*6 = 30 and 5*2*3 = 30, so the sum holds.
		return (a.numerador * b.denominador + b.numerador * a.denominador) * r.denominador == r.numerador * a.denominador * b.denominador;
	}

	[Fact]
	public void FractionSumsScoresRightSumsRefusesAWrongOneAndEndsTheRoundWithExtraTime()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo screen = Screen("FractionSums");
			Ralteza2Logic logic = screen.gameObject.AddComponent<Ralteza2Logic>();
			I2Challenge c = new I2Challenge();
			c.numEquations = c.numArguments = 2;
			c.singleDigit = true;
			c.extraTime = 10;
			logic.challenges = new I2Challenge[] { c };
			logic.fractionMaterial = Scenes.Art("fraction");
			logic.integerMaterial = Scenes.Art("integer");
			logic.piecesPosition = Place("Pieces", 30f, 45f, screen);
			logic.equationsPosition = Place("Equations", -20f, 20f, screen);
			logic.textPrefab = TextPrefab();
			logic.equationPrefab = Equation<I2Equation>();
			return screen.gameObject;
		});
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		Player.Run(0.1f);
		List<I2Piece> tray = new List<I2Piece>(All<I2Piece>());
		// Two equations of two arguments each need four pieces, yet the test expects twelve in the
		// tray.
		Assert.Equal(12, tray.Count);
		I2Equation[] equations = All<I2Equation>();
		Vector3 away = new Vector3(0f, -10f, 0f);

		// A pair that does not add up to the result: the equation turns red, the error sounds.
		I2Fraction r = Get<I2Fraction>(equations[0], "result");
		Vector3[] slots = Get<Vector3[]>(equations[0], "slotPositions");
		// Picks a piece that makes equation 0's result with no other piece in the tray, so any
		// partner is wrong; b is simply some other piece.
		I2Piece a = tray.Find(p => !tray.Exists(q => q != p && Sums(p.fraction, q.fraction, r)));
		I2Piece b = tray.Find(p => p != a);
		Drag(a.transform.position, slots[0]);
		Drag(b.transform.position, slots[1]);
		Assert.Equal("red", Background(equations[0].transform));
		Assert.Equal(1, Errors());
		// A second passes before both pieces are dragged back out, after which the equation shows
		// no background at all.
		Player.Run(1f);
		Drag(slots[0], away);
		Drag(slots[1], away);
		Assert.Null(Background(equations[0].transform));

		// Right pairs: each equation turns green and scores; the last one ends the round.
		for (int i = 0; i < 2; i++) {
			Player.Run(1f);
			r = Get<I2Fraction>(equations[i], "result");
			slots = Get<Vector3[]>(equations[i], "slotPositions");
			// Picks a piece that has some partner making this result, and then that partner. Both
			// are removed from tray so the next pass cannot pick pieces already placed.
			a = tray.Find(p => tray.Exists(q => q != p && Sums(p.fraction, q.fraction, r)));
			b = tray.Find(q => q != a && Sums(a.fraction, q.fraction, r));
			tray.Remove(a);
			tray.Remove(b);
			Drag(a.transform.position, slots[0]);
			Drag(b.transform.position, slots[1]);
			Assert.Equal("green", Background(equations[i].transform));
			// Five points per right equation: 00005 after the first and 00010 after the second.
			Assert.Equal("Puntos: " + (5 * i + 5).ToString("00000"), info.scoreText.text);
		}
		// The last right sum should add exactly the challenge's extraTime of 10 seconds by the
		// time the message shows.
		Assert.Equal(10, TimeGained(info, () => info.messageDisplay.active, 1f));
		Assert.Equal("\n¡Ganaste 10 segundos de tiempo extra!", info.messageDisplay.GetComponent<GUIText>().text);
		Player.Run(2f);
		Assert.False(info.messageDisplay.active);
		// Once the message has cleared, a new round is expected with a fresh tray of 12 pieces and
		// a single I2Equations.
		Assert.Equal(12, All<I2Piece>().Length);
		Assert.Single(All<I2Equations>());
	}

	static GameObject Marker(string name)
	{
		GameObject m = new GameObject(name);
		// The material is named after the marker, so the tests tell tick from cross by material
		// name.
		m.AddComponent<MULError>().material = Scenes.Art(name);
		return Host.Prefab(m);
	}

	[Fact]
	public void MultiplyShowsAOneDigitMultiplierAndItsTrayMarksAWrongFillAndScoresTheRightOne()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo screen = Screen("Multiply");
			MultiplyLogic logic = screen.gameObject.AddComponent<MultiplyLogic>();
			logic.rowHeight = 10f;
			logic.multiplicationPosition = Place("Multiplication", 10f, 20f, screen);
			logic.piecesPosition = Place("Tray", 40f, 20f, screen);
			logic.digitPrefab = TextPrefab();
			logic.barMaterial = logic.spaceMaterial = logic.pieceMaterial = Scenes.Art("tile");
			logic.win = Scenes.Sound("win");
			logic.lose = Scenes.Sound("lose");
			logic.okPrefab = Marker("tick");
			logic.errorPrefab = Marker("cross");
			MULChallenge c = new MULChallenge();
			c.multiplicandoLen = 2;
			c.multiplicadorLen = 1;
			// A two-digit multiplicand, a one-digit multiplier, one hidden row digit and one
			// hidden product digit: two pieces are expected in the tray.
			c.rowHide = c.resultHide = 1;
			c.points = 10;
			c.extraTime = 5;
			logic.challenges = new MULChallenge[] { c };
			return screen.gameObject;
		});
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		Player.Run(0.1f);
		MultiplyLogic game = Find<MultiplyLogic>();
		List<MULSpace> spaces = Get<List<MULSpace>>(game, "spaces");
		List<MULPiece> pieces = Get<List<MULPiece>>(game, "pieces");
		// A one-digit multiplier: the "x" stands one column left of the units. One row digit and
		// one product digit hidden: a tray of two rows, within its height (2*8+4) of its place.
		Assert.Equal(4f, Array.Find(All<TextMesh>(), t => t.text == "x").transform.position.x);
		Assert.Equal(2, pieces.Count);
		foreach (MULPiece p in pieces) {
			Assert.InRange(p.transform.position.y, 10f, 30f);
		}

		// Both spaces filled the wrong way round: the cross shows and the error sounds.
		MULPiece p0 = pieces[0], p1 = pieces[1];
		// The values must differ so that swapping the two pieces is certain to be wrong.
		Assert.NotEqual(p0.pieceValue, p1.pieceValue);
		Vector3 tray0 = p0.transform.position;
		// p0 goes to space 1 and p1 to space 0, the reverse of the pairing used below as the right
		// fill.
		Drag(tray0, spaces[1].position);
		Drag(p1.transform.position, spaces[0].position);
		Assert.Equal("cross", Find<MULError>().material.name);
		Assert.Equal(1, Errors());

		// Moved right: the tick shows, then the points and the extra time.
		Drag(spaces[1].position, new Vector3(-30f, 0f, 0f));
		// Dropped on an empty spot, p0 must be back at its tray position after 0.2 seconds.
		Player.Run(0.2f);
		Assert.Equal(tray0, p0.transform.position);
		// p1 moves from space 0 to space 1, then p0 goes from the tray into space 0, which
		// completes the right fill.
		Drag(spaces[0].position, spaces[1].position);
		Drag(tray0, spaces[0].position);
		Assert.Contains(All<MULError>(), m => m.material.name == "tick");
		Assert.Equal(5, TimeGained(info, () => info.messageDisplay.active, 1f));
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		// The count stays at one, so the right fill plays no error.
		Assert.Equal(1, Errors());
	}

	[Fact]
	public void NumberTwinsLinksAPairOfTenRefusesOtherPairsAndAClearedBoardGivesExtraTime()
	{
		StartMiniGame(() => {
			MiniGameScreenInfo screen = Screen("NumberTwins");
			screen.gameObject.AddComponent<NTBoard>();
			NumberTwins_Logic logic = screen.gameObject.AddComponent<NumberTwins_Logic>();
			logic.totalTime = 60;
			logic.placement = Host.Prefab(new GameObject("Cell")).transform;
			// Nine tile prefabs valued 1 to 9, each face carrying a box collider so that clicks
			// reach NTMouseDetection.
			for (int i = 0; i < 9; i++) {
				GameObject tile = new GameObject("Tile" + (i + 1));
				tile.AddComponent<NTTitleMovement>().valueBlock = i + 1;
				GameObject face = Scenes.Quad("Face", tile.transform);
				Scenes.Box(face, new Vector3(0.9f, 0.9f, 0.2f), false);
				face.AddComponent<NTMouseDetection>();
				logic.prefabs[i] = Host.Prefab(tile).transform;
			}
			logic.clipWin = Scenes.Sound("win");
			logic.clipWrong = Scenes.Sound("wrong");
			logic.clipPiece = Scenes.Sound("piece");
			logic.lineMaterial = Scenes.Art("line");
			logic.lineWidth = 0.2f;
			NTChallenge c = new NTChallenge();
			c.totalTimes = 1;
			c.columns = 2;
			c.pointsPerChallenge = 10;
			c.timePerChallenge = 5;
			logic.challenges = new NTChallenge[] { c };
			return screen.gameObject;
		});
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		NumberTwins_Logic game = Find<NumberTwins_Logic>();
		List<NTTitleMovement> tiles = new List<NTTitleMovement>(All<NTTitleMovement>());
		// With two columns and one repeat, the board is expected to hold four tiles, which makes
		// two pairs of ten.
		Assert.Equal(4, tiles.Count);

		// Two tiles that do not make ten: the first one greys, then both clear and the wrong sound plays.
		NTTitleMovement a = tiles[0];
		// Any tile whose value and a's do not add up to 10; a should grey on the first click and
		// turn white again after the second.
		NTTitleMovement b = tiles.Find(t => t.valueBlock + a.valueBlock != 10);
		Player.Click(a.transform.position);
		Assert.Equal(Color.gray, a.GetComponentInChildren<Renderer>().material.color);
		Player.Click(b.transform.position);
		Assert.Equal(Color.white, a.GetComponentInChildren<Renderer>().material.color);
		Assert.Same(game.clipWrong, AudioSource.played[AudioSource.played.Count - 1]);
		Assert.Equal("Puntos: 00000", info.scoreText.text);

		// Pairs of ten: a line links each, it scores, and the tiles go; the empty board gives time.
		for (int i = 1; i <= 2; i++) {
			a = tiles[0];
			// The partner that makes 10 with a; both leave the list so the second pass uses the
			// other pair.
			b = tiles.Find(t => t != a && t.valueBlock + a.valueBlock == 10);
			tiles.Remove(a);
			tiles.Remove(b);
			Player.Click(a.transform.position);
			Player.Click(b.transform.position);
			Assert.Same(game.clipWin, AudioSource.played[AudioSource.played.Count - 1]);
			Assert.NotNull(GameObject.Find("LineAnchor"));
			Assert.Equal("Puntos: " + (10 * i).ToString("00000"), info.scoreText.text);
			// Only the first pair is waited on. Unity's overloaded == makes destroyed objects
			// compare equal to null, which is how the removed tiles are detected.
			if (i == 1) {
				Player.Run(1f);
				Assert.True(a == null && b == null);
			}
		}
		// Up to 1.2 seconds for the last pair to clear and the bonus message to show.
		Assert.Equal(5, TimeGained(info, () => info.messageDisplay.active, 1.2f));
		Assert.Equal("¡Ganaste 5 segundos de tiempo extra!", info.messageDisplay.GetComponent<GUIText>().text);
		Player.Run(2.1f);
		Assert.False(info.messageDisplay.active);
		// A fresh board of four tiles after the message clears.
		Assert.Equal(4, All<NTTitleMovement>().Length);
	}

	[Fact]
	public void NumericTowerOvershootLosesAndKeepsThePatternThenReachingTheGoalScoresWithExtraTime()
	{
		// Registers the scenes, loads scene 2 and presses X to start, instead of building the
		// screen here.
		Scenes.Register();
		Host.Load(2);
		Player.Run(0.1f);
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		NumericTower_Logic game = Find<NumericTower_Logic>();
		int goal = Get<int>(game, "goal");
		// Keeps only blocks that are wired to the game logic.
		Click[] blocks = Array.FindAll(All<Click>(), c => c.logic != null);
		// Counts down from 9 to a value that does not divide the goal, so blocks of that value
		// cannot reach it exactly: for goal 18, 9 divides it, so v becomes 8.
		int v = 9;
		while (goal % v == 0) {
			v--;
		}

		// A block that cannot make the goal passes it: the lose sound, no points, same goal again.
		Player.Click(Array.Find(blocks, c => c.valorBloque == v).transform.position);
		Assert.True(Player.RunUntil(() => AudioSource.played.Contains(game.clipLose), 5f));
		Assert.Equal("Puntos: 00000", info.scoreText.text);
		Player.Run(2f);
		// After the lose feedback has played out, the same goal must still be set.
		Assert.Equal(goal, Get<int>(game, "goal"));

		// Blocks of one reach it exactly: 25 points and 5 seconds more.
		Player.Click(Array.Find(blocks, c => c.valorBloque == 1).transform.position);
		Assert.Equal(5, TimeGained(info, () => info.scoreText.text == "Puntos: 00025", 12f));
		Assert.Same(game.clipWin, AudioSource.played[AudioSource.played.Count - 1]);
	}

	static GameObject Operaciones(int numEquations, bool withMultiply)
	{
		// One operation per equation with single digits and a 7-second bonus; multiplication is
		// offered only when withMultiply is set.
		MiniGameScreenInfo screen = Screen("Operaciones");
		OperacionesLogic logic = screen.gameObject.AddComponent<OperacionesLogic>();
		OPChallenge c = new OPChallenge();
		c.numEquations = numEquations;
		c.numOperations = 1;
		c.singleDigit = true;
		c.withMultiply = withMultiply;
		c.extraTime = 7;
		logic.challenges = new OPChallenge[] { c };
		logic.addMaterial = Scenes.Art("plus");
		logic.subtractMaterial = Scenes.Art("minus");
		logic.multiplyMaterial = Scenes.Art("times");
		logic.piecesPosition = Place("Pieces", 35f, 20f, screen);
		logic.equationsPosition = Place("Equations", -20f, 20f, screen);
		logic.equationPrefab = Equation<OPEquation>();
		return screen.gameObject;
	}

	[Fact]
	public void OperacionesRefusesAWrongSignAndATakenCellThenRightSignsScoreAndEndTheRound()
	{
		StartMiniGame(() => Operaciones(2, false));
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		Player.Run(0.1f);
		OPTarget[] cells = All<OPTarget>();
		OPPiece[] signs = All<OPPiece>();
		Assert.Equal(2, signs.Length);
		Vector3 cellA = cells[0].transform.position, cellB = cells[1].transform.position;
		// Matches each sign to the operator its cell expects; with two cells and two signs the
		// other sign must fit cell B, which the next assert checks.
		OPPiece forA = Array.Find(signs, p => p.op == Get<OPOps>(cells[0], "op"));
		OPPiece forB = Array.Find(signs, p => p != forA);
		Assert.Equal(Get<OPOps>(cells[1], "op"), forB.op);

		// The wrong sign in A: red and the error; A's own sign on the taken cell: refused, the error.
		Drag(forB.transform.position, cellA);
		// A cell sits under its equation, so the background is looked up on the cell's parent.
		Assert.Equal("red", Background(cells[0].transform.parent));
		Player.Run(1f);
		Vector3 home = forA.transform.position;
		// B's wrong sign still fills A, so dropping A's own sign there is refused and it must
		// return home; that makes the second error.
		Drag(home, cellA);
		Player.Run(1.5f);
		Assert.Equal(home, forA.transform.position);
		Assert.Equal(2, Errors());

		// Moved to B it is right there: green, points; then A's sign ends the round.
		Drag(cellA, cellB);
		Assert.Null(Background(cells[0].transform.parent));
		Assert.Equal("green", Background(cells[1].transform.parent));
		Assert.Equal("Puntos: 00005", info.scoreText.text);
		Player.Run(1f);
		Vector3 placed = forB.transform.position;
		// Dragging from cellB should leave the placed right sign where it is.
		Drag(cellB, cellA);
		Assert.Equal(placed, forB.transform.position);
		Drag(home, cellA);
		Assert.Equal("Puntos: 00010", info.scoreText.text);
		Assert.Equal(7, TimeGained(info, () => info.messageDisplay.active, 1f));
		Assert.Equal(2, Errors());

		// One equation with multiplication on: its round is drawn and shows one sign.
		Player.Reset();
		// The second game starts on a task with a 10-second limit, so a round that never draws
		// fails the assert instead of hanging the test.
		Assert.True(Task.Run(() => StartMiniGame(() => Operaciones(1, true))).Wait(10000), "the round is never drawn");
		Assert.Single(All<OPPiece>());
	}
}

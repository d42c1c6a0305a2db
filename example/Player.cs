using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's and the player's hands: runs frames, answers the page's calls as the page does, and
/// points and clicks the mouse.
/// </summary>
public static class Player
{
	/// <summary>What the page answers GetInitialInfo with: the saved state, the id and the user.</summary>
	public static string save = "", id = "alumno-1", user = "Alumno";
	/// <summary>Called after every frame, to show what changed.</summary>
	public static Action watch;
	static int pageCallsAnswered;

	/// <summary>A new run: the engine forgets everything, the page has no save.</summary>
	public static void Reset()
	{
		Host.Reset();
		pageCallsAnswered = 0;
		save = "";
		watch = null;
	}

	public static void Run(float seconds) { RunUntil(() => false, seconds); }

	/// <summary>Runs frames until done or until the seconds pass; true when done.</summary>
	public static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds; t += Time.deltaTime) {
			if (done()) {
				return true;
			}
			Host.Frame();
			AnswerPage();
			if (watch != null) {
				watch();
			}
		}
		return done();
	}

	/// <summary>The page's part: it answers GetInitialInfo by calling back the named object.</summary>
	static void AnswerPage()
	{
		for (; pageCallsAnswered < Application.calls.Count; pageCallsAnswered++) {
			PageCall call = Application.calls[pageCallsAnswered];
			if (call.name == "GetInitialInfo") {
				GameObject target = GameObject.Find((string)call.args[0]);
				target.SendMessage((string)call.args[1], save);
				target.SendMessage((string)call.args[2], id);
				target.SendMessage((string)call.args[3], user);
			}
		}
	}

	/// <summary>Presses and releases the mouse over a world point that the main camera sees.</summary>
	public static void Click(Vector3 world) { ClickScreen(Camera.main.WorldToScreenPoint(world)); }

	/// <summary>Presses and releases the mouse over a viewport point, where GUI elements are.</summary>
	public static void ClickViewport(Vector3 viewport) { ClickScreen(new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f)); }

	public static void ClickScreen(Vector3 screen)
	{
		Input.mousePosition = screen;
		Input.SetMouseButton(true);
		Run(0.1f);
		Input.SetMouseButton(false);
		Run(0.1f);
	}

	/// <summary>The number that a HUD counter shows: its digit tiles, named by digit, that face the player.</summary>
	public static string Digits(Component counter)
	{
		SortedDictionary<float, string> digits = new SortedDictionary<float, string>();
		foreach (MeshRenderer tile in counter.GetComponentsInChildren<MeshRenderer>()) {
			if (tile.transform.parent != counter.transform && Quaternion.Angle(tile.transform.rotation, Quaternion.identity) < 45f) {
				digits[tile.transform.position.x] = tile.name;
			}
		}
		return string.Join("", digits.Values);
	}

	/// <summary>The health quadrants that the HUD shows.</summary>
	public static int Quadrants(HudHealth health)
	{
		int n = 0;
		foreach (Transform t in health.transform) {
			n++;
		}
		return n;
	}
}

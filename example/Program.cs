/*
 * Drives a scripted play-through and prints what changes on screen. Main hangs Show on
 * Player.watch, registers the scenes, loads the hub and then plays each step in order. Each step
 * waits with RunUntil for a condition or a time limit. After every frame, Show collects the level,
 * the HUD and the visible texts. Print keeps the last value seen for each key in shown and writes
 * a line only when that value is new or changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does what the host does: registers the scenes, loads the hub and runs frames, with the player's
/// input and the page's answers, printing what the player would see as it changes.
/// </summary>
public static class Program
{
	static Dictionary<string, string> shown = new Dictionary<string, string>();

	public static void Main()
	{
		// Set before the first load, so frames run while the hub loads are reported too.
		Player.watch = Show;
		Scenes.Register();
		Host.Load(1);
		Player.RunUntil(() => GameObject.Find("Avatar") != null, 5f);

		Say("The player walks forward, over the jewel, into the NumericTower zone.");
		Input.SetAxis("Vertical", 1f);
		Player.RunUntil(() => Object.FindObjectsOfType(typeof(GUIActionButton)).Length > 0, 10f);
		Input.SetAxis("Vertical", 0f);
		Player.Run(0.5f);

		Say("The player clicks the action button.");
		// ClickViewport multiplies by the screen size, and a GUITexture's position is in viewport
		// units, so the button's own position hits its centre.
		Player.ClickViewport(((GUIActionButton)Object.FindObjectsOfType(typeof(GUIActionButton))[0]).transform.position);
		Player.RunUntil(() => Application.loadedLevel == 2, 5f);
		Player.Run(0.5f);

		Say("The player presses a key on the welcome screen.");
		Input.PressKey(KeyCode.X);
		Player.Run(0.5f);

		Say("The player clicks the tower block of value 1.");
		// Only the first block with value 1 and a logic set is clicked; break stops after it.
		foreach (Click block in (Click[])Object.FindObjectsOfType(typeof(Click))) {
			if (block.valorBloque == 1 && block.logic != null) {
				Player.Click(block.transform.position);
				break;
			}
		}
		Say("The player waits for the time to run out.");
		Player.RunUntil(() => Object.FindObjectsOfType(typeof(GameOverScreenInfo)).Length > 0, 60f);
		Player.Run(2f);

		Say("The player presses a key on the game-over screen.");
		Input.PressKey(KeyCode.X);
		Player.RunUntil(() => Application.loadedLevel == 1 && GameObject.Find("Avatar") != null, 5f);
		Player.Run(1.5f);
	}

	static void Say(string what) { Console.WriteLine("== " + what); }

	static void Show()
	{
		Print("level", Application.loadedLevel.ToString());
		// Takes the first HUD found; when its camera is disabled, the counters are not read and
		// the HUD shows as hidden.
		HUD hud = (HUD)Object.FindObjectsOfType(typeof(HUD))[0];
		Print("HUD", !hud.hudCamera.enabled ? "hidden" : "jewels " + Player.Digits(hud.jewels)
			+ ", experience " + Player.Digits(hud.videogames) + ", health " + Player.Quadrants(hud.health));
		foreach (GUIText text in (GUIText[])Object.FindObjectsOfType(typeof(GUIText))) {
			if (text.enabled && text.text != "") {
				// The hash remainder tells apart texts with the same name, so each keeps its own
				// entry in shown; newlines become " / " to keep one output line.
				Print("text " + text.name + " #" + text.GetHashCode() % 1000, text.text.Replace("\n", " / "));
			}
		}
		foreach (TextMesh text in (TextMesh[])Object.FindObjectsOfType(typeof(TextMesh))) {
			Print("text " + text.name + " #" + text.GetHashCode() % 1000, text.text.Replace("\n", " / "));
		}
	}

	static void Print(string what, string value)
	{
		string old;
		// A key prints once when first seen, then only on change; "level" prints 1 at load and
		// again when it turns 2.
		if (!shown.TryGetValue(what, out old) || old != value) {
			shown[what] = value;
			// Time is padded to six characters, so 3.5 seconds prints as "  3.50s  level: 1".
			Console.WriteLine(Time.time.ToString("0.00").PadLeft(6) + "s  " + what + ": " + value);
		}
	}
}

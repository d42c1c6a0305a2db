// Stand-in for the Unity engine: Color, Random, Time, Debug, WaitForSeconds and the engine's enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }

		public static Color operator +(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
		/// <summary>
		/// This stub compares the four channels exactly, while Unity compares colours as Vector4
		/// values, which counts very close colours as equal.
		/// </summary>
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public override bool Equals(object other) { return other is Color && this == (Color)other; }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString() { return "RGBA(" + r.ToString("F3") + ", " + g.ToString("F3") + ", " + b.ToString("F3") + ", " + a.ToString("F3") + ")"; }
	}

	public static class Random
	{
		/// <summary>
		/// The generator starts from seed 0, so every run draws the same numbers until seed is set;
		/// Unity seeds its generator differently at startup.
		/// </summary>
		static System.Random random = new System.Random(0);

		/// <summary>HOST: setting it reseeds the generator, so a run can be repeated.</summary>
		public static int seed { set { random = new System.Random(value); } }

		/// <summary>max is excluded; an empty range gives min.</summary>
		public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }

		/// <summary>Both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static float value { get { return random.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }
	}

	public static class Time
	{
		/// <summary>HOST: the fixed length of every frame, in seconds.</summary>
		public const float step = 0.02f;
		internal static long frameCount;

		/// <summary>
		/// Every frame lasts exactly step here, so after 50 frames time is 1 second; in Unity,
		/// deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime { get { return step; } }
		public static float time { get { return (float)(frameCount * (double)step); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>What StartCoroutine returns; yielding it waits until that coroutine ends.</summary>
	public class Coroutine
	{
		internal Stack<System.Collections.IEnumerator> stack = new Stack<System.Collections.IEnumerator>();
		internal MonoBehaviour owner;
		internal float waitUntil;
		internal Coroutine waitFor;
		internal long lastStep;
		internal bool done;
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }
	public enum ForceMode { Impulse = 1 }
	public enum CameraClearFlags { Skybox = 1 }
	public enum WrapMode { Default = 0, Loop = 2, ClampForever = 8 }

	public enum KeyCode
	{
		None = 0, Escape = 27,
		Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		H = 104, T = 116, X = 120,
		Keypad1 = 257, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9
	}
}

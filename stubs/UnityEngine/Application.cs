// Stand-in for the Unity engine: Application, with the level loading and the calls to the web page
// that hosts the game (Application.ExternalCall), which this stand-in records and prints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		internal static int loaded;

		public static int loadedLevel { get { return loaded; } }

		/// <summary>The level loads at the end of the frame, once every script of this frame has run.</summary>
		public static void LoadLevel(int index) { Engine.levelToLoad = index; }

		/// <summary>HOST: every call made to the page, in order; the host answers as the page does.</summary>
		public static readonly List<PageCall> calls = new List<PageCall>();

		public static void ExternalCall(string functionName, params object[] args)
		{
			calls.Add(new PageCall(functionName, args));
			Console.WriteLine("page <- " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}

	/// <summary>HOST: one call to the page: the function's name and its arguments.</summary>
	public class PageCall
	{
		public readonly string name;
		public readonly object[] args;

		public PageCall(string name, object[] args)
		{
			this.name = name;
			this.args = args;
		}
	}
}

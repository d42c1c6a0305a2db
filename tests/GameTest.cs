using System;
using UnityEngine;
using Xunit;

// The engine's state is global, as Unity's is: one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Every test starts a new run and ends with no script having thrown.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest() { Player.Reset(); }

	public void Dispose() { Assert.Empty(Host.exceptions); }

	/// <summary>The example's hub, loaded as the player starts it, once the avatar is in.</summary>
	protected static GameManager StartHub()
	{
		Scenes.Register();
		Host.Load(1);
		Assert.True(Player.RunUntil(() => GameObject.Find("Avatar") != null, 2f));
		return GameObject.Find("_GameManager").GetComponent<GameManager>();
	}

	/// <summary>
	/// A mini-game's scene as the editor saves one, with this game screen between the welcome and
	/// game-over screens, loaded and taken past the welcome screen with a key: the game is on.
	/// </summary>
	protected static MiniGameManagement StartMiniGame(Func<GameObject> gameScreen)
	{
		Scenes.Register();
		GameObject gm = null, screen = null;
		Host.Build(() => {
			gm = Scenes.GameManagerPrefab();
			screen = Host.Prefab(gameScreen());
		});
		Host.Scene(3, () => Scenes.MiniGameScene(gm, screen));
		Host.Load(3);
		Player.Run(0.1f);
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		return Find<MiniGameManagement>();
	}

	/// <summary>Drags with the mouse from one world point to another that the main camera sees.</summary>
	protected static void Drag(Vector3 from, Vector3 to)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(from);
		Input.SetMouseButton(true);
		Player.Run(0.1f);
		Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		Player.Run(0.1f);
		Input.SetMouseButton(false);
		Player.Run(0.1f);
	}

	protected static T Find<T>() where T : Component
	{
		return (T)UnityEngine.Object.FindObjectsOfType(typeof(T))[0];
	}
}

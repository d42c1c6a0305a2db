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

	protected static T Find<T>() where T : Component
	{
		return (T)UnityEngine.Object.FindObjectsOfType(typeof(T))[0];
	}
}

/*
 * Checks a fresh start of the hub. The game manager first asks the page for initial info, naming
 * its callbacks. The avatar stands at the checkpoint with its camera and a full HUD. The iris
 * opens and is removed. Reloading scene 1 keeps the one persistent game manager.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void HubStartsWithPersistentManagerAvatarAtCheckpointAndIrisOpening()
	{
		GameManager gm = StartHub();

		Assert.Equal("GetInitialInfo", Application.calls[0].name);
		Assert.Equal(new object[] { "_GameManager", "SetSave", "SetID", "SetUser" }, Application.calls[0].args);
		Assert.Equal(new Vector3(0f, 0.1f, 0f), GameObject.Find("Avatar").transform.position);
		Assert.NotNull(GameObject.Find("Camera").GetComponent<AvatarCamera>());
		HUD hud = Find<HUD>();
		Assert.True(hud.hudCamera.enabled);
		Assert.Equal(4, Player.Quadrants(hud.health));
		Assert.Equal("0", Player.Digits(hud.jewels));
		Assert.True(gm.avatarEnabled);

		IrisCamera iris = Find<IrisCamera>();
		Player.Run(1f);
		Assert.Equal(iris.open, iris.irisMaterial.GetFloat("_Radius"));
		// Unity's overloaded equality makes a destroyed component compare equal to null, so this
		// passes once the iris object has been destroyed after opening.
		Assert.True(iris == null);

		Host.Load(1);
		Player.Run(0.1f);
		Assert.Same(gm, GameObject.Find("_GameManager").GetComponent<GameManager>());
		Assert.Single(Object.FindObjectsOfType(typeof(GameManager)));
	}
}

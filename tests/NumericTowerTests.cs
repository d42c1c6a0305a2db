using UnityEngine;
using Xunit;

public class NumericTowerTests : GameTest
{
	[Fact]
	public void ClickingBlockOneBuildsTheTowerToTheGoalAndScores()
	{
		Scenes.Register();
		Host.Load(2);
		Player.Run(0.1f);
		Input.PressKey(KeyCode.X);
		Player.Run(0.1f);
		MiniGameScreenInfo info = Find<MiniGameScreenInfo>();
		Assert.Equal("Puntos: 00000", info.scoreText.text);
		foreach (Click block in (Click[])Object.FindObjectsOfType(typeof(Click))) {
			if (block.valorBloque == 1 && block.logic != null) {
				Player.Click(block.transform.position);
			}
		}
		Assert.True(Player.RunUntil(() => info.scoreText.text == "Puntos: 00025", 12f));
	}
}

/*
 * Setup shows the end message, and fetching it also reports the result.
 */
using UnityEngine;

public class GameOverScreenInfo : BasicScreenInfo {
	public GUIText gameOverText;

	public override void Setup(MiniGameManagement mgmgr) {
		base.Setup(mgmgr);
		gameOverText.text = miniGameManager.GetEndMessage();
	}
}

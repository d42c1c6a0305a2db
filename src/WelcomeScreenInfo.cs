/*
 * Setup shows the goal text for the player's current level.
 */
using UnityEngine;

public class WelcomeScreenInfo : BasicScreenInfo {
	public GUIText welcomeText;

	public override void Setup(MiniGameManagement mgmgr) {
		base.Setup(mgmgr);
		welcomeText.text = miniGameManager.GetStartupMessage();
	}
}

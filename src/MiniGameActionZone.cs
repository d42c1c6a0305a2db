using UnityEngine;

/// <summary>
/// An action zone that starts a mini-game. On a permitted action it removes its prompt, disables
/// itself and hides its projector, then has the GameManager record this position and push the
/// mini-game scene.
/// </summary>
public class MiniGameActionZone : ActionZone
{
	public int miniGameScene;
	protected GameManager gameManager;
	
	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
	}

	public override void DoAction()
	{
		if (!this.actionEnabled || !this.gameManager.avatarEnabled)
			return;
		
		DestroyActionButton();
		// Cleared so that repeated DoAction calls return early.
		this.actionEnabled = false;
		if (this.projector)
			this.projector.enabled = false;
		
		this.gameManager.EnterVideogameAt(this.transform.position);
		this.gameManager.PushLevel(this.miniGameScene);
	}
}

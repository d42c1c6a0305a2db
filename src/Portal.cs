/*
 * When an object tagged Avatar enters the trigger, passes the portal's position to the
 * GameManager, then loads, pushes or pops levels according to type. The level field is used only
 * by Plain and PushLevel.
 */
using UnityEngine;
using System;

public class Portal : MonoBehaviour
{
	public enum Type
	{
		Plain,
		PushLevel,
		PopLevel,
		PopAllLevels
	}

	public Type type;
	public int level;

	private GameManager gameManager;

	public void Awake()
	{
		// Note: this assumes there is only one level manager per scene.
		GameObject goLevelManager = GameObject.Find("__LevelManager");
		LevelManager levelManager = goLevelManager.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
	}

	public void OnTriggerEnter(Collider collider)
	{
		GameObject go = collider.gameObject;

		if (go.tag != "Avatar")
			return;

		// The portal position is passed to the GameManager before any level change is requested.
		gameManager.EnterPortalAt(transform.position);

		switch (type)
		{
		case Type.Plain:
			gameManager.LoadLevel(level, type);
			break;

		case Type.PushLevel:
			gameManager.PushLevel(level);
			break;

		case Type.PopLevel:
			gameManager.PopLevel();
			break;

		case Type.PopAllLevels:
			gameManager.PopAllLevels();
			break;

		default:
			break;
		}
	}
}

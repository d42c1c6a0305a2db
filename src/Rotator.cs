/*
 * Turns the object about axis at speed degrees per second in FixedUpdate, and holds it still while
 * the avatar is disabled.
 */
using UnityEngine;

public class Rotator: MonoBehaviour
{
	public Vector3 axis = Vector3.up;
	public float speed = 30;

	private GameManager gameManager;
	private Transform thisTransform;

	public void Awake()
	{
		thisTransform = transform;

		// Note: this assumes there is only one level manager per scene.
		GameObject goLevelManager = GameObject.Find("__LevelManager");
		LevelManager levelManager = goLevelManager.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
	}

	public void FixedUpdate()
	{
		if (!gameManager.avatarEnabled)
			return;

		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so each step turns by
		// speed times that step.
		thisTransform.Rotate(axis, speed * Time.deltaTime);
	}
}

/*
 * Plays NPC animations and footstep sounds in response to the Walking, Running, Stopping and
 * AvatarDetection messages sent by NPCAI. Update sets the footsteps flag only while walking and
 * while the avatar is enabled. The HandleAudio coroutine polls that flag and alternates two
 * footstep clips at a rate scaled by the current speed factor.
 */
using UnityEngine;
using System.Collections;

public class NPCAnimation: MonoBehaviour
{
	private float walkSpeedFactor = 1.0f;
	private float runSpeedFactor = 3.0f;

	public GameObject npc;
	public AudioClip footstep1;
	public AudioClip footstep2;
	public AudioClip surprised;

	private Animation theAnimation;
	private bool isWalking;
	private bool footsteps;
	private float speedFactor;
	private AudioSource audioSource;
	private GameManager gameManager;

	public void Awake()
	{
		theAnimation = npc.animation;
		audioSource = audio;

		// Note: this assumes there is only one level manager per scene.
		GameObject goLevelManager = GameObject.Find("__LevelManager");
		LevelManager levelManager = goLevelManager.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
	}

	public void Start()
	{
		theAnimation.wrapMode = WrapMode.Loop;

		// ClampForever holds the last frame of the surprised animation instead of looping it, as
		// the other animations do.
		theAnimation["surprised"].wrapMode = WrapMode.ClampForever;

		StartCoroutine(HandleAudio());
	}

	public void Update()
	{
		footsteps = false;

		if (!isWalking)
			return;

		footsteps = true;

		if (!gameManager.avatarEnabled)
			footsteps = false;
	}

	public void Walking()
	{
		theAnimation.CrossFade("walk", 0.02f);
		theAnimation["walk"].speed = walkSpeedFactor;

		speedFactor = walkSpeedFactor;
		isWalking = true;
	}

	public void Running()
	{
		theAnimation.CrossFade("walk", 0.02f);
		theAnimation["walk"].speed = runSpeedFactor;

		speedFactor = runSpeedFactor;
		isWalking = true;
	}

	public void Stopping()
	{
		theAnimation.CrossFade("idle", 0.1f);
		isWalking = false;
	}

	/// <summary>
	/// Footsteps stop while the surprised animation plays, and walking resumes once its full length
	/// has passed.
	/// </summary>
	public IEnumerator AvatarDetection()
	{
		theAnimation.CrossFade("surprised", 0.02f);

		audioSource.clip = surprised;
		audioSource.volume = 1;
		audioSource.Play();

		isWalking = false;

		yield return new WaitForSeconds(theAnimation["surprised"].length);

		theAnimation.CrossFade("walk", 0.02f);
		isWalking = true;
	}

	private IEnumerator HandleAudio()
	{
		while (true)
		{
			while (!footsteps)
				yield return 0;

			int step = 0;

			while (footsteps)
			{
				audioSource.volume = 1;

				AudioClip clip = (step == 0) ? footstep1 : footstep2;

				audioSource.clip = clip;

				// A random pitch for each step keeps repeated footsteps from sounding the same.
				audioSource.pitch = Random.Range(0.5f, 6);
				audioSource.Play();

				step = 1 - step;

				// Example: with a 0.5 s clip, walking (factor 1) waits 0.35 s between steps and
				// running (factor 3) waits about 0.117 s.
				yield return new WaitForSeconds(clip.length * 0.7f / speedFactor);
			}
		}
	}
}

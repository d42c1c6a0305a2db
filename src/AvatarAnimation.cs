/*
 * Drives the avatar character's animations, trail and sounds from state methods such as Walking,
 * Jumping or Punching, each of which cross-fades a named clip and sets up the shared AudioSource.
 * While walking, Update picks idle, walk or run from AvatarMotor.currentSpeed and raises the
 * footsteps flag. The HandleAudio coroutine, started in Start, polls that flag to play alternating
 * footstep clips. The death coroutines end by sending DeathAnimationFinished and Punching sends
 * PunchEnded, so components on this GameObject learn when each sequence is over.
 */
using UnityEngine;
using System.Collections;

public class AvatarAnimation : MonoBehaviour {
	public GameObject character;
	
	public AudioClip footstep1;
	public AudioClip footstep2;
	public AudioClip jump;
	public AudioClip glide;
	public AudioClip spin;
	public AudioClip hitGround;
	public AudioClip stunned;
	public AudioClip dead;
	public AudioClip fallVoidDead;
	public AudioClip drown;
	public AudioClip punch;
	
	public float walkSpeedFactor = 1.5f;
	public float punchEndPause = 0.25f;
	public float pauseAfterDeath = 1.0f;
	public TrailRenderer trailRenderer;
	
	public GameObject firePrefab;
		
	// Default
	private string[] punches = new string[] {"punch"};
	
	private Animation theAnimation;
	private AvatarMotor motor;
	private bool isWalking;
	private bool footsteps;
	private AudioSource audioSource;
	private bool noJumpSound;
	
	private Transform thisTransform;
	
	private GameManager gameManager;
	
	/// <summary>
	/// character must have an Animation component, and a GameObject named "__LevelManager" must
	/// exist in the scene.
	/// </summary>
	public void Awake () {
		thisTransform = transform;
		theAnimation = character.animation;
		motor = GetComponent<AvatarMotor>();
		audioSource = audio;
			
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
	}

	public void Start () {
		// Looping is the default. One-shot clips use ClampForever so they hold their last frame
		// until another cross-fade replaces them.
		theAnimation.wrapMode = WrapMode.Loop;
		theAnimation["jump"].wrapMode = WrapMode.ClampForever;
		theAnimation["doublejump"].wrapMode = WrapMode.ClampForever;
		theAnimation["glide"].wrapMode = WrapMode.ClampForever;
		theAnimation["fall"].wrapMode = WrapMode.ClampForever;
		theAnimation["grab"].wrapMode = WrapMode.ClampForever;
		theAnimation["stun"].wrapMode = WrapMode.ClampForever;
		theAnimation["death"].wrapMode = WrapMode.ClampForever;
	
		foreach (string aPunch in punches) {
			theAnimation[aPunch].wrapMode = WrapMode.ClampForever;
		}
		
		// Walk and run play faster by walkSpeedFactor, and HandleAudio divides the footstep
		// interval by the same factor to keep the steps in time.
		theAnimation["run"].speed = walkSpeedFactor;
		theAnimation["walk"].speed = walkSpeedFactor;

		StartCoroutine(HandleAudio());
	}
	
	public void Update() {
		
		// The flag is cleared every frame, so footsteps stop as soon as walking, speed or the
		// avatar's enabled state stops setting it.
		footsteps = false;
		
		if (!isWalking) {
			return;
		}
		
		// Below 0.4 the character idles, below 1.0 it walks, and otherwise it runs; for example, a
		// speed of 0.7 gives walk.
		if (motor.currentSpeed < 0.4f) {			
			theAnimation.CrossFade("idle", 0.1f);
			
		} else {
			if (motor.currentSpeed < 1.0f) {
				theAnimation.CrossFade("walk");
			} else {
				theAnimation.CrossFade("run");
			}
			
			footsteps = true;		
			
			if (!gameManager.avatarEnabled) {
				footsteps = false;
			}
		}
	}
	
	public void Walking () {	
		isWalking = true;
		
		audioSource.volume = 0.2f;
		audioSource.pitch = 1.0f;
		audioSource.clip = hitGround;
		audioSource.Play();
		
		trailRenderer.enabled = false;
	}
	
	public void Falling () {
		isWalking = false;
		
		theAnimation.CrossFade("fall", 0.05f);
		
		trailRenderer.enabled = false;
	}
	
	public void Jumping () {
		isWalking = false;
		
		theAnimation.CrossFade("jump", 0.01f);
		
		// NoJumpSound silences only the next jump, because the flag is cleared below.
		if (!noJumpSound) {
			audioSource.volume = 1.0f;
			audioSource.pitch = 1.0f;
			audioSource.clip = jump;
			audioSource.Play();
		}
		
		trailRenderer.enabled = false;
		
		noJumpSound = false;
	}
	
	public void DoubleJump () {	
		theAnimation.CrossFade("doublejump", 0.05f);
		
		audioSource.volume = 1.0f;
		audioSource.pitch = 0.8f;
		audioSource.clip = jump;
		audioSource.Play();
	
		trailRenderer.enabled = false;
	}
	
	public void Gliding () {
		theAnimation.CrossFade("glide", 0.4f);
		
		audioSource.volume = 0.6f;
		audioSource.pitch = 0.7f;
		audioSource.clip = glide;
		audioSource.Play();
		
		trailRenderer.enabled = false;
	}
	
	public IEnumerator Punching () {
		isWalking = false;
		
		// The integer form of Random.Range excludes the upper bound, so the index always stays
		// inside the array.
		string selectedPunch = punches[Random.Range(0, punches.Length)];
		
		theAnimation.CrossFade(selectedPunch, 0.01f);
		
		audioSource.volume = 0.5f;
		audioSource.pitch = Random.Range(0.9f, 1.1f); 
		audioSource.clip = punch;
		audioSource.Play();
		
		// Waits for the full clip plus punchEndPause before reporting that the punch is over.
		yield return new WaitForSeconds(theAnimation[selectedPunch].length + punchEndPause);
		SendMessage("PunchEnded");
	}
	
	public void Spinning () {
		isWalking = false;
		
		theAnimation.CrossFade("spin", 0.2f);
		
		audioSource.volume = 0.8f;
		audioSource.pitch = 1.0f;
		audioSource.clip = spin;
		audioSource.Play();
		
		trailRenderer.enabled = true;
	}
	
	public void Grab () {
		isWalking = false;
		trailRenderer.enabled = false;
	
		theAnimation.CrossFade("grab", 0.3f);
		
		trailRenderer.enabled = false;
	}
	
	public void Climb () {
		isWalking = false;
		trailRenderer.enabled = false;
		
		theAnimation.CrossFade("climb", 0.05f);
		
		trailRenderer.enabled = false;
	}
	
	public void Hit () {
		isWalking = false;
		trailRenderer.enabled = false;
		
		theAnimation.CrossFade("idle", 0.05f);
	}
	
	public void ReceivedDamage () {
		audioSource.volume = 0.4f;
		audioSource.pitch = 1.0f;
		audioSource.clip = stunned;
		audioSource.Play();
	}
	
	public void ReceivedDamageNoJewelsHit () {
		audioSource.volume = 0.4f;
		audioSource.pitch = 1.0f;
		audioSource.clip = stunned;
		audioSource.Play();
	}
	
	public void Stunned () {
		isWalking = false;
		theAnimation.CrossFade("stun", 0.05f);
		trailRenderer.enabled = false;
	}
	
	/// <summary>
	/// Plays the death clip to its end, then the dead sound, then waits pauseAfterDeath before
	/// reporting.
	/// </summary>
	public IEnumerator HitDead () {
		isWalking = false;
		trailRenderer.enabled = false;
		
		theAnimation.CrossFade("death");
		yield return new WaitForSeconds(theAnimation["death"].length);

		audioSource.volume = 1.0f;
		audioSource.pitch = 1.0f;
		audioSource.clip = dead;
		audioSource.Play();
			
		yield return new WaitForSeconds(pauseAfterDeath);
		SendMessage("DeathAnimationFinished");
	}
	
	public IEnumerator VoidFallDead () {
		theAnimation.CrossFade("jump", 0.05f);
		isWalking = false;
		trailRenderer.enabled = false;
		
		audioSource.volume = 0.7f;
		audioSource.pitch = 1.0f;
		audioSource.clip = fallVoidDead;
		audioSource.Play();
		
		// Reports sooner than the other deaths: 0.3 seconds with the default pauseAfterDeath of 1.
		yield return new WaitForSeconds(pauseAfterDeath * 0.3f);
		SendMessage("DeathAnimationFinished");
	}
	
	public IEnumerator Drowning () {
		theAnimation.CrossFade("lavadeath", 0.05f);
		isWalking = false;
		trailRenderer.enabled = false;
		
		audioSource.volume = 0.7f;
		audioSource.pitch = 1.0f;
		audioSource.clip = drown;
		audioSource.Play();
		
		yield return new WaitForSeconds(pauseAfterDeath);
		SendMessage("DeathAnimationFinished");
	}
	
	public IEnumerator Burning () {
		GameObject go = Instantiate(firePrefab, thisTransform.position, Quaternion.identity) as GameObject;
		// Parenting the fire to the avatar keeps it following the avatar.
		go.transform.parent = thisTransform;
		theAnimation.CrossFade("lavadeath", 0.05f);
		isWalking = false;
		trailRenderer.enabled = false;
		
		audioSource.volume = 0.7f;
		audioSource.pitch = 1.0f;
		audioSource.clip = drown;
		audioSource.Play();
		
		yield return new WaitForSeconds(pauseAfterDeath);
		SendMessage("DeathAnimationFinished");
	}
	
	/// <summary>
	/// Must be called before Jumping to have any effect.
	/// </summary>
	public void NoJumpSound () {
		noJumpSound = true;
	}
	
	/// <summary>
	/// Loops forever, waiting one frame at a time while footsteps is false.
	/// </summary>
	private IEnumerator HandleAudio() {
		while (true) {
			
			while (!footsteps) {
				yield return 0;
			}

			int step = 0;
			AudioClip clip;
			while (footsteps) {
				audioSource.volume = 0.2f;
				// Alternates between footstep1 and footstep2, each at a random pitch from 1.0 to
				// 1.5.
				clip = step == 0 ? footstep1 : footstep2;
				audioSource.clip = clip;
				audioSource.pitch = 1.0f + Random.Range(0.0f, 0.5f);
				audioSource.Play();
				step = 1 - step;
					
				// The spacing scales with clip length: a 0.3-second clip at a walkSpeedFactor of
				// 1.5 gives 0.3 × 0.7 / 1.5 = 0.14 seconds. footsteps is checked again only after
				// this wait ends.
				yield return new WaitForSeconds(clip.length * 0.7f / walkSpeedFactor);
			}			
		}
	}
    
} // class

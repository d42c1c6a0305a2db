/*
 * A collectible that spins, is pulled toward the avatar once touched, and is counted when it gets
 * close enough. Start disables the component; the JewelVisibility added in Awake turns it back on
 * while its renderer is visible. A touch by a live avatar sets the target, and Update then moves
 * the jewel at magnetSpeed until it is within touchDistance, where it adds one jewel, plays a
 * sound, spawns particles and destroys itself. ThrowIt launches it along an arc during which
 * touches are ignored; after landing it lasts thrownLifetime.
 */
using UnityEngine;
using System.Collections;

public class Jewel : MonoBehaviour
{
	public float rotateSpeed = 60;
	public float magnetSpeed = 10;
	public float offsetFromFeet = 0.7f;
	public float touchDistance = 0.3f;
	public float thrownSpeed = 6;
	public float thrownImpulse = 4;
	public float thrownGravity = 14;
	public float thrownLifetime = 4;
	public float volume = 0.5f;
	/// <summary>
	/// Once set, JewelVisibility keeps the jewel updating even off screen, so it can finish flying
	/// to the avatar.
	/// </summary>
	[System.NonSerialized] public bool moving;
	public Transform theJewel;
	public GameObject jewelRenderer;
	public AudioClip sound;
	public GameObject collectParticlesPrefab;
	private Transform thisTransform;
	private TrailRenderer trailRenderer;
	private GameManager gameManager;
	private Transform avatarTransform;
	bool thrown;
	/// <summary>
	/// Unlike thrown, this stays true after landing and is passed on when the jewel is collected.
	/// </summary>
	bool wasThrown;
	
	public void Awake()
	{
		this.thisTransform = this.transform;
		
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
		
		this.trailRenderer = GetComponent<TrailRenderer>();
		
		JewelVisibility jv = this.jewelRenderer.AddComponent<JewelVisibility>();
		jv.jewel = this;

		this.trailRenderer.enabled = false;
	}
	
	public void Start()
	{
		// Update stays off until JewelVisibility enables the component.
		this.enabled = false;
	}
	
	public void Update()
	{
		if (!this.gameManager.avatarEnabled)
			return;
		
		this.theJewel.Rotate(Vector3.up, this.rotateSpeed * Time.deltaTime);
		
		if (this.avatarTransform) {
			Vector3 target = this.avatarTransform.position + Vector3.up * this.offsetFromFeet;
			Vector3 direction = target - this.thisTransform.position;
			float distance = direction.magnitude;
			if (distance <= this.touchDistance) {
				// Hit jewel.
				gameManager.AddAvatarJewels(1, !this.wasThrown);
				AudioSource.PlayClipAtPoint(sound, this.thisTransform.position, this.volume);
				Destroy(base.gameObject);
				// Destroy takes effect at the end of the frame, so the transform can still be read
				// here.
				Instantiate(this.collectParticlesPrefab, this.thisTransform.position, this.thisTransform.rotation);
			} else {
				// distance is above touchDistance here, so dividing by it gives a unit direction.
				direction /= distance;
				this.thisTransform.position += direction * magnetSpeed * Time.deltaTime;
			}
		}
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if (this.thrown)
			return;
		
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		AvatarMotor avatarMotor = other.GetComponent<AvatarMotor>();
		// A dead avatar does not attract the jewel.
		if (avatarMotor.IsAlive()) {
			this.avatarTransform = other.transform;
			this.moving = true;
			this.trailRenderer.enabled = true;
		}
	}
	
	public void OnDrawGizmosSelected()
	{
		RaycastHit hit;
		Physics.Raycast(this.transform.position, -Vector3.up, out hit);
		// Blue when the ground lies 0.65–0.75 below the jewel, red otherwise.
		if (hit.distance >= 0.65f && hit.distance <= 0.75f)
			Gizmos.color = Color.blue;
		else
			Gizmos.color = Color.red;
		Gizmos.DrawSphere(hit.point, 0.25f);
	}
	
	public void ThrowIt(Vector3 direction)
	{
		this.trailRenderer.enabled = true;
		StartCoroutine(DoThrown(direction));
	}
	
	IEnumerator DoThrown(Vector3 direction)
	{
		this.wasThrown = true;
		this.thrown = true;
		
		float yStart = this.thisTransform.position.y;
		
		Vector3 velocity = direction * this.thrownSpeed;
		velocity.y = this.thrownImpulse;
		
		// The jewel rises on thrownImpulse while thrownGravity pulls it back, and the loop ends
		// once it drops below its start height. For a unit direction with the defaults, it peaks
		// after 4 / 14 ≈ 0.29 s and lands after about 0.57 s, roughly 3.4 units away.
		while (this.thisTransform.position.y >= yStart) {
			velocity -= Vector3.up * this.thrownGravity * Time.deltaTime;
			this.thisTransform.position += velocity * Time.deltaTime;
			yield return null;
		}
		// From here on, touches can attract and collect it again.
		this.thrown = false;
		
		// Jewel falls on ground.
		float time = this.thrownLifetime;
		while (time >= 0) {
			yield return null;
			time -= Time.deltaTime;
		}
		// If the jewel was collected in the meantime, the object is already gone and this
		// coroutine has stopped with it.
		Destroy(base.gameObject);
	}
}

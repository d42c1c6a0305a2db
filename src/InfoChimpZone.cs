/*
 * Makes a character talk to the avatar while the avatar stands in this trigger. Entering
 * crossfades to a looping "talking" animation and shows the projector; leaving crossfades to
 * "idle" and hides it. Each frame while the avatar is enabled, the character turns smoothly toward
 * the avatar when talking, and otherwise back to the rotation it had in Start.
 */
using UnityEngine;

public class InfoChimpZone : MonoBehaviour
{
	public GameObject chimp;
	public Projector projector;
	public float rotationDamping = 5;
	private Animation theAnimation;
	private Transform chimpTransform;
	private GameManager gameManager;
	private Quaternion restRotation;
	private bool talking;

	public void Awake()
	{
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		this.gameManager = levelManager.GetGameManager();
		
		this.theAnimation = this.chimp.animation;
		this.chimpTransform = this.chimp.transform;
	}
	
	public void Start()
	{
		// The rotation the character returns to when nobody is talking to it.
		this.restRotation = this.chimpTransform.rotation;
		this.theAnimation.wrapMode = WrapMode.Loop;
		this.projector.enabled = false;
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		this.talking = true;
		this.theAnimation.CrossFade("talking", 0.2f);
		this.projector.enabled = true;
	}
	
	public void OnTriggerExit(Collider collider)
	{
		GameObject other = collider.gameObject;
		
		if (other.tag != "Avatar")
			return;
		
		this.talking = false;
		this.theAnimation.CrossFade("idle", 0.2f);
		this.projector.enabled = false;
	}

	public void Update()
	{
		if (!this.gameManager.avatarEnabled)
			return;
		
		Quaternion a;
		if (this.talking) {
			Transform playerTransform = gameManager.GetAvatar().transform;
			Vector3 toPlayer = playerTransform.position - chimpTransform.position;
			// Flattened onto the ground plane, so the character only turns about the vertical
			// axis.
			toPlayer = Utils.ProjectOntoPlane(toPlayer, Vector3.up);
			a = Quaternion.LookRotation(toPlayer);
		} else {
			a = this.restRotation;
		}
		// Each frame closes a fraction rotationDamping * deltaTime of the remaining angle: with 5
		// at 60 fps, about 8% per frame, which eases out.
		this.chimpTransform.rotation = Quaternion.Slerp(chimpTransform.rotation, a, rotationDamping * Time.deltaTime);
	}
	
}

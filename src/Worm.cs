/*
 * Builds a chain of segment instances in which each segment follows the one ahead. Segment 0
 * follows target, and each later segment follows the child named Target of the segment before it.
 * While the avatar is enabled, FixedUpdate turns each segment toward its target and then snaps it
 * onto that target.
 */
using UnityEngine;

public class Worm : MonoBehaviour {
	
	public Transform target;
	
	public WormSegment[] segments;
	
	
	private Transform[] transforms;
	private Transform[] targets;	
	
	private GameManager gameManager;



	public float rotationDamping = 5f;

	public void Awake() {
		GameObject manager = GameObject.Find("__LevelManager");
		LevelManager levelMgr = manager.GetComponent<LevelManager>(); 
		this.gameManager = levelMgr.GetGameManager();

		// If there is no target at Awake, Setup must be called before the first enabled
		// FixedUpdate, since transforms starts null.
		if (target) {	
			Setup();
		}
	}	
	
	public void Setup () {
		
		int totalSegmentCount = 0;
		foreach (WormSegment segment in segments) {
			totalSegmentCount += segment.count;
		}
		transforms = new Transform[totalSegmentCount];
		int ti = 0;
		foreach (WormSegment segment in segments) {
			for (int i = 0; i < segment.count; i++) {
				transforms[ti++] = Instantiate(segment.prefab, transform.position, transform.rotation) as Transform;
			}
		}
		
		targets = new Transform[totalSegmentCount];
		targets[0] = target;
		// Each segment prefab needs a child named Target.
		for (int i = 1; i < targets.Length; i++) {
			targets[i] = transforms[i - 1].Find("Target").transform;
		}
	}
	
	public void FixedUpdate () {
		
		if (!gameManager.avatarEnabled) {
			return;
		}

		for (int i = 0; i < transforms.Length; i++) {
			// A target that has not moved since the last step leaves the heading as it is.
			if (targets[i].position != transforms[i].position) {
				Quaternion q0 = transforms[i].rotation;
				Quaternion q1 = Quaternion.LookRotation(targets[i].position - transforms[i].position);
				// Each step turns a segment part of the way. For example, a damping of 5 with a
				// 0.02 s step covers 10% of the remaining angle.
				transforms[i].rotation = Quaternion.Slerp(q0, q1, rotationDamping * Time.deltaTime);
			}
			transforms[i].position = targets[i].position;
		}
	}
	
}

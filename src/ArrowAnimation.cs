/*
 * Spins the object about world up and bobs it around its start position. With the defaults it
 * turns 120 degrees per second and bobs 0.2 units every 2π/7 ≈ 0.9 seconds.
 */
using UnityEngine;

public class ArrowAnimation : MonoBehaviour {
	public float rotationSpeed = 120.0f;
	public float upDownSpeed = 7.0f;
	public float upDownAmplitude = 0.2f;	

	private Transform thisTransform;
	private Vector3 refPos;
	private float time;

	public void Start () {
		thisTransform = transform;
		refPos = thisTransform.position; 	
	}

	public void Update () {
		thisTransform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);

		time += Time.deltaTime;
	
		thisTransform.position = refPos  + (Vector3.up * upDownAmplitude * Mathf.Sin(time * upDownSpeed));	
	}

}

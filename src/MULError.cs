using UnityEngine;


public class MULError: MonoBehaviour {
	public Material material; 
	private float elapsedTime;
	public float timeToLive = 1.0f;
	public float size = 30;
	// Use this for initialization
	void Start () {
		// The marker is centred on the parent's position and destroys its whole GameObject after
		// timeToLive seconds.
		GameObject obj = MULUtils.CreateQuad( "Error", size, size, material);
		Transform objTransform = obj.transform;
		// Centred on the marker, at z 3 in world space in front of the board; parenting keeps that
		// world position.
		objTransform.position = new Vector3(transform.position.x, transform.position.y, 3);
		objTransform.parent = this.transform;
	}

	void Update() {
		elapsedTime += Time.deltaTime;
		if( elapsedTime >= timeToLive ) {
			GameObject.Destroy(this.gameObject);
		}
	}
}

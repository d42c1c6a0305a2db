using UnityEngine;

/// <summary>
/// Holds no behaviour; Awake and Start are empty.
/// </summary>
public class WelcomeNumberTwins : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}
	
	// Use this for initialization
	void Start () {
		
	}
}

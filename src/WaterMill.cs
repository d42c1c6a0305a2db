// Water Mill object
// Developed with Unity 3.0.0f3

using UnityEngine;

public class WaterMill : MonoBehaviour
{
	public float speed = 15;
    
    Transform thisTransform;

	public void Start()
	{
        thisTransform = transform;
	}
	
	public void Update()
	{
		// Spins about its local up axis at speed degrees per second.
		thisTransform.Rotate(Vector3.up, speed * Time.deltaTime);
	}
}

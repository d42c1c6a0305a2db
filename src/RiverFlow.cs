/*
 * Scrolls the material's main texture horizontally by speed UV units per second.
 */
using UnityEngine;

public class RiverFlow: MonoBehaviour
{
	public float speed = 0.1f;

	public void Update()
	{
		renderer.material.mainTextureOffset = new Vector2(Time.time * speed, 0);
	}
}

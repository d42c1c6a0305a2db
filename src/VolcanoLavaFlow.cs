/*
 * Scrolls _tex2 on material horizontally, its offset growing by speed per second.
 */
using UnityEngine;

// Volcano's lava animation

public class VolcanoLavaFlow : MonoBehaviour
{
    public Material material;
    public float speed = 0.3f;
	
	public void Update()
	{
		material.SetTextureOffset("_tex2", new Vector2(Time.time * speed, 0));
	}
}

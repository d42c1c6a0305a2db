using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns meshPrefab at this transform while the linked button is down and removes it on release.
/// ButtonWarning flashes the mesh by toggling its alpha between 1 and 0.5 every flashTime, until
/// ButtonUp sets destroyed.
/// </summary>
public class MeshPushDownTarget : PushDownButtonTarget
{
	public GameObject meshPrefab;
	public float flashTime = 0.1f;
	private GameObject meshObject;
	private bool destroyed;
	
	public override void ButtonDown()
	{
		this.meshObject = Instantiate(this.meshPrefab,
			this.transform.position,
			this.transform.rotation) as GameObject;
		this.destroyed = false;
	}
	
	public override void ButtonWarning()
	{
		StartCoroutine(Flash());
	}
	
	public override void ButtonUp()
	{
		Destroy(this.meshObject);
		this.meshObject = null;
		this.destroyed = true;
	}
	
	IEnumerator Flash()
	{
		// Relies on ButtonDown having created meshObject.
		MeshRenderer renderer = this.meshObject.GetComponentInChildren<MeshRenderer>();
		Material material = renderer.material;
		Color color = material.color;
		
		bool on = true;
		// Starting at 0 makes the first frame switch to half alpha straight away.
		float time = 0;
		while (!this.destroyed) {
			time -= Time.deltaTime;
			if (time <= 0) {
				
				time = flashTime;
				if (on) {
					on = false;
					color.a = 0.5f;
					material.color = color;
				} else {
					on = true;
					color.a = 1;
					material.color = color;
				}
			}
			yield return null;
		}
		// The renderer's own copy of the material goes with the mesh object.
		Destroy(material);
	}
}

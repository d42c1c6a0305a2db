/*
 * Shows health as up to four quadrant objects made from per-slot prefabs. Setting health rebuilds
 * them all, while a decrease drops the lost ones with a falling, spinning fade before destroying
 * them.
 */
using UnityEngine;
using System.Collections;

public class HudHealth : MonoBehaviour {
	public GameObject[] quadrantPrefabs;
	public float fallGravity = 800.0f;
	public float fallTime = 0.7f;
	public float rotationSpeed = 300.0f;
	
	private GameObject[] quadrants;
	
	public void Awake() {
		quadrants = new GameObject[4];
	}
	
	/// <summary>
	/// n must be between 0 and 4 and within quadrantPrefabs; children go on the HUD layer so the
	/// HUD camera draws them.
	/// </summary>
	public void SetHealth(int n) {
		for (int i = 0; i < 4; i++) {
			if (quadrants[i]) {
				Destroy(quadrants[i]);
			}
			quadrants[i] = null;
		}
		for (int i = 0; i < n; i++) {
			quadrants[i] = Instantiate(quadrantPrefabs[i], transform.position, Quaternion.identity) as GameObject;
			quadrants[i].transform.parent = transform;
			
			foreach (Transform t in quadrants[i].transform) {
				t.gameObject.layer = LayerMask.NameToLayer("HUD");
			}
		}
	}
	
	public void IncreaseHealthTo(int n) {
		SetHealth(n);
	}
	
	public void DecreaseHealthTo(int n) {
		// Drops slots from index n upward and stops at the first empty slot, e.g. going from 3 to
		// 1 drops slots 1 and 2.
		for (int i = n; i < 4; i++) {
			if (quadrants[i]) {
				StartCoroutine(DoFall(quadrants[i]));
				quadrants[i] = null;
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Moves the quadrant's last child under gravity, spins it, and fades its alpha to zero over
	/// fallTime before destroying the quadrant.
	/// </summary>
	private IEnumerator DoFall(GameObject quadrant) {
		Transform t = null;
		foreach (Transform tt in quadrant.transform) {
			t = tt;
		}
		
		Material material = t.GetComponent<MeshRenderer>().material;
		Color color = material.color;
		
		float alpha = color.a;
		
		float time = 0.0f;
		Vector3 velocity = Vector3.zero;
		while (time <= fallTime) {
			velocity += -Vector3.up * fallGravity * Time.deltaTime;
			t.position += velocity * Time.deltaTime;
			
			t.Rotate(0.0f, rotationSpeed * Time.deltaTime, 0.0f);
			
			color.a = Mathf.Lerp(alpha, 0.0f, time / fallTime);
			material.color = color;
			
			time += Time.deltaTime;
			yield return null;
		}
		
		Destroy(quadrant);
	}
}

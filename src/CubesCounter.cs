using UnityEngine;
using System.Collections;

/**
CubesCounter

Animation of a cube counter.
*/
public class CubesCounter : MonoBehaviour {

	public GameObject unitPrefab;
	public Color[] colors;
	public GUIText units;
	public GUIText tens;
	public GUIText hundreds;
	public GUIText thousands;
		
	public float spacing = 2.5f;
	public float pauseTime = 0.2f;
	
	/// <summary>
	/// One material per cube; the array bounds the count at 1000.
	/// </summary>
	private Material[] materials = new Material[1000];
	private int count;

	/**
	 * Gets called once at the mini-game level
	 */
	public void Start() {
		StartCoroutine(DoCount());
	}
	
	/**
	 * Counts up to 1000
	 */
	IEnumerator DoCount() {
	
		count = 0;
		while (count < 1000) {
			yield return new WaitForSeconds(pauseTime);
			IncrementCounter();
		}
		
	}
	
	void IncrementCounter() {
	
		// Digit positions map to axes: units along z, tens along x and hundreds along y;
		// subtracting 4.5 centres the 10x10x10 block on the origin.
		float z = (count % 10 - 4.5f) * spacing;
		float x = (count / 10 % 10 - 4.5f) * spacing;
		float y = (count / 100 % 10 - 4.5f) * spacing;
		
		GameObject newCube = Instantiate(unitPrefab, new Vector3(x,y,z), Quaternion.identity) as GameObject;
		MeshRenderer renderer = newCube.GetComponentInChildren<MeshRenderer>();		
		// Renderer.material gives this cube its own instance, so recolouring one cube leaves the
		// others alone.
		materials[count] = renderer.material;
		materials[count].color = colors[0]; // All new units get the first color
				
		// Change color of existing blocks if a segment of 10, 100 or 1,000 has been reached
		count++;
		// The largest completed group wins: every 10 cubes turn colors[1], every 100 colors[2] and
		// the full 1000 colors[3]; colors needs four entries.
		if (count % 10 == 0) {
			if (count / 10 % 10 == 0) {
				if (count / 100 % 10 == 0) {
					// thousand reached
					for(int i = 0; i < 1000; i++) {
						materials[count - 1000 + i].color = colors[3];
					}
				} else {
					// 100 reached
					for(int i = 0; i < 100; i++) {
						materials[count - 100 + i].color = colors[2];
					}
				}
				
			} else {
				// ten reached
				for(int i = 0; i < 10; i++) {
					materials[count - 10 + i].color = colors[1];
				}
			}
		}
		
		// Update counter value
		units.text = (count % 10).ToString();
		tens.text = (count / 10 % 10).ToString();
		hundreds.text = (count / 100 % 10).ToString();
		// Reads 1 only after the thousandth cube; the other digits then read 0.
		thousands.text = (count / 1000 % 10).ToString();
	}
}

using UnityEngine;

/// <summary>
/// Componente del juego Torre Numérica que aparece en el init screen
/// </summary>
public class WelcomeNumericTower : MonoBehaviour {
	/// <summary>
	/// Arreglo de bloques para el init screen
	/// </summary>
	public Transform[] prefabs = new Transform[9];
	/// <summary>
	/// Se ejecuta antes de cualquier otra operación
	/// </summary>
	void Start () {
		float position = -5f;
		Transform miTransform;
		// A fixed sample tower: indices 7 and 3 are the blocks valued 8 and 4, stacked one above
		// the other.
		miTransform = ((Transform)Instantiate(prefabs[7], new Vector3(position,8,0), Quaternion.identity));
		miTransform.parent = this.transform;
		miTransform = ((Transform)Instantiate(prefabs[3], new Vector3(position,20,0), Quaternion.identity));
		miTransform.parent = this.transform;
		
		float vertical = 6;
		// Two blocks valued 6 (index 5), 12 units apart in a second column; they add up the same
		// 12 as the first tower.
		for (int i=0; i<2; i++) {
			miTransform = ((Transform)Instantiate(prefabs[5], new Vector3(25,vertical,0), Quaternion.identity));
			miTransform.parent = this.transform;
			vertical += 12;
		}
	}	
}

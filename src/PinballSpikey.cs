using UnityEngine;

/// <summary>
/// Componente que debe poseer el bloque del juego Spikey
/// </summary>
public class PinballSpikey : MonoBehaviour {
	/// <summary>
	/// El valor que tiene el bloque, es la cantidad a aumentar en el led
	/// </summary>
	public int value;
	/// <summary>
	/// Referencia al script input lógico del juego
	/// </summary>
	private Pinball pinball;
	/// <summary>
	/// Indicador de que el bloque ya se había tocado
	/// </summary>
	private bool touched;
	/// <summary>
	/// Se ejecuta antes de que nada
	/// </summary>
	public void Awake(){
		// Needs a scene object named "_Pinball" with a Pinball component, the same lookup the pins
		// use.
		GameObject PinballManager = GameObject.Find ("_Pinball");
		pinball = PinballManager.GetComponent<Pinball> ();
	}
	/// <summary>
	/// Detector de colisiones
	/// </summary>
	/// <param name="collider">Collider.</param>
	public void OnTriggerEnter(Collider collider){
		// A block counts once; the ball passing through the trigger again adds nothing more.
		if (touched) {
			return;
		}
		// Uses a trigger rather than a collision, so the collider on the block must be marked as a
		// trigger.
		if(collider.gameObject.tag == "Ball"){
			pinball.HitSpikey(value);
			touched = true;
		}
	}
}

using UnityEngine;

/// <summary>
/// Componente que debe poseer el objeto del pin del juego de pinball
/// </summary>
public class PinballPin: MonoBehaviour {
	/// <summary>
	/// El valor que tiene el spin, es la cantidad a aumentar cuando la bola 
	/// haga un rebote sobre ese spin
	/// </summary>
	public int value;
	/// <summary>
	/// Referencia al script input lógico del juego
	/// </summary>
	private Pinball pinball;
	/// <summary>
	/// Indicador de que el bloque ya se había caído
	/// </summary>
	private bool fallen;
	/// <summary>
	/// Se ejecuta antes de que nada
	/// </summary>
	public void Awake(){
		// Looks up the scene object named "_Pinball" by name, so that object must exist and carry
		// a Pinball component, or the lookup below fails.
		GameObject PinballManager = GameObject.Find ("_Pinball");
		pinball = PinballManager.GetComponent<Pinball> ();
	}
	/// <summary>
	/// Detector de colisiones
	/// </summary>
	/// <param name="collision">Collision.</param>
	public void OnCollisionEnter(Collision collision){
		// Each pin scores only once; later bounces of the ball on the same pin are ignored.
		if (fallen) {
			return;
		}
		if(collision.gameObject.tag == "Ball"){
			// Scores only when the colliding object is tagged "Ball", and the flag is set only
			// after the score is sent.
			pinball.PinFell(value);
			fallen = true;
		}
	}
}

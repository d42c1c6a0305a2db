using UnityEngine;

/// <summary>
/// Componente para manejar la interfaz de usuario
/// </summary>
public class Click : MonoBehaviour {
	/// <summary>
	/// Referencia al script input
	/// </summary>
	public NumericTower_Logic logic;
	/// <summary>
	/// El valor del bloque que contiene este componente
	/// </summary>
	public int valorBloque;

	/// <summary>
	/// Se ejecuta antes de cualquier otra operación
	/// </summary>
	void Start () {
		
	}

	/// <summary>
	/// Detector de eventos
	/// </summary>
	void OnMouseUp(){
		// The logic reference is set by NumericTower_Logic when it spawns the block; blocks that
		// were never wired in ignore clicks.
		if(logic != null){
			logic.UsePiece(valorBloque);
		}
	}
}

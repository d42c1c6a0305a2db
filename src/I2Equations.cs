using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Componente que presenta todas las ecuaciones a resolver en el
/// mini juego de suma de fracciones
/// </summary>
public class I2Equations : MonoBehaviour {
	//Referencia al script lógico del juego
	[System.NonSerialized]
	public Ralteza2Logic ralteza2Logic;
	//Lista de ecuaciones a resolver en el minijuego
	private List<I2Equation> equations;
	//Número de ecuaciones que ya se han resuelto
	private int numSolved;

	/// <summary>
	/// Se ejecuta antes que todo lo demás
	/// </summary>
	private void Awake() {
		// The list is created in Awake so that AddEquation can be called right after
		// AddComponent.
		equations = new List<I2Equation>();
	}

	/// <summary>
	/// Añade una nueva ecuación a resolver
	/// </summary>
	/// <param name="equation">Equation.</param>
	public void AddEquation(I2Equation equation) {
		equations.Add(equation);
		equation.fullBlock = this;
	}

	/// <summary>
	/// Busca, de acuerdo a una posicion, en qué casilla de qué ecuación se puede meter la pieza
	/// </summary>
	/// <returns>La ecuación, o null si la pieza no está sobre ninguna casilla.</returns>
	/// <param name="slot">Índice de la casilla dentro de la ecuación.</param>
	public I2Equation FindEquationForPosition(Vector3 piecePosition, float width, float height, out int slot) {
		// Returns the first slot that overlaps, in the order the equations were added; a piece
		// touching two slots goes to the earlier one.
		foreach (I2Equation equation in equations) {
			slot = equation.FindSlotForPosition(piecePosition, width, height);
			if (slot >= 0) {
				return equation;
			}
		}
		slot = -1;
		return null;
	}

	/// <summary>
	/// Metodo de devolución de llamada cuando se ha resuelto una ecuación
	/// </summary>
	public void EquationSolved() {
		numSolved++;
		ralteza2Logic.EquationSolved();
		// Each equation reports itself solved only once, since its pieces are locked then.
		if (numSolved == equations.Count) {
			ralteza2Logic.EndedByPlay();
		}
	}

	/// <summary>
	/// Método de devolución de llamada cuando alguna ecuación ha sido mal resuelta.
	/// </summary>
	public void ErrorInEquation() {
		ralteza2Logic.InvalidMove();
	}
}

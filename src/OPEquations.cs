using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Componente que ´presenta todas las ecuaciones a resolver en el 
/// mini juego Operaciones
/// </summary>
public class OPEquations : MonoBehaviour {
	//Referencia al script lógico del juego
	[System.NonSerialized]
	public OperacionesLogic operacionesLogic;
	//Lista de rectangules morados que estan en ecuaciones
	private List<OPTarget> targets;
	//Lista de ecuaciones a resolver en el minijuego
	private List<OPEquation> equations;
	//Número de ecuaciones que ya se han resuelto
	private int numSolved;

	/// <summary>
	/// Se ejecuta antes que todo lo demás
	/// </summary>
	private void Awake() {
		// The lists are created in Awake so that AddEquation can be called right after
		// instantiation.
		targets = new List<OPTarget>();
		equations = new List<OPEquation>();
	}

	/// <summary>
	/// Añade una nueva ecuación a resolver
	/// </summary>
	/// <param name="equation">Equation.</param>
	public void AddEquation(OPEquation equation) {
		equations.Add(equation);
		equation.fullBlock = this;
		// The equation's Setup must run before it is added here; otherwise targets is null.
		foreach (OPTarget target in equation.targets) {
			// Add elements for the entire block
			targets.Add(target);
		}
	}

	/// <summary>
	/// Busca, de acuerdo a una posicion, en qué target se puede meter el bloque
	/// </summary>
	public OPTarget FindTargetForPosition(Vector3 piecePosition, float width, float height) {
		// Returns the first target that overlaps, in the order the equations were added; a piece
		// touching two cells goes to the earlier one.
		foreach(OPTarget target in targets) {
			if (target.Overlaps(piecePosition, width, height)) {
				return target;
			}
		}
		return null;
	}

	/// <summary>
	/// Metodo de devolución de llamada cuando se ha resuelto una ecuación
	/// </summary>
	public void EquationSolved() {
		numSolved++;
		operacionesLogic.EquationSolved();
		// Assumes each equation reports itself solved only once.
		if (numSolved == equations.Count) {
			operacionesLogic.EndedByPlay();
		}
	}

	/// <summary>
	/// Métodod de devolución de llamada cuando alguna ecuación ha sido mal resuelta.
	/// </summary>
	public void ErrorInEquation() {
		operacionesLogic.InvalidMove();
	}
}

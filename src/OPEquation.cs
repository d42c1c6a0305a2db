using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Componente que representa una ecuación que debe encontrarse en rectángulos
/// morados para resolver el problema de MiniOperaciones
/// </summary>
public class OPEquation : MonoBehaviour {
	//Material de color morado
	public Material targetMaterial;
	//Material de color verde
	public Material greenMaterial;
	//Material de color rojo
	public Material redMaterial;
	//Prefab que contiene un texto
	public GameObject textPrefab;
	//Arreglo de rectángulos morados para resolver el ejercicio
	[System.NonSerialized]
	public List<OPTarget> targets;
	//Referencia al objeto que contiene todas las ecuaciones
	[System.NonSerialized]
	public OPEquations fullBlock;

	//Los anchos y alturas para cada elemento en la ecuación, estos valores
	//se sobre-escriben antes de la inicialización
	//Ancho de cada celda morada
	public float targetWidth = 1f;
	//Alto de cada celda morada
	public float targetHeight = 1f;
	//Ancho de cada celda numérica
	public float numberWidth = 2f;
	//Altura de cada celdad numérica
	public float numberHeight = 1f;
	//Espacio para separar las celdas
	public float spaceSize = 1f;
	//Espacio después del último número para enmarcar la ecuación
	public float border = 0.2f;
	//Referencia al transform del objeto
	private Transform thisTransform;
	//Indicador de que la ecuación ya se resolvió
	private bool solved;
	//Ancho del fondo de la ecuación
	private float backgroundWidth;
	//Alto del fondo de la ecuación
	private float backgroundHeight;
	//Posición del ANCLA de las celdas de fondos
	private Vector3 backgroundPosition;
	//Objeto con el constenedor de las celdas de fondos
	private GameObject background;

	/// <summary>
	/// Ejecutado antes que ninguna otra operación
	/// </summary>
	private void Awake() {
		thisTransform = transform;

		// Uses the size fields as they are at Awake, so inspector values count but any later
		// change does not.
		backgroundHeight = targetHeight + 2f*border;
	}

	/// <summary>
	/// Inicializa los valores de cada celda de número y varias celdas de signos
	/// morados donde se deben disponer signos correctos.
	/// </summary>
	/// <param name="numOperations">Número de celdas morados que debo disponer</param>
	/// <param name="numbers">Lista de números que debo mostrasr en el problema</param>
	/// <param name="ops">La lista de signos que debe haber en la ecuación</param>
	public void Setup(int numOperations, List<int> numbers, List<OPOps> ops) {
		// Width for n signs and n+2 numbers, the "=" and its spacing, plus the borders. Example:
		// with n=1, widths 1 and 2, space 1 and border 0.2, the result is 1+10+4+0.4 = 15.4.
		backgroundWidth = numOperations * targetWidth + (numOperations + 4) * numberWidth + (numOperations * 2 + 2) * spaceSize + 2f*border;

		Vector3 thisPosition = thisTransform.position;
		// The background starts one and a half number widths left of the first cell and slightly
		// behind it on z.
		backgroundPosition = thisPosition + Vector3.forward - Vector3.right * (border + numberWidth * 1.5f);

		// Create texts and targets
		targets = new List<OPTarget>();
		// numbers must have numOperations+1 entries before the "=" and then the result; ops needs
		// at least numOperations entries.
		for (int i = 0; i < numbers.Count; i++) {
			// Number
			GameObject textObject = Instantiate(textPrefab, thisPosition, Quaternion.identity) as GameObject;
			Transform textTransform = textObject.transform;
			textTransform.parent = thisTransform;
			TextMesh textMesh = textObject.GetComponent<TextMesh>();
			textMesh.text = numbers[i].ToString();
			thisPosition += Vector3.right * (numberWidth + spaceSize);

			// Op
			if (i < numOperations) {
				textObject = OPUtils.CreateQuad("Target_" + i, targetWidth, targetHeight, targetMaterial);
				textTransform = textObject.transform;
				textTransform.parent = thisTransform;
				textTransform.position = thisPosition;

				OPTarget target = textObject.AddComponent<OPTarget>();
				target.Setup(this, ops[i], targetWidth, targetHeight);
				targets.Add(target);


				thisPosition += Vector3.right * (targetWidth + spaceSize);
			} else if (i == numOperations) {
				// Equals
				textObject = Instantiate(textPrefab, thisPosition, Quaternion.identity) as GameObject;
				textTransform = textObject.transform;
				textTransform.parent = thisTransform;
				textMesh = textObject.GetComponent<TextMesh>();
				textMesh.text = "=";
				thisPosition += Vector3.right * (numberWidth + spaceSize);
			}
		}
	}

	/// <summary>
	/// Comprueba si la ecuación está resuelta.
	/// </summary>
	public void AddedPiece() {
		// This local hides the field; the field is written only when everything is correct.
		bool solved = true;
		foreach (OPTarget target in targets) {
			// While any cell is empty, nothing is colored or reported.
			if (!target.HasPiece()) {
				// If it doesn't has a piece, it's not solved
				return;
			}

			if (!target.IsPieceCorrect()) {
				// If it has a piece, but it's incorrect, we cannot give it as solved
				// But another piece can be put in a correct place
				solved = false;
			}
		}

		// A wrong piece does not stop the loop, because an empty cell found later still takes
		// priority.
		if (solved) {
			foreach (OPTarget target in targets) {
				// Locks the pieces so they can no longer be dragged.
				target.myPiece.MarkApplied();
			}
			this.solved = true;
			PutGreenBackground();
			// Reports to OPEquations, which may end the game once every equation is solved.
			fullBlock.EquationSolved();
		} else {
			PutRedBackground();
			fullBlock.ErrorInEquation();
		}
	}

	/// <summary>
	/// Devuelve si la ecuación está resuelta
	/// </summary>
	/// <returns><c>true</c>, if solved was ised, <c>false</c> otherwise.</returns>
	public bool IsSolved() {
		return solved;
	}

	/// <summary>
	/// Elimina el fondo actual en la parte celda de números donde se muestra la ecuación.
	/// </summary>
	public void RemovedPiece() {
		RemoveBackground();
	}

	/// <summary>
	/// Pone un nuevo fondo en la parte celda de números donde se muestra la ecuación.
	/// </summary>
	/// <param name="material">Material con el que se hará resaltar la ecuación.</param>
	private void PutBackground(Material material) {
		RemoveBackground();
		background = OPUtils.CreateQuad("Background", backgroundWidth, backgroundHeight, material, OPAlignment.MiddleLeft);
		Transform backgroundTransform = background.transform;
		backgroundTransform.parent = thisTransform;
		backgroundTransform.position = backgroundPosition;
	}

	/// <summary>
	/// Coloca un fondo verde en la parte celda de números donde se muestra la ecuación.
	/// </summary>
	private void PutGreenBackground() {
		PutBackground(greenMaterial);
	}

	/// <summary>
	/// Coloca un fondo rojo en la parte celda de números donde se muestra la ecuación.
	/// </summary>
	private void PutRedBackground() {
		PutBackground(redMaterial);
	}

	/// <summary>
	/// Remueve el fondo actual
	/// </summary>
	private void RemoveBackground() {
		if (background != null) {
			Destroy(background);
			background = null;
		}
	}
}

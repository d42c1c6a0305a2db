using UnityEngine;

/// <summary>
/// Componente que representa una ecuación "a + b = R" cuyas casillas deben llenarse
/// con fracciones que sumen el resultado, en el mini juego de suma de fracciones
/// </summary>
public class I2Equation : MonoBehaviour {
	//Material de las casillas vacías
	public Material targetMaterial;
	//Material de color verde
	public Material greenMaterial;
	//Material de color rojo
	public Material redMaterial;
	//Prefab que contiene un texto, para los signos "+" e "="
	public GameObject textPrefab;
	//Referencia al objeto que contiene todas las ecuaciones
	[System.NonSerialized]
	public I2Equations fullBlock;

	//Los anchos y alturas para cada elemento en la ecuación, estos valores
	//se sobre-escriben antes de la inicialización
	//Ancho de cada casilla (y del resultado)
	public float targetWidth = 1f;
	//Alto de cada casilla
	public float targetHeight = 2f;
	//Ancho de cada signo
	public float signWidth = 1f;
	//Espacio para separar las celdas
	public float spaceSize = 1f;
	//Espacio alrededor de la ecuación para enmarcarla
	public float border = 0.2f;
	//Referencia al transform del objeto
	private Transform thisTransform;
	//Resultado que deben sumar las fracciones puestas en las casillas
	private I2Fraction result;
	//Pieza puesta en cada casilla, null si está vacía
	private I2Piece[] pieces;
	//Posición donde descansa una pieza puesta en cada casilla
	private Vector3[] slotPositions;
	//Ancho del fondo de la ecuación
	private float backgroundWidth;
	//Alto del fondo de la ecuación
	private float backgroundHeight;
	//Posición del ANCLA del fondo
	private Vector3 backgroundPosition;
	//Objeto con el fondo de color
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
	/// Dispone las casillas vacías separadas por "+", el "=" y el lugar del resultado.
	/// </summary>
	/// <returns>La posición donde se debe poner el resultado.</returns>
	/// <param name="numArguments">Número de casillas (sumandos) de la ecuación</param>
	/// <param name="result">El resultado que deben sumar las casillas</param>
	public Vector3 Setup(int numArguments, I2Fraction result) {
		this.result = result;

		// numArguments slots, as many signs and the result, with a space on each side of every
		// sign, plus the borders. Example: with 2 slots, widths 1, space 1 and border 0.2, the
		// result is 3+2+4+0.4 = 9.4.
		backgroundWidth = (numArguments + 1) * targetWidth + numArguments * signWidth + numArguments * 2 * spaceSize + 2f*border;

		// Positions are centres: the first slot is centred on the equation's position, and the
		// background starts at its left edge less the border, slightly behind it on z.
		Vector3 thisPosition = thisTransform.position;
		backgroundPosition = thisPosition + Vector3.forward - Vector3.right * (border + targetWidth / 2f);

		pieces = new I2Piece[numArguments];
		slotPositions = new Vector3[numArguments];
		for (int i = 0; i < numArguments; i++) {
			// Slot
			GameObject slotObject = I2Utils.CreateQuad("Target_" + i, targetWidth, targetHeight, targetMaterial);
			Transform slotTransform = slotObject.transform;
			slotTransform.parent = thisTransform;
			slotTransform.position = thisPosition;
			// The resting point sits 0.1 ahead on z, so a placed piece is drawn over the slot.
			slotPositions[i] = thisPosition - new Vector3(0, 0, 0.1f);
			thisPosition += Vector3.right * (targetWidth / 2f + spaceSize + signWidth / 2f);

			// Sign: "+" between slots, "=" after the last one
			GameObject textObject = Instantiate(textPrefab, thisPosition, Quaternion.identity) as GameObject;
			Transform textTransform = textObject.transform;
			textTransform.parent = thisTransform;
			TextMesh textMesh = textObject.GetComponent<TextMesh>();
			textMesh.text = (i < numArguments - 1) ? "+" : "=";
			thisPosition += Vector3.right * (signWidth / 2f + spaceSize + targetWidth / 2f);
		}
		return thisPosition;
	}

	/// <summary>
	/// Busca la casilla sobre la que está la pieza
	/// </summary>
	/// <returns>El índice de la primera casilla que se solapa con la pieza, o -1.</returns>
	/// <param name="piecePosition">Posición (centro) de la pieza.</param>
	/// <param name="width">Ancho de la pieza.</param>
	/// <param name="height">Alto de la pieza.</param>
	public int FindSlotForPosition(Vector3 piecePosition, float width, float height) {
		for (int i = 0; i < slotPositions.Length; i++) {
			// Edges that only touch count as overlapping, because the comparisons include equality.
			Vector3 slotPosition = slotPositions[i];
			if (piecePosition.x + width / 2f >= slotPosition.x - targetWidth / 2f
				&& piecePosition.x - width / 2f <= slotPosition.x + targetWidth / 2f
				&& piecePosition.y + height / 2f >= slotPosition.y - targetHeight / 2f
				&& piecePosition.y - height / 2f <= slotPosition.y + targetHeight / 2f) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Determina si la casilla contiene la pieza dada
	/// </summary>
	public bool ContainsPiece(int slot, I2Piece piece) {
		// Compares by id, so ids must be unique among the pieces.
		return pieces[slot] != null && pieces[slot].id == piece.id;
	}

	/// <summary>
	/// Determina si la casilla está vacía
	/// </summary>
	public bool IsEmpty(int slot) {
		return pieces[slot] == null;
	}

	/// <summary>
	/// Añade una pieza a la casilla y comprueba la ecuación
	/// </summary>
	public void AddPiece(int slot, I2Piece piece) {
		pieces[slot] = piece;
		piece.MoveTo(slotPositions[slot]);
		AddedPiece();
	}

	/// <summary>
	/// Quita la pieza de la casilla
	/// </summary>
	public void RemovePiece(int slot) {
		// Any colored background is cleared because the equation now has an empty slot.
		pieces[slot] = null;
		RemoveBackground();
	}

	/// <summary>
	/// Comprueba si la ecuación está resuelta: con todas las casillas llenas, lo está
	/// cuando las fracciones puestas suman el resultado, sean cuales sean las piezas.
	/// </summary>
	private void AddedPiece() {
		// The sum is a new fraction, because Add changes the fraction it is called on and a
		// value is shared by two pieces.
		I2Fraction sum = new I2Fraction(0, 1);
		foreach (I2Piece piece in pieces) {
			// While any slot is empty, nothing is colored or reported.
			if (piece == null) {
				return;
			}
			sum.Add(piece.fraction);
			// Keeps the terms small; the value is unchanged.
			sum.Normalize();
		}

		if (sum.IsEquivalentTo(result)) {
			foreach (I2Piece piece in pieces) {
				// Locks the pieces so they can no longer be dragged.
				piece.MarkApplied();
			}
			PutGreenBackground();
			// Reports to I2Equations, which may end the game once every equation is solved.
			fullBlock.EquationSolved();
		} else {
			PutRedBackground();
			fullBlock.ErrorInEquation();
		}
	}

	/// <summary>
	/// Pone un nuevo fondo detrás de la ecuación.
	/// </summary>
	/// <param name="material">Material con el que se hará resaltar la ecuación.</param>
	private void PutBackground(Material material) {
		RemoveBackground();
		background = I2Utils.CreateQuad("Background", backgroundWidth, backgroundHeight, material, I2Alignment.MiddleLeft);
		Transform backgroundTransform = background.transform;
		backgroundTransform.parent = thisTransform;
		backgroundTransform.position = backgroundPosition;
	}

	/// <summary>
	/// Coloca un fondo verde detrás de la ecuación.
	/// </summary>
	private void PutGreenBackground() {
		PutBackground(greenMaterial);
	}

	/// <summary>
	/// Coloca un fondo rojo detrás de la ecuación.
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

using UnityEngine;

/// <summary>
/// Componente que representa un recatangulo morado donde hacer match en un juego 
/// de Operaciones
/// </summary>
public class OPTarget : MonoBehaviour {
	//Referencia al bloque que se encuentra dentro del target
	[System.NonSerialized]
	public OPPiece myPiece;
	//Posición actual del target
	private Vector3 position;
	//Referencia al equation al que pertenece
	private OPEquation equation;
	//La operación correcta que espera el target
	private OPOps op;
	//Distancias calculadas para saber si un bloque pasa por encima de mí, mínimo
	//en el eje x
	private float minX;
	//Distancias calculadas para saber si un bloque pasa por encima de mí, máximo
	//en el eje x
	private float maxX;
	//Distancias calculadas para saber si un bloque pasa por encima de mí, mínimo
	//en el eje y
	private float minY;
	//Distancias calculadas para saber si un bloque pasa por encima de mí, máximo
	//en el eje y
	private float maxY;
	
	/// <summary>
	/// Inicialización de algunos componentes antes que los demás
	/// </summary>
	private void Awake() {
		// The resting point sits 0.1 ahead on z, so a placed piece is drawn over the cell.
		position = transform.position - new Vector3(0,0,0.1f);//Este ultimo valor es una guía 
	}

	/// <summary>
	/// Método de inicialización cuando se crea el objeto programáticamente
	/// </summary>
	/// <param name="equation">Referencia a la ecuación.</param>
	/// <param name="op">Operación correcta para el target.</param>
	/// <param name="width">Ancho del componente.</param>
	/// <param name="height">Alto del componente.</param>
	public void Setup(OPEquation equation, OPOps op, float width, float height) {
		this.equation = equation;
		this.op = op;
		// Bounds are computed from the position taken in Awake; moving the cell after Setup does
		// not update them.
		minX = position.x - width/2f;
		maxX = position.x + width/2f;
		minY = position.y - height/2f;
		maxY = position.y + height/2f;
	}

	/// <summary>
	/// Determina si un target tiene pieza
	/// </summary>
	/// <returns><c>true</c>, si el target tiene pieza</returns>
	public bool HasPiece() {
		return myPiece != null;
	}

	/// <summary>
	/// Determina si la pieza en el target es correcta
	/// </summary>
	/// <returns><c>true</c> Es correcta la pieza</returns>
	public bool IsPieceCorrect() {
		return myPiece != null && myPiece.op == op;
	}

	/// <summary>
	/// Determina si el target contiene una pieza
	/// </summary>
	/// <returns><c>true</c> lo contiene</returns>
	/// <param name="piece">La pieza a investigar la existencia.</param>
	public bool ContainsPiece(OPPiece piece) {
		// Compares by id, so ids must be unique among the pieces.
		return myPiece != null && myPiece.id == piece.id;
	}

	/// <summary>
	/// Determina si el target está vacío
	/// </summary>
	public bool IsEmpty() {
		return myPiece == null;
	}

	/// <summary>
	/// Determina si el target puede recibir la pieza dada como parámetro
	/// </summary>
	/// <returns><c>true</c> Puede recibir la pieza, si no, <c>false</c>.</returns>
	/// <param name="piece">La pieza que se quiere mirar si puede llegar a posicionarse
	/// en este target</param>
	public bool CanReceivePiece(OPPiece piece) {
		// Only an empty cell accepts a piece; the piece's sign is not checked until the equation
		// evaluates itself.
		return IsEmpty();
	}

	/// <summary>
	/// Quita la pieza del target
	/// </summary>
	/// <param name="piece">La pieza que se quiere quitar.</param>
	public void RemovePiece(OPPiece piece) {
		// Any colored background is cleared because the equation now has an empty cell.
		myPiece = null;
		equation.RemovedPiece();
	}

	/// <summary>
	/// Añade una pieza al target
	/// </summary>
	/// <param name="piece">La pieza que se quiere añadir al target.</param>
	public void AddPiece(OPPiece piece) {
		myPiece = piece;
		myPiece.MoveTo(position);
		equation.AddedPiece();
	}

	/// <summary>
	/// Comprueba si una posición aproxima un movimiento hacia el target
	/// </summary>
	/// <param name="piecePosition">La posición de la pieza donde se quier preguntar si
	/// está dentro del target</param>
	/// <param name="width">Ancho de la pieza a ubicar en el target.</param>
	/// <param name="height">Alto de la pieza a ubicar en el target.</param>
	/// <returns><c>true</c>, si la pieza está dentro del target</returns>
	public bool Overlaps(Vector3 piecePosition, float width, float height) {
		// Edges that only touch count as overlapping, because the comparisons include equality.
		float pieceMinX = piecePosition.x - width / 2f;
		float pieceMaxX = piecePosition.x + width / 2f;
		float pieceMinY = piecePosition.y - height / 2f;
		float pieceMaxY = piecePosition.y + height / 2f;

		// Check if they are overlaping
		// From http://gamedev.stackexchange.com/questions/586/what-is-the-fastest-way-to-work-out-2d-bounding-box-intersection
		return pieceMaxX >= minX
			&& pieceMinX <= maxX
				&& pieceMaxY >= minY
				&& pieceMinY <= maxY;
	}
}

using UnityEngine;

/// <summary>
/// Componente que representa la fracción que usará el usuario para resolver
/// las ecuaciones en el mini juego de suma de fracciones
/// </summary>
public class I2Piece : MonoBehaviour {
	//Fracción que representa la pieza
	[System.NonSerialized]
	public I2Fraction fraction;
	//Ancho de la pieza que se usará para resolver la ecuación
	[System.NonSerialized]
	public float width;
	//Alto de la pieza para resolver la ecuación
	[System.NonSerialized]
	public float height;
	//Id de la pieza
	[System.NonSerialized]
	public int id;
	//Referencia al MiniGameManagement que se ejecuta en el nivel actual
	[System.NonSerialized]
	public MiniGameManagement miniGameManager;
	//Referencia al script lógico del juego
	[System.NonSerialized]
	public Ralteza2Logic ralteza2Logic;
	//Referencia a las ecuaciones
	[System.NonSerialized]
	public I2Equations equations;
	//Velocidad en que se coloca de regreso la pieza en su posición original
	public float autoPlacementSpeed = 50f;
	//Estado actual de la pieza
	[System.NonSerialized]
	public I2PieceState state;
	//Posición original de la pieza
	private Vector3 originalPosition;
	//Última posición que tomó la pieza antes de moverse
	private Vector3 lastPosition;
	//Posición inicial para comezar la animación al devolverse a su última
	//o a su precedente
	private Vector3 startPosition;
	//Contador para definir la velocidad con la que se mueve la pieza en la vuelta a la posición original
	private float elapsedTime;
	//Tiempo esperado en que debería tardar la pieza en volver a su posición original
	private float expectedTime;
	//Transform de la pieza
	private Transform myTransform;
	//Posición original del mouse cuando se está arrastrando la pieza
	private Vector3 initialMousePosition;
	//Posición inicial de la pieza cuando se está arrastrando
	private Vector3 draggedStartPosition;
	//Ecuación actual donde se encuentra, si es que se encuentra en alguna
	private I2Equation myEquation;
	//Casilla de myEquation donde se encuentra
	private int mySlot;
	//Indicador de que la pieza ya fué aplicada
	private bool applied;

	/// <summary>
	/// Inicialiación
	/// </summary>
	private void Start() {
		myTransform = transform;

		// originalPosition is where a piece returns when dropped outside any slot; lastPosition is
		// its most recent resting place.
		lastPosition = originalPosition = myTransform.position;
		state = I2PieceState.AtEase;
	}

	/// <summary>
	/// Hace que se mueva la pieza al lugar correcto maneja las animaciones
	/// </summary>
	private void FixedUpdate() {
		// While the game is stopped, any drag or animation in progress is cancelled and the piece
		// snaps back to its resting position.
		if (miniGameManager.IsStopped()) {
			if (state != I2PieceState.AtEase && state != I2PieceState.Applied) {
				myTransform.position = lastPosition;
				state = applied ? I2PieceState.Applied : I2PieceState.AtEase;
			}
			return;
		}

		if (state == I2PieceState.Returning) {
			elapsedTime += Time.deltaTime;
			// The step is sized so the trip lasts distance/autoPlacementSpeed seconds at a steady
			// speed.
			float progress = elapsedTime / expectedTime;
			if (progress < 1.0f) {
				myTransform.position = Vector3.Lerp(startPosition, lastPosition, progress);
			} else {
				myTransform.position = lastPosition;
				// A piece marked applied during its animation becomes locked only when it arrives.
				state = applied ? I2PieceState.Applied : I2PieceState.AtEase;
			}
		}
	}

	/// <summary>
	/// Maneja el evento de cuando se hizo una pulsación sobre una pieza para luego arrastrarla
	/// </summary>
	private void OnMouseDown() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (ralteza2Logic.gameState != I2GameState.Playing) {
			return;
		}

		// Only a piece at rest can be picked up; moving and applied pieces ignore clicks.
		if (state != I2PieceState.AtEase) {
			return;
		}

		Camera camera = Camera.main;
		Vector3 cameraPosition = camera.transform.position;

		// The point is taken at z+5 from the camera so the piece is drawn in front of the board
		// while it is dragged.
		initialMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cameraPosition.z + 5));
		draggedStartPosition = new Vector3(lastPosition.x, lastPosition.y, cameraPosition.z + 5);
		myTransform.position = draggedStartPosition;
		state = I2PieceState.Dragged;
	}

	/// <summary>
	/// Hace que la pieza siga al mouse mientras el mouse esté pulsado,
	/// llevando manualmente la pieza a la nueva posición que indique el mouse
	/// </summary>
	private void OnMouseDrag() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (ralteza2Logic.gameState != I2GameState.Playing) {
			return;
		}

		if (state != I2PieceState.Dragged) {
			return;
		}

		Camera camera = Camera.main;
		Vector3 mousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.transform.position.z + 5));
		// Moves the piece by the mouse offset rather than jumping to the cursor, so it keeps the
		// place where it was grabbed.
		Vector3 displacement = mousePosition - initialMousePosition;

		myTransform.position = draggedStartPosition + displacement;
	}

	/// <summary>
	/// Método que recibe notificaciones del mouse cuando el mouse se levanta luego
	/// de haber arrastrado la pieza
	/// </summary>
	private void OnMouseUp() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (ralteza2Logic.gameState != I2GameState.Playing) {
			return;
		}

		if (state != I2PieceState.Dragged) {
			return;
		}

		// Hit tests use the piece's width and height as given by Setup.
		int slot;
		I2Equation equation = equations.FindEquationForPosition(myTransform.position, width, height, out slot);
		if (equation != null) {
			// We are on a slot
			if (equation.ContainsPiece(slot, this)) {
				// The slot contains me, so return to my last position
				ReturnToLastPosition();
				return;
			}

			if (!equation.IsEmpty(slot)) {
				// Fail precondition
				ralteza2Logic.InvalidMove();
				ReturnToLastPosition();
				return;
			}
		}
		// Either a free slot or no slot at all, in which case the piece goes home
		PlaceInSlot(equation, slot);
	}

	/// <summary>
	/// Coloca la pieza en una casilla libre de una ecuación, o la devuelve a su
	/// posición original si la ecuación es null.
	/// </summary>
	/// <param name="equation">La ecuación donde se quiere poner la pieza.</param>
	/// <param name="slot">La casilla de la ecuación.</param>
	public void PlaceInSlot(I2Equation equation, int slot) {
		// Releasing the previous slot before taking the new one keeps a piece in at most one slot.
		if (myEquation != null) {
			myEquation.RemovePiece(mySlot);
		}
		myEquation = equation;
		mySlot = slot;
		if (myEquation != null) {
			ralteza2Logic.PlayPieceSound();
			// AddPiece starts the move and then checks the equation, so MarkApplied may arrive
			// while the piece is still Returning.
			myEquation.AddPiece(mySlot, this);
		} else {
			ReturnToOriginalPosition();
		}
	}

	/// <summary>
	/// Marca la pieza actual como aplicada, cuando ella se encuentra dentro de
	/// una ecuación resuelta
	/// </summary>
	public void MarkApplied() {
		if (state == I2PieceState.AtEase) {
			state = I2PieceState.Applied;
		} else {
			// Can't change now, but maybe soon later
			applied = true;
		}
	}

	/// <summary>
	/// Inicialización del objeto luego de que éste haya sido creado programáticamente
	/// </summary>
	/// <param name="id">Id único de la pieza.</param>
	/// <param name="fraction">Fracción que muestra la pieza.</param>
	/// <param name="width">Ancho de la pieza cuando se lleva a solucionar una ecuación.</param>
	/// <param name="height">Alto de la pieza cuando se lleva a solucionar una ecuación.</param>
	/// <param name="miniGameManager">Mini game manager con el que se trabaja.</param>
	/// <param name="ralteza2Logic">Lógica del juego con la que se trabaja.</param>
	/// <param name="equations">Equations con el que se trabaja.</param>
	public void Setup(int id, I2Fraction fraction, float width, float height, MiniGameManagement miniGameManager, Ralteza2Logic ralteza2Logic, I2Equations equations) {
		this.id = id;
		this.fraction = fraction;
		this.width = width;
		this.height = height;
		this.miniGameManager = miniGameManager;
		this.ralteza2Logic = ralteza2Logic;
		this.equations = equations;
	}

	/// <summary>
	/// Mueve la pieza haciendo animación a una nueva posición
	/// </summary>
	/// <param name="newPosition">New position.</param>
	public void MoveTo(Vector3 newPosition) {
		startPosition = myTransform.position;
		// An exact match with no movement makes no animation, which also avoids dividing by a zero
		// expectedTime.
		if (newPosition == startPosition) {
			return;
		}
		lastPosition = newPosition;
		elapsedTime = 0f;
		// Time in seconds is distance over speed; for example, 10 units at 50 per second take 0.2
		// s.
		expectedTime = (Vector3.Distance(startPosition, lastPosition) / autoPlacementSpeed);
		state = I2PieceState.Returning;
	}

	/// <summary>
	/// Retorna de una posición anterior a la posición original
	/// </summary>
	public void ReturnToOriginalPosition() {
		MoveTo(originalPosition);
	}

	/// <summary>
	/// Retorna a la última posición válida
	/// </summary>
	public void ReturnToLastPosition() {
		// Animates from the current dragged position back to the last resting place.
		MoveTo(lastPosition);
	}
}

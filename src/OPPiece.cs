using UnityEngine;

/// <summary>
/// Componente que representa el bloque que usará el usuario para resolver
/// la ecuación en el mini juego Operaciones
/// </summary>
public class OPPiece : MonoBehaviour {
	//Operación que representa el bloque
	[System.NonSerialized]
	public OPOps op;
	//Ancho del bloque que se usará para resolver la ecuación
	[System.NonSerialized]
	public float width;
	//Alto del bloque para resolver la ecuación
	[System.NonSerialized]
	public float height;
	//Id del bloque
	[System.NonSerialized]
	public int id;
	//Referencia al MiniGameManagement que se ejecuta en el nivel actual
	[System.NonSerialized]
	public MiniGameManagement miniGameManager;
	//Referencia al script lógico del juego Operaciones
	[System.NonSerialized]
	public OperacionesLogic operacionesLogic;
	//Referencia a las ecuaciones 
	[System.NonSerialized]
	public OPEquations equations;
	//Velocidad en que se coloca de regreso el bloque en su posición original
	public float autoPlacementSpeed = 50f;
	//Estado actual del bloque
	[System.NonSerialized]
	public OPPieceState state;
	//Posición original del bloque
	private Vector3 originalPosition;
	//Última posición que tomó el bloque antese de moverse
	private Vector3 lastPosition;
	//Posición inicial para comezar la animación al devolverse a su última
	//o a su precedente
	private Vector3 startPosition;
	//Contador para definir la velocidad con la que se mueve el bloque en la vuelta a la posición original
	private float elapsedTime;
	//Tiempo esperado en que debería tardar el bloque en volver a su posición original
	private float expectedTime;
	//Transform del bloque
	private Transform myTransform;
	//Posición original del mouse cuando se está arrastrando el bloque
	private Vector3 initialMousePosition;
	//Posición inicial del bloque cuando se está arrastrando
	private Vector3 draggedStartPosition;
	//Target actual donde se encuentra, si es que se encuentra en alguno
	private OPTarget myTarget;
	//Indicador de que el bloque ya fué aplicado
	private bool applied;
	
	/// <summary>
	/// Inicialiación 
	/// </summary>
	private void Start() {
		myTransform = transform;

		// originalPosition is where a piece returns when dropped outside any cell; lastPosition is
		// its most recent resting place.
		lastPosition = originalPosition = myTransform.position;
		state = OPPieceState.AtEase;
	}

	/// <summary>
	/// Hace que se mueva el bloque al lugar correcto maneja las animaciones
	/// </summary>
	private void FixedUpdate() {
		// While the game is stopped, any drag or animation in progress is cancelled and the piece
		// snaps back to its resting position.
		if (miniGameManager.IsStopped()) {
			if (state != OPPieceState.AtEase && state != OPPieceState.Applied) {
				myTransform.position = lastPosition;
				state = applied ? OPPieceState.Applied : OPPieceState.AtEase;
			}
			return;
		}

		if (state == OPPieceState.Returning) {
			elapsedTime += Time.deltaTime;
			// The step is sized so the trip lasts distance/autoPlacementSpeed seconds at a steady
			// speed.
			float fraction = elapsedTime / expectedTime;
			if (fraction < 1.0f) {
				myTransform.position = Vector3.Lerp(startPosition, lastPosition, fraction);
			} else {
				myTransform.position = lastPosition;
				// A piece marked applied during its animation becomes locked only when it arrives.
				state = applied ? OPPieceState.Applied : OPPieceState.AtEase;
			}
		}
	}

	/// <summary>
	/// Maneja el evento de cuando se hizo una pulsación sobre un bloque para luego arrastrarlo
	/// </summary>
	private void OnMouseDown() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (operacionesLogic.gameState != OPGameState.Playing) {
			return;
		}

		// Only a piece at rest can be picked up; moving and applied pieces ignore clicks.
		if (state != OPPieceState.AtEase) {
			//Can't toutch while we are returning
			return;
		}

		Camera camera = Camera.main;
		Vector3 cameraPosition = camera.transform.position;

		// The point is taken at z+5 from the camera so the piece is drawn in front of the board
		// while it is dragged.
		initialMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cameraPosition.z + 5));
		draggedStartPosition = new Vector3(lastPosition.x, lastPosition.y, cameraPosition.z + 5);
		myTransform.position = draggedStartPosition;
		state = OPPieceState.Dragged;
	}

	/// <summary>
	/// Hace que la pieza sigua al mouse mientras el mouse esté pulsado, 
	/// llevando manualmente el bloque a la nueva posición que indique el mouse
	/// </summary>
	private void OnMouseDrag() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (operacionesLogic.gameState != OPGameState.Playing) {
			return;
		}

		if (state != OPPieceState.Dragged) {
			return;
		}

		Camera camera = Camera.main;
		Vector3 mousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.transform.position.z + 5));
		// Moves the piece by the mouse offset rather than jumping to the cursor, so it keeps the
		// place where it was grabbed.
		Vector3 displacement = mousePosition - initialMousePosition;
		
		Vector3 newPiecePosition = draggedStartPosition + displacement;
		myTransform.position = newPiecePosition;
	}

	/// <summary>
	/// Método que recibe notificaciones del mouse cuando el mouse se levanta luego
	/// de haber el bloque
	/// </summary>
	private void OnMouseUp() {
		if (miniGameManager.IsStopped()) {
			return;
		}
		if (operacionesLogic.gameState != OPGameState.Playing) {
			return;
		}

		if (state != OPPieceState.Dragged) {
			return;
		}

		// Hit tests use the piece's width and height as given by Setup.
		OPTarget target = equations.FindTargetForPosition(myTransform.position, width, height);
		if (target != null) {
			// We are on a target
			if (target.ContainsPiece(this)) {
				// The target contains me, so return to my last position
				ReturnToLastPosition();
				return;
			}

			if (!target.CanReceivePiece(this)) {
				// Fail precondition
				operacionesLogic.InvalidMove();
				ReturnToLastPosition();
				return;
			}
		}
		// We are not into a target, but also, are good to put the piece into the target (probably his position)
		PlaceInTarget(target);
	}

	/// <summary>
	/// Coloca un bloque en un target específico donde la pieza pueda colocarse.
	/// </summary>
	/// <param name="target">El objetivo donde se quiere poner el bloque.</param>
	public void PlaceInTarget(OPTarget target) {
		// Releasing the previous cell before taking the new one keeps a piece in at most one cell.
		if (myTarget != null) {
			myTarget.RemovePiece(this);
		}
		myTarget = target;
		if (myTarget != null) {
			// AddPiece starts the move and then checks the equation, so MarkApplied may arrive
			// while the piece is still Returning.
			myTarget.AddPiece(this);
		} else {
			ReturnToOriginalPosition();
		}
	}

	/// <summary>
	/// Marca la pieza actual como aplicada, cuando ella se encuentra dentro de 
	/// un rectangulo morado y también cuando ella hace parte de una ecuación válida
	/// </summary>
	public void MarkApplied() {
		if (state == OPPieceState.AtEase) {
			state = OPPieceState.Applied;
		} else {
			// Can't change now, but maybe soon later
			applied = true;
		}
	}

	/// <summary>
	/// Inicialización del objeto luego de que éste haya sido creado programáticamente
	/// </summary>
	/// <param name="id">Id único del bloque.</param>
	/// <param name="op">Operación relacionada.</param>
	/// <param name="width">Ancho del bloque cuando se lleva a solucionar una ecuación.</param>
	/// <param name="height">Alto del bloque cuando se lleva a solucionar una ecuación.</param>
	/// <param name="miniGameManager">Mini game manager con el que se trabaja.</param>
	/// <param name="operacionesLogic">Operaciones logic con el que se trabaja.</param>
	/// <param name="equations">Equations con el que se trabaja.</param>
	public void Setup(int id, OPOps op, float width, float height, MiniGameManagement miniGameManager, OperacionesLogic operacionesLogic, OPEquations equations) {
		this.id = id;
		this.op = op;
		this.width = width;
		this.height = height;
		this.miniGameManager = miniGameManager;
		this.operacionesLogic = operacionesLogic;
		this.equations = equations;
	}

	/// <summary>
	/// Mueve el bloque haciendo animación a una nueva posición
	/// </summary>
	/// <param name="newPosition">New position.</param>
	public void MoveTo(Vector3 newPosition) {
		startPosition = myTransform.position;
		// An exact match with no movement makes no animation, which also avoids dividing by a zero
		// expectedTime.
		if (newPosition == startPosition) {
			// Don't move
			return;
		}
		lastPosition = newPosition;
		elapsedTime = 0f;
		// Time in seconds is distance over speed; for example, 10 units at 50 per second take 0.2
		// s.
		expectedTime = (Vector3.Distance(startPosition, lastPosition) / autoPlacementSpeed);
		state = OPPieceState.Returning;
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

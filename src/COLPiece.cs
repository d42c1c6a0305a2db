/*
 * A draggable piece with three states. Mouse down lifts it to the drag depth. Dragging follows the
 * pointer, keeping the grab offset. Release asks COLColumns which column lies under the piece,
 * reports the outcome to ColumnsLogic, and then stacks the piece, sends it back to its last spot,
 * or sends it back to its spawn spot. Every move other than dragging is animated in FixedUpdate by
 * linear interpolation toward lastPosition. Setup must supply the collaborators before any mouse
 * event, and Start records the spawn position.
 */
using UnityEngine;

public class COLPiece : MonoBehaviour {
  /// <summary>
  /// Units per second; MoveTo turns distance into a duration with it.
  /// </summary>
  public float autoPlacementSpeed = 200;

  [System.NonSerialized]
  public int size;
  [System.NonSerialized]
  public float width;
  [System.NonSerialized]
  public float height;
  [System.NonSerialized]
  public int id;

  [System.NonSerialized]
  public MiniGameManagement miniGameManager;

  // For easing the dragging
  [System.NonSerialized]
  public COLColumns columns;
  [System.NonSerialized]
  public ColumnsLogic columnsLogic;

  /// <summary>
  /// AtEase accepts mouse down, Dragged accepts drag and release, and Returning is advanced in
  /// FixedUpdate.
  /// </summary>
  private COLPieceState state;

  private COLColumn myColumn;

  /// <summary>
  /// originalPosition is the spawn point, lastPosition is the target of the latest move and the
  /// resting spot, and startPosition is where the current animation began.
  /// </summary>
  private Vector3 originalPosition;
  private Vector3 lastPosition;
  private Vector3 startPosition;

  private float elapsedTime;
  private float expectedTime;

  private Transform myTransform;

  private Vector3 initialMousePosition;
  private Vector3 draggedStartPosition;

  // Use this for initialization
  void Start() {
    myTransform = transform;
    lastPosition = originalPosition = myTransform.position;
    state = COLPieceState.AtEase;
  }

  // Update is called once per frame
  void Update() {
  }

  void FixedUpdate() {
    // Stopping the mini game cancels any drag or animation by snapping the piece to its target.
    if (miniGameManager.IsStopped()) {
      if (state != COLPieceState.AtEase) {
        myTransform.position = lastPosition;        
        state = COLPieceState.AtEase;
      }
      return;
    }

    if (state != COLPieceState.Returning) {
      return;
    }

    elapsedTime += Time.deltaTime;
    // A distance of 100 at speed 200 gives expectedTime 0.5, so after 0.25 s the piece is halfway.
    float percentTravelled = elapsedTime/expectedTime;
    if (percentTravelled < 1) {
      myTransform.position = Vector3.Lerp(startPosition, lastPosition, percentTravelled);
    } else {
      myTransform.position = lastPosition;
      state = COLPieceState.AtEase;
    }
    
  }
  
  // ----------------------------------------------
  void OnMouseDown() {
    if (miniGameManager.IsStopped()) {
      return;
    }

    if (columnsLogic.gameState != COLGameState.Playing) {
      return;
    }

    if (state != COLPieceState.AtEase) {
      return;
    }

    Camera cam = Camera.main;
    Vector3 camPos = cam.transform.position;
    // The press point is taken at the drag depth, and the piece jumps to that depth while keeping
    // the x and y of its rest position.
    initialMousePosition = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camPos.z + 5));
    draggedStartPosition = new Vector3(lastPosition.x, lastPosition.y, camPos.z + 5);
    myTransform.position = draggedStartPosition;
    state = COLPieceState.Dragged;
  }
  
  void OnMouseDrag() {
    if (miniGameManager.IsStopped()) {
      return;
    }

    if (columnsLogic.gameState != COLGameState.Playing) {
      return;
    }

    if (state != COLPieceState.Dragged) {
      return;
    }

    Camera cam = Camera.main;
    Vector3 mousePos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.transform.position.z + 5));
    // The offset from the press point keeps the piece under the same spot of the cursor.
    Vector3 mouseDelta = mousePos - initialMousePosition;
    Vector3 newPos = draggedStartPosition + mouseDelta;
    myTransform.position = newPos;
  }
 
  void OnMouseUp() {
    if (miniGameManager.IsStopped()) {
      return;
    }
    
    if (columnsLogic.gameState != COLGameState.Playing) {
      return;
    }

    if (state != COLPieceState.Dragged) {
      return;
    }

    Debug.Log("Piece released");

    // The drop test uses the piece's bottom-centre origin together with its full width and height.
    COLColumn col = columns.FindColumnForPosition(myTransform.position, width, height);
    if (col != null) {
      Debug.Log("On top of a column");

      // Dropped back on its own column, the piece plays the placed sound and slides back to its
      // slot without changing columns.
      if (col.ContainsPiece(this)) {
        Debug.Log("Was all ready on column");
        columnsLogic.PlacedPiece();
        ReturnToLastPosition();
        return;
      }

      // When the column is full, the error and not-placed sounds play, and the piece slides back
      // to its previous slot or its spawn spot.
      if (!col.CanReceivePiece(this)) {
        Debug.Log("Can not receive piece");
        columnsLogic.InvalidMove();
        columnsLogic.NotPlacedPiece();
        ReturnToLastPosition();
        return;
      }

      Debug.Log("The piece will be placed");
      columnsLogic.PlacedPiece();
      // Placed drops this id from the loose set and may end the round.
      columnsLogic.Placed(this);
    } else {
      Debug.Log("The piece will be freed");
      columnsLogic.NotPlacedPiece();
      columnsLogic.NotPlaced(this);
    }
        
    // A null col removes the piece from any old column and sends it home.
    PlaceInColumn(col);
  }

  public void Setup(int id, int size, float width, float height, MiniGameManagement miniGameManager, COLColumns columns, ColumnsLogic columnsLogic) {
    this.id = id;
    this.size = size;
    this.width = width;
    this.height = height;
    this.miniGameManager = miniGameManager;
    this.columns = columns;
    this.columnsLogic = columnsLogic;
  }

  /// <summary>
  /// Removing the piece from its old column first lets that column close the gap before the new
  /// column stacks it.
  /// </summary>
  public void PlaceInColumn(COLColumn column) {
    if (myColumn != null) {
      Debug.Log("Was in an old column and will be removed");
      myColumn.RemovePiece(this);
    }

    myColumn = column;
    if (myColumn != null) {
      Debug.Log("Will be added to a column");
      myColumn.AddPiece(this);
    } else {
      Debug.Log("Will return to the original position");
      ReturnToOriginalPosition();
    }
  }

  public void MoveTo(Vector3 newPosition) {
    startPosition = myTransform.position;
    // Unity's approximate vector equality skips zero-length moves and leaves the state unchanged.
    if (newPosition == startPosition) {
      return;
    }
    // The target is stored before animating, so a stop during the move snaps the piece to its
    // destination.
    lastPosition = newPosition;
    elapsedTime = 0;
    expectedTime = Vector3.Distance(startPosition, lastPosition)/autoPlacementSpeed;
    state = COLPieceState.Returning;
  }

  public void ReturnToOriginalPosition()
  {
    MoveTo(originalPosition);
  }

  public void ReturnToLastPosition()
  {
    // lastPosition still holds the rest spot, so this animates back from wherever the drag left
    // the piece.
    MoveTo(lastPosition);
  }
}

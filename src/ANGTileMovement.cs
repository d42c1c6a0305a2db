/*
 * Lets the player drag a tile with the mouse, then either snaps it to a spot anglesLogic accepts
 * or slides it back home over time. The mouse callbacks call Select, Drag and Deselect, which move
 * state from AtEase to Dragged and then to AtEase or Returning. FixedUpdate animates Returning,
 * and while the mini game is stopped it sends any tile that is mid-drag or mid-return home.
 * setPosition keeps initialPosition and draggedStartPosition in step.
 */
using UnityEngine;

public class ANGTileMovement : MonoBehaviour {

    #region Unity functionality

    [System.NonSerialized]
    public int valueBlock;
        [System.NonSerialized]
    public float speed = 400f;
	[System.NonSerialized]
	public MiniGameManagement miniGameManager;
	[System.NonSerialized]
    public ANGTileState state;

    private Vector3 initialPosition;
    private Vector3 originalPosition;
    private Vector3 draggedStartPosition;
	private Vector3 initialMousePosition;
	private Vector3 startingReturnPosition;
	private float	totalTime;
	private float	time;
	private Color 	startingColor;
	[System.NonSerialized]
	public int		tileId;
	[System.NonSerialized]
	public Angles_Logic anglesLogic;

    void Start() {
        originalPosition    = transform.position;
        setPosition(transform.position);
        state = ANGTileState.AtEase;
    }

	void OnMouseDown() {
		if (!miniGameManager.IsStopped()) {
			Select();
		}
	}

	void OnMouseUp() {
		if (!miniGameManager.IsStopped()) {
			Deselect();
		}
	}

	void OnMouseDrag() {
		if (!miniGameManager.IsStopped()) {
			Drag();
		}
	}
	#endregion



    #region Misc methods
    public void Select() {
		if (anglesLogic.IsShowing()) {
			return;
		}
        if (state != ANGTileState.AtEase) {
            return;
        }
        // Moves the tile to draggedStartPosition, the base that Drag adds the mouse offset to.
        transform.position          = draggedStartPosition;

        Camera cam					= Camera.main;
        initialMousePosition        = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.transform.position.z + 5));

        state = ANGTileState.Dragged;



    }

    public void Drag() {
        if (state != ANGTileState.Dragged) {
            return;
        }
        Camera cam          = Camera.main;
        Vector3 mousePos    = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.transform.position.z + 5));
        // Drag uses the offset from the press point, so the tile keeps where it was grabbed
        // instead of centring on the cursor.
        Vector3 diff        = mousePos - initialMousePosition;
        Vector3 pos         = draggedStartPosition + diff;

        transform.position  = pos;
    }

    public void Deselect() {
        if (state != ANGTileState.Dragged) {
            return;
        }
		Vector3 validPosition				= anglesLogic.CanPlace(transform, valueBlock);

		// CanPlace signals no valid spot with a zero vector. Any other value is the snap point,
		// and the tile is placed there at z 0.
		if (validPosition.magnitude != 0) {
			state							= ANGTileState.AtEase;
	        transform.position              = new Vector3(validPosition.x, validPosition.y, 0);
    	    setPosition(transform.position);
			anglesLogic.PlayWin();
			return;
		}

		// On a miss, home is reset to the position captured in Start, so the tile returns there
		// and not to its last snapped spot.
		setPosition(originalPosition);
		anglesLogic.PlayLose();

			startingReturnPosition = transform.position;
			float dist = (draggedStartPosition - startingReturnPosition).magnitude;
			// The return lasts as long as covering the distance at speed units per second. For
			// example, 200 units at 400 takes 0.5 s.
			totalTime  = dist / speed;
	        time = 0;
    	    state = ANGTileState.Returning;
    }

	void FixedUpdate() {
		if (miniGameManager != null && miniGameManager.IsStopped()) {
			if (state != ANGTileState.AtEase && state != ANGTileState.Asigned) {
				transform.position = initialPosition;
				state = ANGTileState.AtEase;
			}
			return;
		}
	    if (state != ANGTileState.Returning) {
	        return;
	    }

	    time += Time.deltaTime;

	    // This is the fraction of the return done. For example, time 0.25 of a totalTime of 0.5
	    // gives 0.5, halfway along the lerp.
	    float tiempo    = time / totalTime;

	    if (tiempo < 1.0f) {
	    	transform.position = Vector3.Lerp(startingReturnPosition, draggedStartPosition, tiempo);
	    	return;
	    }
        // The tile lands exactly on initialPosition, whose z can differ from the lerp's end point.
        transform.position = initialPosition;
        state = ANGTileState.AtEase;
    }
    #endregion
	
    /// <summary>
    /// Both fields change together: Select and the return lerp read draggedStartPosition, and the
    /// finish reads initialPosition.
    /// </summary>
    private void setPosition(Vector3 pos) {
        initialPosition = pos;
        draggedStartPosition = new Vector3(initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5);
    }

}

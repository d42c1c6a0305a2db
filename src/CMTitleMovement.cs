/*
 * Drag-and-drop state machine for one tile, driven by the Select, Drag and Deselect calls from
 * CMMouseDetection. A press moves the tile to a drag depth, and dragging moves it by the mouse's
 * offset. On release it asks placementLogic for a spot: a nonzero answer snaps the tile there and
 * makes it the new rest point, while a zero answer plays the lose clip and FixedUpdate glides the
 * tile back. While the minigame is stopped, any tile that is neither at ease nor assigned is reset
 * to its rest point.
 */
using UnityEngine;

public class CMTitleMovement : MonoBehaviour {
	
    [System.NonSerialized]
    public int valueBlock;

    public AudioClip win;
    public AudioClip lose;
    
    /// <summary>
    /// Rest position. setPosition recomputes it together with draggedStartPosition, which has the
    /// same x and y at the camera's z plus 5.
    /// </summary>
    private Vector3 initialPosition;
    /// <summary>
    /// Spawn position, restored as the rest point after a failed drop.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 draggedStartPosition;
    private Vector3 initialMousePosition;
    private Vector3 startingReturnPosition;
    private float totalTime;
    private float time;
    private Color startingColor;
	
	public float speed = 400;
	
	[System.NonSerialized]
	public MiniGameManagement miniGameManager;
    [System.NonSerialized]
    public CMTileState state;
    [System.NonSerialized]
    public int tileId;
    [System.NonSerialized]
    public CMPlacementLogic placementLogic;

	void Start () {
		originalPosition = transform.position;
        setPosition(transform.position);
        state = CMTileState.AtEase;
	}

    public void Select()
    {
        if (placementLogic.IsShowing())
            return;

        if (state != CMTileState.AtEase)
            return;
        
        transform.position = draggedStartPosition;
        Camera mainCamera = Camera.main;
        initialMousePosition = mainCamera.ScreenToWorldPoint(
            new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                mainCamera.transform.position.z + 5));
        state = CMTileState.Dragged;
    }

    public void Drag()
    {
        if (state != CMTileState.Dragged)
            return;

        Camera mainCamera = Camera.main;
        Vector3 finalMousePosition = mainCamera.ScreenToWorldPoint(
            new Vector3(
                Input.mousePosition.x,
                Input.mousePosition.y,
                mainCamera.transform.position.z + 5));
        Vector3 displacement = finalMousePosition - initialMousePosition;
        Vector3 moveTo = draggedStartPosition + displacement;
        transform.position = moveTo;
    }

    public void Deselect()
    {
        if (state != CMTileState.Dragged)
            return;

        Vector3 final = placementLogic.CanPlace(tileId, transform);
        // A zero vector from CanPlace means there is no valid spot.
        if (final.magnitude != 0)
        {
            state = CMTileState.AtEase;
            transform.position = new Vector3(final.x, final.y, 0);
            setPosition(transform.position);
            audio.clip = win;
            audio.Play();
        }
        else
        {
            // A failed drop also drops any earlier successful placement and sends the tile back
            // toward where it spawned.
            setPosition(originalPosition);
            audio.clip = lose;
            audio.Play();
            startingReturnPosition = transform.position;
            float amount = (draggedStartPosition - startingReturnPosition).magnitude;
            // Glide time is distance over speed, so 200 units at 400 per second takes 0.5 s. At
            // distance zero totalTime is 0, the first tick's ratio is infinite, and the tile snaps
            // home at once.
            totalTime = amount / speed;
            time = 0;
            state = CMTileState.Returning;
        }
    }

	void FixedUpdate()
	{
		if(miniGameManager != null && miniGameManager.IsStopped() == true)
		{
			if(state != CMTileState.AtEase && state != CMTileState.Asigned)
			{
				transform.position = initialPosition;
				state = CMTileState.AtEase;
			}

			return;
		}

		if (state != CMTileState.Returning)
        {
            return;
        }

        time += Time.deltaTime;
        float ratio = time / totalTime;
        if (ratio < 1)
        {
            transform.position = Vector3.Lerp(startingReturnPosition, draggedStartPosition, ratio);
        }
        else
        {
            transform.position = initialPosition;
            state = CMTileState.AtEase;
        }
	}

    private void setPosition(Vector3 pos)
    {
        initialPosition = pos;
		draggedStartPosition = new Vector3(initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5);
    }
}

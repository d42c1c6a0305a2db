/*
 * Moves one draggable tile through its states. It is AtEase until pressed and Dragged while
 * following the pointer. On release it becomes Asigned if the mat accepts it, or Returning while
 * it animates back before resting at its start. Select, Drag and Deselect come from
 * O1MouseDetection; drags report to the mat through PassingOver and drops through CanPlace. While
 * the mini game is stopped, input is ignored and FixedUpdate snaps any unplaced tile that is away
 * from home back to its start.
 */
using UnityEngine;

public class O1TileMovement : MonoBehaviour
{
	// Configurable variables
	public float speed = 400;
	// Public variables
	[System.NonSerialized]
	public MiniGameManagement miniGameManager;
	[System.NonSerialized]
	public O1TileState state;
	[System.NonSerialized]
	public int tileId;
	[System.NonSerialized]
	public O1PlacementMatLogic placementMatLogic;
	// Private variables
	private Vector3 initialPosition;
	private Vector3 draggedStartPosition;
	private Vector3 initialMousePosition;
	private Vector3 startingReturnPosition;
	private float totalTime;
	private float time;
	private Color startingColor;
	// Use this for initialization
	void Start ()
	{
		initialPosition = transform.position;
		// A dragged tile keeps its start x and y but moves to the camera's z plus 5, a fixed depth
		// from the camera.
		draggedStartPosition = new Vector3(initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5);
		state = O1TileState.AtEase;
		startingColor = renderer.material.color;
	}
	
	public void Select()
	{
		if (miniGameManager.IsStopped()) { return; }
		if (state != O1TileState.AtEase) { return; }
		transform.position = draggedStartPosition;
		renderer.material.color = Color.white;
		// calculamos la posición del ratón
		Camera camera = Camera.main;
		// The pointer is stored in world units at that same depth, so each later drag position is
		// a world offset from this press.
		initialMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.transform.position.z + 5));
		state = O1TileState.Dragged;
	}
		
	public void Drag()
	{
		if (miniGameManager.IsStopped()) { return; }
		if (state != O1TileState.Dragged) { return; }
		// calculamos la posición del ratón
		Camera camera = Camera.main;
		Vector3 newMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.transform.position.z + 5));
		Vector3 delta = newMousePosition - initialMousePosition;
		Vector3 newPos = draggedStartPosition + delta;
		transform.position = newPos;
		placementMatLogic.PassingOver(newPos);
	}
	
	public void Deselect()
	{
		if (miniGameManager.IsStopped()) { return; }
		if (state != O1TileState.Dragged) { return; }
		renderer.material.color = startingColor;
		// When the mat accepts the tile it has already positioned it, so the tile stays where it
		// is.
		if (placementMatLogic.CanPlace(tileId, transform))
		{
			state = O1TileState.Asigned;
			return;
		}
		
		startingReturnPosition = transform.position;
		// Return time is distance divided by speed; e.g. 200 units at speed 400 take 0.5 s.
		float dist = (draggedStartPosition - startingReturnPosition).magnitude;
		totalTime = dist / speed;
		time = 0;
		state = O1TileState.Returning;
	}
	
	void FixedUpdate()
	{
		if (miniGameManager.IsStopped())
		{
			if (state != O1TileState.AtEase && state != O1TileState.Asigned)
			{
				transform.position = initialPosition;
				state = O1TileState.AtEase;
				renderer.material.color = startingColor;
			}
			return;
		}
		if (state != O1TileState.Returning) { return; }
		time += Time.deltaTime;
		float factor = time / totalTime;
		// Lerps back to the drag start point, then snaps to initialPosition, which also restores
		// the tile's original depth.
		if (factor < 1)
		{
			transform.position = Vector3.Lerp(startingReturnPosition, draggedStartPosition, factor);
			return;
		}
		transform.position = initialPosition;
		state = O1TileState.AtEase;
	}
}

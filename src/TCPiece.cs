/*
 * Draggable piece that the player drops onto columns; it moves between the AtEase, Dragged and
 * Returning states. Mouse down picks the piece up, dragging follows the cursor's offset, and mouse
 * up asks TCColumns which column is below, then either rejects the drop, places the piece or sends
 * it home. All movement after a drop is animated in FixedUpdate by interpolating from
 * startPosition to lastPosition at autoPlacementSpeed. Setup must supply the references before
 * input arrives, and stopping the mini game snaps any moving piece to lastPosition.
 */
using UnityEngine;
using System;
using Zalterio;

public class TCPiece					:MonoBehaviour
{
	/// <summary>
	/// Share of a column's capacity this piece takes.
	/// </summary>
	[NonSerialized]
	public Fraction						size;
	[NonSerialized]
	public float						width,
										height;
	/// <summary>
	/// Identity TCColumn uses to find this piece.
	/// </summary>
	[NonSerialized]
	public int							id;
	[NonSerialized]
	public MiniGameManagement			miniGameManager;
	[NonSerialized]
	public TCColumns					columns;
	[NonSerialized]
	public TwoColumnsLogic				twoColumnsLogic;
	[NonSerialized]
	public float						autoPlacementSpeed = 500f;
	[NonSerialized]
	public bool							dummyPiece;
	
	private TCPieceState				state;
	 		
	/// <summary>
	/// Column holding the piece, or null when free; PlaceInColumn keeps it matched with that
	/// column's list.
	/// </summary>
	private TCColumn					myColumn;
	/// <summary>
	/// originalPosition is the home spot; lastPosition is the target of the current or latest move
	/// and so the resting spot; startPosition is where the current animation began.
	/// </summary>
	private Vector3						originalPosition,
										lastPosition,
										startPosition;
	/// <summary>
	/// expectedTime is the travel time in seconds, distance over speed.
	/// </summary>
	private float						elapsedTime,
										expectedTime;
	private Transform					myTransform;
	
	// For dragging
	private Vector3						initialMousePosition,
										draggedStartPosition;

	// ******************************************************************************
	private void Start()
	{
		myTransform = transform;
		// Home is wherever the piece stands when Start runs. MoveTo reads myTransform, set here,
		// so placement must come after Start.
		lastPosition = originalPosition = myTransform.position;
		state = TCPieceState.AtEase;
	} // EOF void Start()
	
	// ******************************************************************************
	private void Update()
	{
	
	} // EOF void Update()

	// ******************************************************************************
	private void FixedUpdate()
	{
		if (this.miniGameManager.IsStopped())
		{
			if (this.state != TCPieceState.AtEase)
			{
				// During a drag lastPosition is still the spot from before pickup, so stopping
				// cancels the drag.
				this.myTransform.position = this.lastPosition;
				this.state = TCPieceState.AtEase;
			}
			return;
		}
		if(state != TCPieceState.Returning)
			return;

		elapsedTime += Time.deltaTime;
		// Example: a distance of 250 at speed 500 gives 0.5 s; after 0.25 s the piece is halfway.
		float							currenPercent = elapsedTime/expectedTime;
		
		if(currenPercent < 1f)
		{
			myTransform.position = Vector3.Lerp(startPosition, lastPosition, currenPercent);
		}
		else
		{
			// The exact snap ends the move and leaves no interpolation remainder.
			myTransform.position = lastPosition;
			state = TCPieceState.AtEase;
		} // EOF check if reach last position
	} // EOF void FixedUpdate()
	
	// ******************************************************************************
	private void OnMouseDown()
	{
		if (this.miniGameManager.IsStopped())
		{
			return;
		}
		if (this.twoColumnsLogic.gameState != TCGameState.Playing)
		{
			return;
		}
		// Clicks during an animation are ignored.
		if(state != TCPieceState.AtEase)
			return;
		
		Camera							camera = Camera.main;
		Vector3							camPosition = camera.transform.position;
		initialMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
																	 Input.mousePosition.y,
																	 camPosition.z+5f));
		// The drag starts from the resting spot, not from the current transform.
		draggedStartPosition = new Vector3(lastPosition.x, lastPosition.y, camPosition.z+5f);
		
		myTransform.position = draggedStartPosition;
		state = TCPieceState.Dragged;
	} // EOF void OnMouveDown()
	
	// ******************************************************************************
	private void OnMouseDrag()
	{
		if (this.miniGameManager.IsStopped())
		{
			return;
		}
		if (this.twoColumnsLogic.gameState != TCGameState.Playing)
		{
			return;
		}
		if(state != TCPieceState.Dragged)
			return;
		
		Camera							camera = Camera.main;
		Vector3							currentMousePosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,
																							 Input.mousePosition.y,
																							 camera.transform.position.z+5f)),
										dif;
		// The offset from the press point keeps the grab point under the cursor, so the piece
		// doesn't jump.
		dif = (currentMousePosition - initialMousePosition); // Offset
		
		Vector3							newPosition = draggedStartPosition + dif;
		
		myTransform.position = newPosition;											
	} // EOF void OnMouseDrag()
	
	// ******************************************************************************
	private void OnMouseUp()
	{
		if (this.miniGameManager.IsStopped())
		{
			return;
		}
		if (this.twoColumnsLogic.gameState != TCGameState.Playing)
		{
			return;
		}
		if(state != TCPieceState.Dragged)
			return;
		
		TCColumn						column = columns.FindColumnForPosition(myTransform.position, width, height);
		
		if(column != null)
		{
			// Dropping back on its own column just returns the piece to its slot and reports
			// nothing.
			if(column.ContainsPiece(this))
			{
				ReturnToLastPosition();
				return;
			}
			else if(!column.CanReceivePiece(this))
			{
				// Can't place piece in this column because it is already full
				twoColumnsLogic.InvalidMove();
				ReturnToLastPosition();
				return;
			}
			else
			{
				// Placed is reported before PlaceInColumn moves the piece.
				twoColumnsLogic.Placed(this);
				// We are dropping over a valid column
			} // EOF if can place
		}
		else
		{
			// With a null column, PlaceInColumn takes the piece out of its old column and sends it
			// home.
			twoColumnsLogic.NotPlaced(this);
		} // EOF if column not null
		
		PlaceInColumn(column);
	} // EOF void OnMouseUp()
	
	// ******************************************************************************
	public void Setup(int id, Fraction size, float width, float height, MiniGameManagement miniGameManager, TCColumns columns, bool dummyPiece, TwoColumnsLogic twoColumnsLogic)
	{
		this.id = id;
		this.size = size;
		this.width = width;
		this.height = height;
		this.miniGameManager = miniGameManager;
		this.columns = columns;
		this.dummyPiece = dummyPiece;
		this.twoColumnsLogic = twoColumnsLogic;
	} // EOF Setup(...)
	
	// ******************************************************************************
	public void PlaceInColumn(TCColumn column)
	{
		// Removing first lowers the old column's used total and relays out its remaining pieces.
		if(myColumn != null)
			myColumn.RemovePiece(this);
		
		this.myColumn = column;
		
		if(myColumn != null) // Set to the new column
		{
			// AddPiece's layout calls MoveTo on this piece with its slot.
			myColumn.AddPiece(this);
		}
		else // Set to a NULL column
		{
			ReturnToOriginalPosition();
		}
	} // EOF void PlaceInColumn(TCColumn column)
	
	// ******************************************************************************
	public void MoveTo(Vector3 newPosition)
	{
		// Taken from the transform, so after a drop the animation starts where the piece was
		// released.
		startPosition = myTransform.position;
		
		if(newPosition == startPosition)
			return;
		
		lastPosition = newPosition;
		elapsedTime = 0;
		// The time grows with distance, so every move runs at the same speed.
		expectedTime = Vector3.Distance(startPosition, lastPosition) / autoPlacementSpeed;
		state = TCPieceState.Returning;
	} // EOF void MoveTo(Vector3 newPosition)
	
	// ******************************************************************************
	public void ReturnToOriginalPosition()
	{
		MoveTo(originalPosition);
	} // EOF void ReturnToOriginalPosition()
	// ******************************************************************************
	public void ReturnToLastPosition()
	{
		// After a rejected drop this animates back to the resting spot.
		MoveTo(lastPosition);
	} // EOF void ReturnToLastPosition()
} // EOF class TCPiece : MonoBehaviour

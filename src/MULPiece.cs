/*
 * Makes a number piece draggable with the mouse while the mini game is not stopped. It moves
 * through the AtEase, Dragged and Returning states. On release it asks multiplyLogic for a space
 * and glides to that new home or back to its start. Setup must run first to set its home
 * positions, and miniGameManager and multiplyLogic must be set before any input arrives.
 */
using System;
using UnityEngine;


public class MULPiece: MonoBehaviour {
	[NonSerialized]
	public int pieceValue;
	[NonSerialized]
	public MiniGameManagement miniGameManager;
	[NonSerialized]
	public MULTileState state;
	private MULSpace space;
	/// <summary>
	/// Position given to Setup; the piece goes back there when it is dropped outside any space.
	/// </summary>
	private Vector3 originalPosition;
	private Vector3 initialPosition;
	/// <summary>
	/// Current home raised to camera z + 5, so the piece sits in front while it is dragged and
	/// while it returns.
	/// </summary>
	private Vector3 draggedStartPosition;
	private Vector3 initialMousePosition; 
	private Vector3 startingReturnPosition;
	
	private float totalTime, time;
	[NonSerialized]
	public MultiplyLogic multiplyLogic;
	[NonSerialized]
	public Transform digitTransform;
	[NonSerialized]
	public float speed = 400.0f;

	// Use this for initialization
	void Start () {
		state = MULTileState.AtEase;
	}

	void OnMouseDown() {
		if( !miniGameManager.IsStopped() ) {
			Select();
		}
	}
	void OnMouseUp() {
		if( !miniGameManager.IsStopped() ) {
			Deselect();
		}
	}

	void OnMouseDrag() {
		if( !miniGameManager.IsStopped() ) {
			Drag();
		}
	}

	public void Select() {
		if( state != MULTileState.AtEase ) {
			return;
		}
		this.transform.position= draggedStartPosition;
		Camera cam = Camera.main;
		// Uses the same depth as Drag, so the difference of the two points is a pure screen-plane
		// offset that keeps the grab point under the cursor.
		initialMousePosition = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,cam.transform.position.z +5));
		state = MULTileState.Dragged;
	}

	public void Drag() {
		if( state != MULTileState.Dragged ) {
			return;
		}
		Camera cam = Camera.main;
		Vector3 currPos = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,cam.transform.position.z +5));
		Vector3 diff =  currPos - initialMousePosition;
		Vector3 pos = draggedStartPosition + diff;
		this.transform.position = pos;
	}

	public void Deselect() {
		// Checa si se suelta sobre algún espacio
		if( state != MULTileState.Dragged ) {
			return;
		}
		MULSpace newSpace = multiplyLogic.CanPlace( this);
		if( newSpace != null ) {
			if( space != null ) {
				space.AsignPiece(null);
			}
			space = newSpace;
			space.AsignPiece(this);
			SetPosition(space.position);
			multiplyLogic.PiecePlaced();
		}else{
			if( space != null ) {
				space.AsignPiece(null);
				space = null;
			}
			SetPosition(originalPosition);
		}
		startingReturnPosition = transform.position;
		float distance = (draggedStartPosition - startingReturnPosition).magnitude;
		// Return speed is constant: dropping the piece 200 units from home at speed 400 gives a
		// 0.5 s glide.
		totalTime = distance / speed;
		time = 0;
		state = MULTileState.Returning;

	}
	void FixedUpdate() {
		// When the game stops, any piece that is not idle snaps home and goes idle.
		if( miniGameManager != null && miniGameManager.IsStopped() ) {
			if( state != MULTileState.AtEase ) {
				this.transform.position = initialPosition;
				state = MULTileState.AtEase;
			}
			return;
		}
		if( state != MULTileState.Returning ) {
			return;
		}
		time += Time.deltaTime;
		float lambda; 
		// If totalTime is 0 the ratio is infinite, so the else branch snaps the piece home at
		// once.
		lambda = time / totalTime;
		if( lambda < 1.0f ) {
			transform.position = Vector3.Lerp( startingReturnPosition, draggedStartPosition, lambda );
		}else{
			transform.position = initialPosition;
			state = MULTileState.AtEase;
		}
	}

	public void Setup( float x, float y, float z ) {
		Vector3 pos = new Vector3(x, y, z);
		transform.position = pos;	
		originalPosition =  pos;
		SetPosition( pos );
	}

	private void SetPosition( Vector3 pos ) {
		initialPosition = pos;
		draggedStartPosition = new Vector3( initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5);
	}
}

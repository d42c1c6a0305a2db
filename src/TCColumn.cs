/*
 * Tracks one column's capacity as a Fraction and the pieces placed in it, laying them out left to
 * right from the column's position. Adding or removing a piece updates the used total and reruns
 * the layout, which calls MoveTo on each piece so it animates into its slot. IsOverColumn tests a
 * piece's rectangle against the column bounds, and Distance gives only the vertical gap, which
 * TCColumns uses to pick which column to test first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zalterio;

[Serializable]
public class TCColumn
{
	/// <summary>
	/// fullSize is the capacity; used is the sum of the sizes of the pieces held, kept in step by
	/// AddPiece and RemovePiece.
	/// </summary>
	private Fraction					fullSize,
										used;
	private List<TCPiece>				pieces;
	private Vector3						position;
	
	/// <summary>
	/// Column bounds: x runs from the frame's left edge, border left of position, rightwards by
	/// width; y is centred on position with height split evenly above and below.
	/// </summary>
	private float						minX,
										maxX,
										minY,
										maxY;
	
	// ******************************************************************************
	public TCColumn(Vector3 pos, Fraction size, float width, float height, float border)
	{
		fullSize					= size;
		used						= 0;
		pieces						= new List<TCPiece>();
		position					= pos;
		// Example: pos.x 100, border 4.8 and width 200 give minX 95.2 and maxX 295.2.
		minX						= position.x - border;
		maxX						= minX + width;
		minY						= position.y - height/2f;
		maxY						= position.y + height/2f;
	}

	// ******************************************************************************
	public bool CanReceivePiece(TCPiece piece)
	{
		// Equality is allowed, so a piece that exactly fills the remaining space is accepted;
		// AddPiece does not check this itself.
		return used+piece.size <= fullSize;
	}

	// ******************************************************************************
	public bool ContainsPiece(TCPiece piece)
	{
		int 							found = FindPiece(piece);
		
		return found >= 0;
	}
	
	// ******************************************************************************
	public void RemovePiece(TCPiece piece)
	{
		int 							found = FindPiece(piece);
		// A piece that isn't held leaves used unchanged.
		if(found < 0)
			return;
		
		// used drops before the relayout so the remaining pieces shift left to close the gap.
		used-=piece.size;
		pieces.RemoveAt(found);
		PlacePieces();
	}

	// ******************************************************************************
	public void AddPiece(TCPiece piece)
	{
		// No capacity or duplicate check here; a piece added twice is counted twice.
		pieces.Add(piece);
		used+=piece.size;
		PlacePieces();
	}

	// ******************************************************************************
	public float Distance(Vector3 piecePosition)
	{
		return Mathf.Abs(piecePosition.y - position.y);
	}
	
	// ******************************************************************************
	public bool IsOverColumn(Vector3 piecePosition, float width, float height)
	{
		float 								minPieceX = piecePosition.x,
											maxPieceX = piecePosition.x + width,
											minPieceY = piecePosition.y - height/2f,
											maxPieceY = piecePosition.y + height/2f;
		

		// Touching edges count as overlap.
		return minPieceX <= maxX && 
			   maxPieceX >= minX && 
			   minPieceY <= maxY && 
			   maxPieceY >= minY;
	}
	
	// ******************************************************************************
	private void PlacePieces()
	{
		// x sums the widths in list order: pieces 40 and 60 wide go to position and position plus
		// 40 to the right.
		float										x = 0;
		foreach(TCPiece p in pieces)
		{
			p.MoveTo(position + Vector3.right * x);
			x+=p.width;
		} // EOF foreach piece
	}
	
	// ******************************************************************************
	private int FindPiece(TCPiece piece)
	{
		// Matches by id, not by reference.
		return pieces.FindIndex(p => p.id == piece.id);
	}
}

/*
 * One board slot: expected value, position applied to its GameObject, and assigned piece;
 * IsIncorrect dereferences piece, so check HasPiece first.
 */
using UnityEngine;

public class MULSpace {
	public int spaceValue;
	public Vector3 position;
	public GameObject space;
	public MULPiece piece;
	public MULSpace(int val, float x, float y, float z, GameObject obj ) {
		this.spaceValue = val;
		position = new Vector3( x, y, z);
		space = obj;
		space.transform.position = position;
	}
	
	public bool IsIncorrect() {
		return spaceValue != piece.pieceValue;
	}
	
	public bool HasPiece() {
		return piece != null;
	}
	public void AsignPiece( MULPiece p ) {
		piece = p;
	}
}

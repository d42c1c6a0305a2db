/*
 * Tracks which pieces are stacked in one column and how much of its capacity their sizes use.
 * COLPiece first calls ContainsPiece and CanReceivePiece, then AddPiece or RemovePiece. Each of
 * those rebuilds the stack from the base through PlacePieces, which asks every piece to animate to
 * its new height.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable()]
public class COLColumn {

  /// <summary>
  /// Capacity in size units; used below is the sum of the sizes of the pieces in the list.
  /// </summary>
  int fullSize;

  int used;
  List<COLPiece> pieces;

  Vector3 position;
  /// <summary>
  /// Bounds used only by IsOverColumn: x is centred on position, and y runs from the base up by the
  /// full column height.
  /// </summary>
  float minX, maxX, minY, maxY;

  public COLColumn(Vector3 pos, int size, float width, float height) {
    fullSize = size;
    used = 0;
    pieces = new List<COLPiece>();

    position = pos;
    minX = position.x - width/2;
    maxX = position.x + width/2;
    minY = position.y;
    maxY = position.y + height;
  }

  // ----------------------------------------------
  public bool CanReceivePiece(COLPiece piece) {
    // Exact fill counts as fitting: with used 9, size 3 and fullSize 12, the sum is 12 and the
    // piece is accepted.
    return used + piece.size <= fullSize;
  }

  public bool ContainsPiece(COLPiece piece) {
    return FindPiece(piece) >= 0;
  }

  public void RemovePiece(COLPiece piece) {
    int index = FindPiece(piece);
    if (index < 0) {
      return;
    }

    // Removing a piece from the middle leaves a gap, so the restack moves every piece above it
    // down.
    used -= piece.size;
    pieces.RemoveAt(index);
    PlacePieces();
  }

  /// <summary>
  /// No capacity check here; COLPiece tests CanReceivePiece before it reaches this call.
  /// </summary>
  public void AddPiece(COLPiece piece) {
    pieces.Add(piece);
    used += piece.size;
    PlacePieces();
  }

  public bool IsOverColumn(Vector3 piecePosition, float width, float height) {
    float pieceMinX = piecePosition.x - width/2;
    float pieceMaxX = piecePosition.x + width/2;
    float pieceMinY = piecePosition.y;
    float pieceMaxY = piecePosition.y + height;

    // Inclusive overlap test, so a piece that only touches an edge still counts as over the
    // column.
    return pieceMinX <= maxX && pieceMaxX >= minX
        && pieceMinY <= maxY && pieceMaxY >= minY;
  }

  // ----------------------------------------------
  private void PlacePieces() {
    float offset = 0;
    foreach (var piece in pieces) {
      // Each piece sits on the summed heights below it: with heights 4 and 8, the third piece
      // starts 12 above the base.
      piece.MoveTo(position + Vector3.up*offset);
      offset += piece.height;
    }
  }

  private int FindPiece(COLPiece piece) {
    // Matching is by id rather than by reference.
    return pieces.FindIndex((COLPiece p) => p.id == piece.id);
  }
}

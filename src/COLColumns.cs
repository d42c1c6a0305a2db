/*
 * Lays out a row of equally spaced columns centred on this object's position. For each column it
 * creates a COLColumn for the bookkeeping and three textured quads for the shaft, base and top.
 * Later it answers which column a dropped piece overlaps.
 */
using UnityEngine;

public class COLColumns : MonoBehaviour {

  public float interColumnsSpace = 10;
  public float baseExtraWidth = 4;
  public float baseHeight = 2;
  public float topExtraWidth = 4;
  public float topHeight = 2;

  public Material columnMaterial;
  public Material baseMaterial;
  public Material topMaterial;

  private COLColumn[] columns;

  public void BuildColumns(int numColumns, int columnSize, float columnWidth, float stepHeight) {
    // Total row width: 5 columns of width 10 with spacing 10 give 50 + 40 = 90. The first centre
    // is then at minX + 5, which is the centre minus 40.
    float width = columnWidth*numColumns + interColumnsSpace*(numColumns - 1);
    float height = columnSize*stepHeight;

    Transform colsTransform = transform;
    Vector3 startPos = colsTransform.position;
    float minX = startPos.x - width/2;
    float minBaseY = startPos.y;
    float minTopY = minBaseY + height;
    float originalZ = startPos.z;
    // The quads sit 0.01 further along z than the position stored in each COLColumn.
    float pieceZ = startPos.z + 0.01f;

    float x = minX + columnWidth/2;
    columns = new COLColumn[numColumns];
    for (int c = 0; c < numColumns; c++) {
      Vector3 commonPos = new Vector3(x, minBaseY, originalZ);
      columns[c] = new COLColumn(commonPos, columnSize, columnWidth, height);
      Vector3 basePos = new Vector3(x, minBaseY, pieceZ);
      Vector3 topPos = new Vector3(x, minTopY, pieceZ);

      // A vertical repeat of columnSize tiles the texture once per step of stepHeight.
      GameObject mainColumn = COLUtils.CreateQuad("Column_" + c, columnWidth, height, columnMaterial, COLAlignment.BottomCenter, 1f, columnSize);
      Transform mainColTransform = mainColumn.transform;
      mainColTransform.parent = colsTransform;
      mainColTransform.position = basePos;

      // Base and shaft share basePos. TopCenter alignment hangs the base below that point, and
      // BottomCenter puts the shaft above it.
      GameObject botColumn = COLUtils.CreateQuad("Base_" + c, columnWidth + baseExtraWidth, baseHeight, baseMaterial, COLAlignment.TopCenter);
      Transform botColTransform = botColumn.transform;
      botColTransform.parent = colsTransform;
      botColTransform.position = basePos;

      GameObject topColumn = COLUtils.CreateQuad("Top_" + c, columnWidth + topExtraWidth, topHeight, topMaterial, COLAlignment.BottomCenter);
      Transform topColTransform = topColumn.transform;
      topColTransform.parent = colsTransform;
      topColTransform.position = topPos;

      x += columnWidth + interColumnsSpace;
    }
  }

  public COLColumn FindColumnForPosition(Vector3 piecePosition, float width, float height) {
    // Columns are checked from left to right, so a piece that spans two columns goes to the left
    // one. Null means the piece is over no column.
    foreach (COLColumn col in columns) {
      if (col.IsOverColumn(piecePosition, width, height)) {
        return col;
      }
    }
    return null;
  }
}

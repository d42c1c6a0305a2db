/*
 * Builds a ruler and two columns under this object's transform and answers which column a dragged
 * piece is over. BuildColumns must run before FindColumnForPosition, since columns stays null
 * until then. Each column sits columnHeight plus interColumnsSpace above the one before. When a
 * piece overlaps both, the one nearer in y is tested first and wins.
 */
using UnityEngine;
using Zalterio;


public class TCColumns : MonoBehaviour
{
	public Material 					columnMaterial,
										rulerMaterial;
	private TCColumn[]					columns;
	public float						interColumnsSpace = 20f,
										borderSize = 4.8f;

	// ******************************************************************************
	public void BuildColumns(Fraction columnSize, float stepWidth, float columnHeight)
	{
		// Example: a size of 3/2 and stepWidth 100 give a width of 150.
		float							columnWidth = (float)columnSize * stepWidth;
		Transform						columnsTransform = transform;
		Vector3							pos = columnsTransform.position;
		// Columns are centred on y, so starting half a height up puts the first column's lower
		// inner edge at the transform's y.
		float 							x = pos.x,
										y = pos.y + columnHeight/2f,
										z = pos.z,
										zForeGround = z+0.01f,
										rulerHeight = 155f;

		// Create ruler
		GameObject						ruler = TCUtils.CreateQuad("Ruler", stepWidth * 2f + 20f, rulerHeight, rulerMaterial, TCAlignment.TopLeft, 1f, 1f, false);
		Transform						rulerTransform = ruler.transform;
		rulerTransform.parent = columnsTransform;
		// The ruler, the column graphics and the transform each get a different z offset, so the
		// quads don't share a depth.
		rulerTransform.position = new Vector3(x-11f, pos.y + rulerHeight, z + 0.02f);
		
		// Create columns
		columns = new TCColumn[2];
		for (int i = 0; i < columns.Length; i++)
		{
			// This is the inner left edge; TCColumn and the graphic both extend borderSize further
			// left.
			Vector3						position = new Vector3(x, y, z);
			// The border is added on both sides: columnWidth 150 and border 4.8 give 159.6.
			float						elemSizeX = columnWidth + 2f * borderSize,
										elemSizeY = columnHeight + 2f * borderSize;
			columns[i] = new TCColumn(position, columnSize, elemSizeX, elemSizeY, borderSize);

			// Create empty column graphics
			GameObject					element = TCUtils.CreateExtendedQuad("Column_" + i, elemSizeX, elemSizeY, columnMaterial, borderSize, borderSize / elemSizeY, TCAlignment.MiddleLeft, false);
			Transform					elementTransform = element.transform;
			elementTransform.parent = columnsTransform;
			// Shifted left by borderSize to line up with TCColumn's minX; MiddleLeft alignment
			// centres it vertically on y.
			elementTransform.position = new Vector3(x-borderSize, y, zForeGround);
			
			// Example: height 100 and space 20 put the second column 120 above the first.
			y+=columnHeight+interColumnsSpace;
		} // EOF for columns
	}
	
	// ******************************************************************************
	public TCColumn FindColumnForPosition(Vector3 piecePosition, float width, float height)
	{
		// Check that we are over some column
		float							dist0 = columns[0].Distance(piecePosition),
										dist1 = columns[1].Distance(piecePosition);
		
		// Test the closest by height (y) first
		if(dist0 <= dist1)
		{
			// Ties in distance go to column 0.
			if(columns[0].IsOverColumn(piecePosition, width, height))
				return columns[0];
			
			if(columns[1].IsOverColumn(piecePosition, width, height))
				return columns[1];
		}
		else
		{
			if(columns[1].IsOverColumn(piecePosition, width, height))
				return columns[1];
			
			if(columns[0].IsOverColumn(piecePosition, width, height))
				return columns[0];
		} // EOF if column0 is closer by height
		
		// Null means the piece overlaps neither column, which TCPiece treats as a drop outside.
		return null;
	} // EOF TCColumn FindColumnForPosition(Vector3 piecePosition, float width, float height)
}

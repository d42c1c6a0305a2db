/*
 * Keeps the mat where dragged tiles are dropped in order. Prepare sizes the slot arrays and draws
 * an empty mat. While a tile is dragged, PassingOver opens a gap at the slot under the pointer. A
 * drop goes through CanPlace: an accepted tile is inserted into the sorted arrays, the score
 * rises, and the mat is redrawn one slot wider, which moves both end blocks and every placed tile.
 * When the last tile is placed, OrdenarUno is told the round ended.
 */
using UnityEngine;

public class O1PlacementMatLogic : MonoBehaviour
{
	// Configurable parameters
	public float tileSpace = 60;
	public float backHeight = 60;
	public float tileBorder = 25;
	public Material backMaterial;
	public int okPoints = 5;
	// Public variables
	[System.NonSerialized]
	public OrdenarUno ordenarUno;
	// Private variables
	public Transform leftBlock;
	public Transform rightBlock;
	private GameObject back;
	/// <summary>
	/// placedTiles and tilesId are parallel arrays. Only the first numPlacedTiles entries count,
	/// and they are kept in ascending id order.
	/// </summary>
	private Transform[] placedTiles;
	private int[] tilesId;
	private int numPlacedTiles;
	private int maxTiles;
	/// <summary>
	/// True while a gap is open for a hovering tile, so PassingOver closes the gap only when the
	/// pointer actually leaves.
	/// </summary>
	private bool adjusted;
	/// <summary>
	/// Current mat width in world units, (numPlacedTiles + 1) * tileSpace; CheckOver and
	/// ObtainTilePosition measure against it.
	/// </summary>
	private float backSize;

	/// <summary>
	/// Must run before any drop, with the round's tile count; resetting numPlacedTiles drops every
	/// tile from the previous round.
	/// </summary>
	public void Prepare(int numTiles)
	{
		placedTiles = new Transform[numTiles];
		tilesId = new int[numTiles];
		numPlacedTiles = 0;
		maxTiles = numTiles;
		DisplayMat(-1);
	}
		
	/// <summary>
	/// spacePosition is the slot to leave empty, or -1 for none. The mat always has one more slot
	/// than placed tiles; e.g. 3 tiles at tileSpace 60 give width 4 and backSize 240.
	/// </summary>
	private void DisplayMat(int spacePosition)
	{
		int width = numPlacedTiles + 1;
		backSize = width * tileSpace;
		// The quad is rebuilt because its size changes, and its mesh is destroyed together with
		// the object.
		if (back != null)
		{
			Destroy(back.GetComponent<MeshFilter>().mesh);
			Destroy(back);
		}
		back = CreateQuad("Back", backSize, backHeight, backMaterial, width);
		back.transform.parent = transform;
		back.transform.position = transform.position;
		
		// The end blocks sit exactly on the mat's left and right edges.
		float half = backSize/2;
		Vector3 pos = transform.position;
		pos.x -= half;
		leftBlock.position = pos;
		pos = transform.position;
		pos.x += half;
		rightBlock.position = pos;

		PlaceTiles(spacePosition);
	}

	private void PlaceTiles(int spacePosition)
	{
		if (numPlacedTiles == 0) { return; }
		adjusted = (spacePosition >= 0);
		if (!adjusted) 
		{ 
			PlaceUnadjustedTiles();
			return; 
		}
		
		// A slot past the end is clamped, so the gap goes after the last tile.
		if (spacePosition > numPlacedTiles)
		{
			spacePosition = numPlacedTiles;
		}
		// Slot k is centred at -half + tileSpace*k; e.g. 3 tiles at 60 give centres -90, -30, 30,
		// 90, and tiles from spacePosition on move one slot to the right.
		float half = tileSpace * numPlacedTiles / 2.0f;
		for (int ii = 0; ii < spacePosition; ii++)
		{
			Vector3 pos = transform.position;
			pos.x += -half + tileSpace * ii;
			placedTiles[ii].position = pos;
		}
		for (int ii = spacePosition; ii < numPlacedTiles; ii++)
		{
			Vector3 pos = transform.position;
			pos.x += -half + tileSpace * (ii + 1);
			placedTiles[ii].position = pos;
		}
	}

	/// <summary>
	/// With no gap, the tiles spread across the whole mat: newSpace = tileSpace*(n+1)/n, so 3 tiles
	/// at 60 get spacing 80 and sit at -80, 0 and 80.
	/// </summary>
	private void PlaceUnadjustedTiles()
	{
		float newSpace = tileSpace * (numPlacedTiles + 1) / numPlacedTiles;
		float half = newSpace * (numPlacedTiles - 1) / 2.0f;
		for (int ii = 0; ii < numPlacedTiles; ii++)
		{
			Vector3 pos = transform.position;
			pos.x += -half + newSpace * ii;
			placedTiles[ii].position = pos;			
		}
	}
	
	/// <summary>
	/// The point counts as over the mat when it lies within tileBorder of the mat rectangle on both
	/// axes.
	/// </summary>
	private bool CheckOver(Vector3 pos)
	{
		if (pos.x + tileBorder < transform.position.x - backSize / 2)
		{
			return false;
		}
		if (pos.x - tileBorder > transform.position.x + backSize / 2)
		{
			return false;
		}
		if (pos.y + tileBorder < transform.position.y - backHeight / 2)
		{
			return false;
		}
		if (pos.y - tileBorder > transform.position.y + backHeight / 2)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Maps x to a slot by its distance from the left edge, clamped into the mat; e.g. 70 units in
	/// with tileSpace 60 gives slot 1. Clamping to backSize - 1 keeps the result within
	/// 0..numPlacedTiles when tileSpace is above 1.
	/// </summary>
	private int ObtainTilePosition(Vector3 pos)
	{
		float val = pos.x - (transform.position.x - backSize / 2);
		if (val < 0) { val = 0;	}
		if (val >= backSize) { val = backSize - 1; }
		return (int) (val / tileSpace);
	}
	
	/// <summary>
	/// Called on every drag frame. Outside the mat it closes any open gap; over the mat it opens a
	/// gap at the slot under the pointer.
	/// </summary>
	public void PassingOver(Vector3 pos)
	{
		if (!CheckOver(pos))
		{
			if (adjusted)
			{
				PlaceTiles(-1);
			}
			return;
		}
		
		PlaceTiles(ObtainTilePosition(pos));		
	}
	
	/// <summary>
	/// Returns true, and positions the tile from then on, when tileId fits the order at the slot
	/// under it. Otherwise it closes the gap and returns false, and the caller sends the tile back.
	/// </summary>
	public bool CanPlace(int tileId, Transform tileTransform)
	{
		Vector3 pos = tileTransform.position;
		if (!CheckOver(pos))
		{
			PlaceTiles(-1);
			return false;
		}
		
		int newPosition = ObtainTilePosition(pos);
		// Tile ids follow the ascending order; a descending challenge reverses them. The new id
		// must sit strictly between its neighbours; equal ids are refused.
		if (ordenarUno.challenges[ordenarUno.activeChallenge].orderOption == O1OrderOption.Descending)
		{
			// With maxTiles 5, id 1 is compared as 3.
			tileId = maxTiles - 1 - tileId;
		}
		if (newPosition > 0)
		{
			if (tileId <= tilesId[newPosition - 1])
			{
				ordenarUno.InvalidMove();
				PlaceTiles(-1);
				return false;
			}
		}
		if (newPosition < numPlacedTiles)
		{
			if (tileId >= tilesId[newPosition])
			{
				ordenarUno.InvalidMove();
				PlaceTiles(-1);
				return false;
			}
		}
		// Its OK
		for (int ii = numPlacedTiles; ii > newPosition; ii--)
		{
			tilesId[ii] = tilesId[ii-1];
			placedTiles[ii] = placedTiles[ii-1];
		}
		placedTiles[newPosition] = tileTransform;
		tilesId[newPosition] = tileId;
		ordenarUno.IncScore(okPoints);
		numPlacedTiles++;
		// Redraws with no gap, spreading the tiles over the mat that is now one slot wider.
		DisplayMat(-1);
		if(numPlacedTiles == maxTiles)
		{
			ordenarUno.EndedByPlay();
		}
		return true;
	}
	
	/// <summary>
	/// Builds a quad centred on its origin with normals along -z, made of two triangles. u runs
	/// from 0 to repeatCount, so a tiling material repeats once per slot.
	/// </summary>
	private GameObject CreateQuad(string name, float width, float height, Material material, int repeatCount)
	{
		GameObject obj = new GameObject(name);
		MeshFilter filter = obj.AddComponent<MeshFilter>();  
		MeshRenderer renderer = obj.AddComponent<MeshRenderer>();
		renderer.material = material;

		Mesh mesh = filter.mesh;
		mesh.vertices = new Vector3[] { new Vector3(-width/2, -height/2, 0),
			new Vector3(width/2, -height/2, 0),
			new Vector3(width/2,  height/2, 0),
			new Vector3(-width/2,  height/2, 0)
		};
		mesh.normals = new Vector3[] {-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward};
		mesh.uv = new Vector2[] {	new Vector2(0, 0), new Vector2(repeatCount, 0), new Vector2(repeatCount, 1), new Vector2(0, 1) };
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		return obj;
	}
}

/*
 * Draws a counter as a symbol, an x sign and a number, all built from sprite-sheet tiles, and
 * animates increases. SetNumberTo redraws at once and drops any pending increases;
 * DecreaseNumberTo does the same. IncreaseNumberTo only queues the target. Update then takes one
 * queued value at a time: in Waiting it dequeues a value and SetupIncreaseTo rebuilds the digits,
 * putting the changing ones on a shared rotator; in Increasing that rotator turns over
 * rotationTime, after which the state goes back to Waiting. currentValue holds the value last
 * built, and the next increase compares its digits against it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Don't set a negative number.
public class HudNumber : MonoBehaviour
{
	/// <summary>
	/// Waiting means the next queued value may start; Increasing means the rotator is mid-turn.
	/// </summary>
	enum State
	{
		Waiting,
		Increasing
	}
	
	public int spriteRow;
	public int spriteHeight = 64;
	public int spriteWidth = 48;
	public float symbolSpace = 48f;
	public float xSpace = 40f;
	public float digitSpace = 42f;
	public float rotationTime = 0.1f;
	public Material spritesMaterial;
	public GameObject increaseEffectPrefab;
	float tileU, tileV;
	float baseV;
	GameObject symbol;
	GameObject xSign;
	GameObject numberTiles;
	State state;
	/// <summary>
	/// Pending increase targets; each one plays as its own full rotation, in order.
	/// </summary>
	Queue<int> newValues;
	int currentValue;
	/// <summary>
	/// Parent of the changing digits during an increase; null after SetNumberTo.
	/// </summary>
	Transform rotator;
	float timeRotating;
	/// <summary>
	/// A quarter turn about the X axis, carrying the up-facing side of a tile to the front (-Z).
	/// </summary>
	Quaternion fullRotation;
	
	public void Awake ()
	{
		this.fullRotation = Quaternion.FromToRotation(Vector3.up, -Vector3.forward);
		
		Texture texture = this.spritesMaterial.mainTexture;
		this.tileU = this.spriteWidth / 2.0f / texture.width;
		this.tileV = this.spriteHeight / 2.0f / texture.height;
		this.baseV = this.tileV * this.spriteRow;
		
		// Sheet columns 0–9 are digits, 10 is the x sign and 11 is the symbol. Tiles are centred
		// quads, so spriteWidth / 2 moves their left edge onto the offset. With the defaults the
		// symbol sits at 24, the x at 72 and the number from 112, with digits every 42.
		this.symbol = CreateTile("Symbol", 11);
		this.symbol.transform.parent = this.transform;
		this.symbol.transform.localPosition = new Vector3(this.spriteWidth / 2f, 0, 0);
		this.xSign = CreateTile("x", 10);
		this.xSign.transform.parent = this.transform;
		this.xSign.transform.localPosition = new Vector3(this.symbolSpace + this.spriteWidth / 2f, 0, 0);
		
		this.newValues = new Queue<int>();
		// The queue must exist first, since SetNumberTo clears it.
		this.SetNumberTo(0);
	}
	
	public void Update ()
	{
		switch (this.state) {
		case State.Waiting:
			UpdateWaiting();
			break;
		case State.Increasing:
			UpdateIncreasing();
			break;
		default:
			break;
		}
	}
	
	void UpdateWaiting()
	{
		// Nothing queued: keep showing the current value.
		if (this.newValues.Count == 0)
			return;
		
		// Rotate to new value.
		SetupIncreaseTo(this.newValues.Dequeue());
	}
	
	void UpdateIncreasing()
	{
		this.timeRotating += Time.deltaTime;
		// Clamped progress of the turn: with rotationTime 0.1, after 0.05 s the rotator is
		// halfway. At v == 1 it rests at fullRotation until the next rebuild destroys it.
		float v = this.timeRotating / this.rotationTime;
		if (v > 1)
			v = 1;
		this.rotator.rotation = Quaternion.Slerp(Quaternion.identity, this.fullRotation, v);
		if (v == 1)
			this.state = State.Waiting;
	}
	
	public void IncreaseNumberTo(int n)
	{
		// Queued even while a turn is running, so rapid increases play one after another instead
		// of cutting each other off.
		this.newValues.Enqueue(n);
	}
	
	public void DecreaseNumberTo(int n)
	{
		this.SetNumberTo(n);
	}
	
	public void SetNumberTo(int n)
	{
		// Dropping the queue and the rotator ends any increase in progress, so the new value shows
		// immediately.
		this.newValues.Clear();
		this.state = State.Waiting;
		this.rotator = null;
		// The tiles' meshes are their own and go with them.
		if (this.numberTiles) {
			foreach (MeshFilter tile in this.numberTiles.GetComponentsInChildren<MeshFilter>())
				Destroy(tile.mesh);
			Destroy(this.numberTiles);
		}
		
		this.numberTiles = new GameObject("Number");
		this.numberTiles.transform.parent = this.transform;
		// The number starts after the symbol and the x: symbolSpace + xSpace + spriteWidth / 2.
		this.numberTiles.transform.localPosition = new Vector3(this.symbolSpace + this.xSpace + this.spriteWidth / 2f, 0, 0);
		
		float x = 0;
		string s = n.ToString();
		foreach (char c in s) {
			GameObject tile = CreateTile(c.ToString(), c - '0');
			tile.transform.parent = this.numberTiles.transform;
			tile.transform.localPosition = new Vector3(x, 0, 0);
			x += this.digitSpace;
		}
		this.currentValue = n;
	}
	
	void SetupIncreaseTo(int n)
	{
		// Each tile's mesh is its own instance, so it is destroyed along with the old tiles.
		foreach (MeshFilter tile in this.numberTiles.GetComponentsInChildren<MeshFilter>())
			Destroy(tile.mesh);
		Destroy(this.numberTiles);
		this.numberTiles = new GameObject("Number");
		this.numberTiles.transform.parent = this.transform;
		this.numberTiles.transform.localPosition = new Vector3(this.symbolSpace + this.xSpace + this.spriteWidth / 2f, 0, 0);
		
		// Add a rotator (which rotates all at once).
		GameObject rotatorGO = new GameObject("Rotator");
		this.rotator = rotatorGO.transform;
		this.rotator.parent = this.numberTiles.transform;
		this.rotator.localPosition = Vector3.zero;
		
		// Left pad current and new strings so they have equal lengths.
		string currentString = this.currentValue.ToString();
		string s = n.ToString();
		// With one leading space, an old value one digit shorter lines up: 99 → 100 compares " 99"
		// with "100", so every position turns and the first has no outgoing digit. For 12 → 15
		// only the second position turns.
		if (s.Length > currentString.Length)
			currentString = " " + currentString;
		
		// Create tiles for number.
		float x = 0;
		// Pre-create quaternion for better performance.
		Quaternion q = Quaternion.FromToRotation(-Vector3.forward, Vector3.up);
		// Unchanged digits go straight under numberTiles and stay still. For a changed digit, the
		// outgoing tile faces front and the incoming tile is pre-turned by q onto the top face;
		// both sit under the rotator, so a quarter turn rolls the new digit into view like the
		// faces of a cube.
		for (int i = 0; i < s.Length; i++) {
			char c0 = currentString[i];
			char c1 = s[i];
			if (c0 == c1) {
				// Not rotating.
				GameObject tile = CreateTile(c1.ToString(), c1 - '0');
				tile.transform.parent = this.numberTiles.transform;
				tile.transform.localPosition = new Vector3(x, 0, 0);
			} else {
				// Tile rotating.
				if (c0 != ' ') {
					// Add current tile.
					GameObject currentTile = CreateTile(c0.ToString(), c0 - '0');
					currentTile.transform.parent = this.rotator;
					currentTile.transform.localPosition = new Vector3(x, 0, 0);
				}
				// Add new tile.
				GameObject tile = CreateTile(c1.ToString(), c1 - '0');
				tile.transform.parent = this.rotator;
				tile.transform.localPosition = new Vector3(x, 0, 0);
				tile.transform.rotation = q;
			}
			x += this.digitSpace;
		}
		
		// Updated before the turn finishes, so the next queued value is compared against this one.
		this.currentValue = n;
		this.timeRotating = 0;
		
		// Increase effect.
		if (this.increaseEffectPrefab) {
			// The effect is spawned symbolSpace in front of the symbol (toward -Z) and parented to
			// it, so it moves with the counter.
			GameObject effect = Instantiate(this.increaseEffectPrefab, this.symbol.transform.position - Vector3.forward * this.symbolSpace, Quaternion.identity) as GameObject;
			effect.transform.parent = this.symbol.transform;
		}
		
		this.state = State.Increasing;
	}
	
	/// <summary>
	/// Builds a quad centred on the tile origin in X and Y. It is pushed spriteHeight / 2 toward
	/// -Z, so it sits where the front face of a cube around that origin would be, which is what
	/// lets the rotator roll between the faces.
	/// </summary>
	GameObject CreateTile(string name, int type)
	{
		// Create tile.
		GameObject tile = new GameObject(name);
		tile.layer = LayerMask.NameToLayer("HUD");
		
		// Add MeshFilter and MeshRenderer components.
		MeshFilter meshFilter = tile.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = tile.AddComponent<MeshRenderer>();
		meshRenderer.material = this.spritesMaterial;
		
		// World-space mesh.
		Mesh mesh = meshFilter.mesh;
		mesh.vertices = new Vector3[] {
			new Vector3(-this.spriteWidth / 2f, -this.spriteHeight / 2f, -this.spriteHeight / 2f),
			new Vector3(this.spriteWidth / 2f, -this.spriteHeight / 2f, -this.spriteHeight / 2f),
			new Vector3(this.spriteWidth / 2f, this.spriteHeight / 2f, -this.spriteHeight / 2f),
			new Vector3(-this.spriteWidth / 2f, this.spriteHeight / 2f, -this.spriteHeight / 2f)
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
		};
		// The top V stops at 97% of the cell height, so only the lower 97% of the cell is sampled.
		mesh.uv = new Vector2[] {
			new Vector2(type * this.tileU, this.baseV),
			new Vector2((type + 1) * this.tileU, this.baseV),
			new Vector2((type + 1) * this.tileU, this.baseV + this.tileV * 0.97f),
			new Vector2(type * this.tileU, this.baseV + this.tileV * 0.97f)
		};
		mesh.triangles = new int[] {
			0, 2, 1,
			0, 3, 2
		};
		
		return tile;
	}
	
}

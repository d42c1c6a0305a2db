/*
 * Shows a level-up banner with the new level drawn as digit tiles cut from a sprite sheet.
 * ShowLeveledUpTo rebuilds the digit tiles, then runs a coroutine that grows the whole element
 * from 10% to full size, holds it for displayTime, fades the message and the digits together, and
 * hides them. Awake must run first, because it derives the UV cell size from spritesMaterial's
 * texture and hides the message. The numbers array is shared: SetNumberTo sizes it, CreateTile
 * fills it by index, and DoShow reads it to enable, colour and finally hide each renderer.
 */
using UnityEngine;
using System.Collections;

public class HudLevelUp : MonoBehaviour
{
	public int spriteRow;
	public int spriteHeight = 64;
	public int spriteWidth = 48;
	public float digitSpace = 36f;
	public float scaleTime = 0.2f;
	public float displayTime = 2.5f;
	public float fadeoutTime = 0.4f;
	public Material spritesMaterial;
	public Transform numberPosition;
	public MeshRenderer message;
	/// <summary>
	/// One renderer per digit of the last number set, left to right.
	/// </summary>
	MeshRenderer[] numbers;
	float tileU, tileV;
	float baseV;
	GameObject numberTiles;
	Transform thisTransform;
	
	public void Awake()
	{
		this.thisTransform = this.transform;
		
		Texture texture = this.spritesMaterial.mainTexture;
		// A cell's UV size is half its pixel size divided by the texture size: spriteWidth 48 on a
		// 512-wide texture gives 48 / 2 / 512 = 0.046875.
		this.tileU = this.spriteWidth / 2.0f / texture.width;
		this.tileV = this.spriteHeight / 2.0f / texture.height;
		// Bottom V of the chosen row: spriteRow 2 with tileV 0.0625 gives 0.125.
		this.baseV = this.tileV * this.spriteRow;
		
		// The message stays hidden until the first DoShow.
		this.message.enabled = false;
	}
	
	public void ShowLeveledUpTo(int n)
	{
		// This must come before the coroutine starts, because DoShow reads this.numbers on its
		// first step.
		this.SetNumberTo(n);
		// A new level-up replaces the one still showing.
		StopAllCoroutines();
		StartCoroutine(DoShow());
	}
	
	IEnumerator DoShow()
	{
		// Start to 10% of size.
		this.thisTransform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		Color color = new Color(1, 1, 1, 1);
		
		// Configure message appearance.
		this.message.enabled = true;
		// Renderer.material hands back this renderer's own material instance, so colour changes
		// here leave spritesMaterial untouched.
		Material messageMaterial = this.message.material;
		messageMaterial.color = color;
		
		// Configure numbers appearance.
		Material[] numberMaterials = new Material[this.numbers.Length];
		for (int i = 0; i < this.numbers.Length; i++) {
			this.numbers[i].enabled = true;
			numberMaterials[i] = this.numbers[i].material;
			numberMaterials[i].color = color;
		}
		
		// Increase scale.
		float time = 0;
		// time is checked before it is incremented, so the last pass pushes time past scaleTime
		// and the clamp makes the final scale exactly 1. With scaleTime 0.2, after 0.1 s the scale
		// is Lerp(0.1, 1, 0.5) = 0.55.
		while (time <= this.scaleTime) {
			time += Time.deltaTime;
			float v = time / this.scaleTime;
			if (v > 1)
				v = 1;
			float s = Mathf.Lerp(0.1f, 1, v);
			this.thisTransform.localScale = new Vector3(s, s, s);
			yield return null;
		}
		
		// Wait some time.
		yield return new WaitForSeconds(this.displayTime);
		
		// Fadeout.
		time = 0;
		while (time <= this.fadeoutTime) {
			time += Time.deltaTime;
			float v = time / this.fadeoutTime;
			if (v > 1)
				v = 1;
			// The same colour goes to the message and to every digit, so they fade in step from
			// alpha 1 to 0.
			color.a = Mathf.Lerp(1, 0, v);
			messageMaterial.color = color;
			for (int i = 0; i < numberMaterials.Length; i++)
				numberMaterials[i].color = color;
			yield return null;
		}
		
		// Hide.
		this.message.enabled = false;
		// Only the renderers are disabled here; the Number object stays until the next SetNumberTo
		// destroys it.
		for (int i = 0; i < this.numbers.Length; i++)
			this.numbers[i].enabled = false;
	}
	
	/// <summary>
	/// Replaces the previous Number object and its tiles with one tile per decimal digit. The tiles
	/// are placed at numberPosition in world space and spaced digitSpace apart.
	/// </summary>
	void SetNumberTo(int n)
	{
		if (this.numberTiles)
			Destroy(this.numberTiles);
		
		this.numberTiles = new GameObject("Number");
		this.numberTiles.transform.parent = this.thisTransform;
		this.numberTiles.transform.position = this.numberPosition.position;
		
		float x = 0;
		string s = n.ToString();
		this.numbers = new MeshRenderer[s.Length];
		int i = 0;
		foreach (char c in s) {
			// c - '0' turns a digit character into its sheet column, so '7' uses the cell starting
			// at U = 7 * tileU. The index i++ makes each tile fill the next slot in numbers.
			GameObject tile = CreateTile(c.ToString(), c - '0', i++);
			tile.transform.parent = this.numberTiles.transform;
			tile.transform.localPosition = new Vector3(x, 0, 0);
			x += this.digitSpace;
		}
	}
	
	/// <summary>
	/// Builds a spriteWidth by spriteHeight quad with its lower-left corner at the tile origin. Its
	/// UVs select column type of the row starting at baseV, and its renderer is stored in
	/// numbers[index].
	/// </summary>
	GameObject CreateTile(string name, int type, int index)
	{
		// Create tile.
		GameObject tile = new GameObject(name);
		tile.layer = LayerMask.NameToLayer("HUD");
		
		// Add MeshFilter and MeshRenderer components.
		MeshFilter meshFilter = tile.AddComponent<MeshFilter>();
		this.numbers[index] = tile.AddComponent<MeshRenderer>();
		this.numbers[index].material = this.spritesMaterial;
		
		// World-space mesh.
		Mesh mesh = meshFilter.mesh;
		mesh.vertices = new Vector3[] {
			new Vector3(0, 0, 0),
			new Vector3(this.spriteWidth, 0, 0),
			new Vector3(this.spriteWidth, this.spriteHeight, 0),
			new Vector3(0, this.spriteHeight, 0)
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
		};
		mesh.uv = new Vector2[] {
			new Vector2(type * this.tileU, this.baseV),
			new Vector2((type + 1) * this.tileU, this.baseV),
			new Vector2((type + 1) * this.tileU, this.baseV + this.tileV),
			new Vector2(type * this.tileU, this.baseV + this.tileV)
		};
		// The two triangles are wound clockwise as seen from -Z, which matches the -Z normals.
		mesh.triangles = new int[] {
			0, 2, 1,
			0, 3, 2
		};
		
		return tile;
	}
}

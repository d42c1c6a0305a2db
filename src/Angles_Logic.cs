/*
 * Runs an angle-matching round. Each slot on a square board gets a distinct angle label drawn from
 * the current challenge's pool, and a tray holds shuffled pieces that each show a fan drawn for
 * one slot's angle. Pieces report drops through CanPlace, which records in mapValues which piece
 * sits in which slot and recolours all slots through ValidateGame. When the correct-slot count
 * reaches pieces, Won adds score and time and pauses. Update waits two seconds after that, then
 * GenerateGame destroys the anchor object holding the board and builds the next challenge.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Angles_Logic : MonoBehaviour
{
	public GameObject textNoAction;
	public Material correct;
	public Material wrong;
	public Material incomplete;
	public Material angleMaterial;
	public Material originMaterial;
	public GameObject anguloTextPrefab;

	public float angleSize = 6, originSize = 17, borderSize = 1;
	public float horSpaceSize = 3, vertSpaceSize = 3, textSize = 4;
	public float speed = 400;
	public int totalTime;
	public ANGChallenge[] challenges;
	public AudioClip win, lose;

	private MiniGameScreenInfo miniGameScreenInfo;
	private int level = 1;
	private ANGChallenge currentChallenge;

	/// <summary>
	/// Parent of every slot, label and piece of the current round, so that destroying it clears the
	/// whole board.
	/// </summary>
	private GameObject anchor;

	public Transform placementPosition, piecesPosition;

	private static int[] class1AnglesOptions = {30,45,60,90,120,180,240,270,360};

	//ChallengeInformation
	private int pieces, columns;
	private float placementSize, horPlacementSize, vertPlacementSize;
	private Vector3 textOffset;
	private float pieceSpaceSize, overlapSize;
	/// <summary>
	/// Slot transforms in creation order. The index used here is the slot index shared with grid,
	/// mapValues and angles.
	/// </summary>
	private Transform[] options;
	/// <summary>
	/// grid[slot] is the piece id that belongs in that slot, mapValues[slot] is the piece id
	/// currently there or -1 when empty, anglesAvailable holds the slot indices not yet given a
	/// piece, and angles[slot] is the slot's angle label.
	/// </summary>
	private int[] grid, mapValues, anglesAvailable, angles;
	private List<int> anglesOptions;

	/// <summary>
	/// True from a win until Update starts the next round. Won checks it so that a round scores
	/// only once.
	/// </summary>
	private bool showing;
	private float delta;

    void Start()
	{
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		miniGameScreenInfo.InitTimer(totalTime);
		miniGameScreenInfo.ResetScore();
		miniGameScreenInfo.StartTimer();

		// With the default values, placementSize is 19, horPlacementSize 22, vertPlacementSize 26
		// (it leaves room for the label), overlapSize 9.5 and pieceSpaceSize 20, and textOffset
		// puts each label 11.5 below its slot's centre.
		pieceSpaceSize = originSize + horSpaceSize;
		placementSize = originSize + 2*borderSize;
		horPlacementSize = placementSize + horSpaceSize;
		vertPlacementSize = placementSize + vertSpaceSize + textSize;
		overlapSize = placementSize / 2f;
		textOffset = new Vector3(0f, -(placementSize/2f+textSize/2f), 0f);
		GenerateGame();
	}

	void Update()
	{
		if(!showing) return;
		delta += Time.deltaTime;
		if(delta > 2)
		{
			miniGameScreenInfo.StartTimer();
			miniGameScreenInfo.HideMessage();
			delta = 0;
			showing = false;
			GenerateGame();
		}
	}

	void UpdateChallenge()
	{
		// Level is 1-based. Once a challenge has been played totalTimes rounds, the level
		// advances, and it stays on the last challenge when there is none after it.
		currentChallenge = challenges[level-1];
		if(currentChallenge.times>=currentChallenge.totalTimes)
		{
			level++;
			if(level>challenges.Length)
				level--;
			currentChallenge = challenges[level-1];
		}
		currentChallenge.times++;
		pieces = currentChallenge.pieces;
		CreateOptions(currentChallenge.typeAngle);

		// The board is columns by columns. For example, pieces 9 gives columns 3.
		columns = (int)Mathf.Sqrt(pieces);
		options = new Transform[pieces];
		grid = new int[pieces];
		mapValues = new int[pieces];
		anglesAvailable = new int[pieces];
		angles = new int[pieces];
	}

	void GenerateGame()
	{
		if(anchor!=null)
		{
			// The quads' and angle images' meshes are their own and go with them.
			foreach(MeshFilter meshFilter in anchor.GetComponentsInChildren<MeshFilter>())
				Destroy(meshFilter.mesh);
			Destroy(anchor);
		}
		anchor = new GameObject("Anchor");

		UpdateChallenge();

		//create placing places
		float xInicial = placementPosition.position.x - horPlacementSize * columns/2f;
		float yInicial = placementPosition.position.y + vertPlacementSize * columns/2f;

		int count=0;
		for(int i=0;i<columns;i++)
		{
			for(int j=0;j<columns;j++)
			{
				GameObject go = CreateQuad("Place_"+count, placementSize, placementSize, incomplete);
				Transform transform = go.transform;
				// i steps right and j steps down, so slot count = i*columns + j fills the board
				// column by column. The z of 5 keeps slots behind the pieces at z 0.
				transform.position = new Vector3(xInicial + i*horPlacementSize, yInicial - j*vertPlacementSize, 5);
				transform.parent = anchor.transform;
				options[count] = transform;
				count++;
			}
		}

		//create pieces
		PlaceOptions();

		//initialize validation
		ValidateGame();
	}

	public void LeaseBlock(int valueBlock)
	{
		// Frees the first slot holding this piece, so a piece that is picked up again no longer
		// counts where it was.
		for(int i=0;i<mapValues.Length;i++)
		{
			if(mapValues[i] == valueBlock)
			{
				mapValues[i] = -1;
				break;
			}
		}
	}

	public Vector3 CanPlace(Transform transformReference, int valueBlock)
	{
		Vector3 positionEnd = new Vector3(0,0,0);
		LeaseBlock(valueBlock);
		for(int i=0;i<mapValues.Length;i++)
		{
			Vector3 optionPosition = options[i].position;
			Vector3 refPosition = transformReference.position;
			if(Mathf.Abs(optionPosition.x-refPosition.x)<overlapSize && Mathf.Abs(optionPosition.y-refPosition.y)<overlapSize && mapValues[i]==-1)
			{
				mapValues[i] = valueBlock;
				positionEnd = options[i].position;
				break;
			}
		}
		ValidateGame();
		return positionEnd;
	}

	public void TimeOver()
	{
		if(anchor!=null)
		{
			// The quads' and angle images' meshes are their own and go with them.
			foreach(MeshFilter meshFilter in anchor.GetComponentsInChildren<MeshFilter>())
				Destroy(meshFilter.mesh);
			Destroy(anchor);
		}
		miniGameScreenInfo.Finish();
	}

	public bool IsShowing()
	{
		return showing;
	}

	public void Won()
	{
		// Only the first completion of a round counts. Update clears showing after two seconds.
		if(showing) return;
		miniGameScreenInfo.IncScore(currentChallenge.pointsPerChallenge);
		miniGameScreenInfo.IncTimeLeft(currentChallenge.timePerChallenge);
		miniGameScreenInfo.DefineMessage("\n¡Ganaste "+currentChallenge.timePerChallenge+" segundos de tiempo extra!");
		miniGameScreenInfo.StopTimer();
		miniGameScreenInfo.ShowMessage();
		showing = true;
		delta = 0;
	}

	void PlaceOptions()
	{
		Transform origin = anchor.transform;
		for(int i=0;i<pieces;i++)
		{
			// Each slot takes a distinct angle from the pool, so the pool needs at least pieces
			// values.
			int angle = GetNextAngleOption();
			angles[i] = angle;
			anglesAvailable[i] = i;

			GameObject angleText = (GameObject)Instantiate(anguloTextPrefab, options[i].transform.position+textOffset, Quaternion.identity);
			angleText.transform.parent = origin;
			TextMesh textMesh = angleText.GetComponentInChildren<TextMesh>();
			textMesh.text = angle.ToString()+" grados";
		}
		// The tray is columnsInRows wide and rowsInColumns tall, both rounded up. For example,
		// pieces 9 and columns 3 give maxInRow 6, width 2 and height 5.
		int maxInRow = columns*2;
		int columnsInRows = pieces/maxInRow;
		if(pieces%maxInRow!=0)
			columnsInRows++;
		int rowsInColumns = pieces/columnsInRows;
		if(pieces%columnsInRows!=0)
			rowsInColumns++;
		
		float xInicial = piecesPosition.position.x - columnsInRows * pieceSpaceSize/2f;
		float yInicial = piecesPosition.position.y + rowsInColumns * pieceSpaceSize/2f;
		
		for(int i=0;i<pieces;i++)
		{
			// Despite the names, row is the horizontal index and column the vertical one.
			int row = i % columnsInRows;
			int column = i / columnsInRows;

			GameObject go = CreateQuad("Piece_"+i, originSize, originSize, originMaterial, true);
			Transform transform = go.transform;
			transform.position = new Vector3(xInicial + row*pieceSpaceSize, yInicial - column*pieceSpaceSize, 0);
			transform.parent = origin;

			// Pieces go to slots in random order, and piece i shows its slot's angle. grid[slot] =
			// i then marks piece i as the correct one for that slot.
			int slot = GetNextAngle();
			int value = angles[slot];

			GameObject angleImage = CreateAngleImage("Angle_"+i, value);
			Transform angleTransform = angleImage.transform;
			angleTransform.parent = transform;
			// One unit toward the camera, so the fan draws in front of its piece quad.
			angleTransform.position = transform.position - Vector3.forward;

			ANGTileMovement movement = go.AddComponent<ANGTileMovement>();

			movement.anglesLogic = this;
			movement.miniGameManager = miniGameScreenInfo.miniGameManager;
			movement.tileId = i;
			movement.valueBlock = i;
			movement.speed = speed;

			grid[slot] = i;
		}

		// Every slot starts empty.
		for(int i=0;i<mapValues.Length;i++)
		{
			mapValues[i] = -1;
		}
	}

	void ValidateGame()
	{
		// This local shadows the field, which is why the material fields are read through this.
		int correct = 0;
		for(int i=0;i<options.Length;i++)
		{
			Renderer renderer = options[i].GetComponentInChildren<Renderer>();
			if(mapValues[i]==-1)
				renderer.material = this.incomplete;
			else if(mapValues[i] == grid[i])
			{
				renderer.material = this.correct;
				correct++;
			}
			else
				renderer.material = this.wrong;
		}
		if(correct == pieces)
			Won();
	}

	int GetNextAngle()
	{
		// Draws without replacement: the chosen slot index is returned and the array is rebuilt
		// one shorter without it. It is called once per piece per round.
		int random = UnityEngine.Random.Range(0, anglesAvailable.Length);

		int[] availableList = new int[anglesAvailable.Length-1];
		int j = 0;
		for(int i=0;i<anglesAvailable.Length;i++)
		{
			if(i==random) continue;
			availableList[j++] = anglesAvailable[i];
		}
		int angle = anglesAvailable[random];
		anglesAvailable = availableList;
		return angle;
	}

	GameObject CreateQuad(string name, float width, float height, Material material, bool withCollider = false)
	{
		GameObject go = new GameObject(name);
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		Mesh mesh = meshFilter.mesh;
		// Centred on the local origin in the XY plane. The triangle winding is clockwise seen from
		// -z, so the quad faces the -z side, as its normals do. Only pieces get a MeshCollider,
		// sharing the same mesh.
		mesh.vertices = new Vector3[4] 
		{new Vector3(-width/2, -height/2, 0), new Vector3(width/2, -height/2, 0), new Vector3(width/2, height/2, 0), new Vector3(-width/2, height/2, 0)};
		mesh.normals = new Vector3[4] 
		{-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward};
		mesh.uv = new Vector2[4] 
		{new Vector2(0,0), new Vector2(1,0), new Vector2(1, 1), new Vector2(0, 1)};
		mesh.triangles = new int[6] {0,2,1, 0,3,2};

		if(withCollider)
		{
			MeshCollider mc = go.AddComponent<MeshCollider>();
			mc.sharedMesh = mesh;
		}

		return go;
	}

	GameObject CreateAngleImage(string name, int angle)
	{
		GameObject go = new GameObject(name);
		MeshFilter meshFilter = go.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
		meshRenderer.material = angleMaterial;
		Mesh mesh = meshFilter.mesh;

		// The fan has one wedge per started 5 degrees, with at least 2. For example, 30 gives 6
		// wedges of 5 degrees, 7 gives 2 wedges of 3.5 degrees, and 360 gives 72.
		int division = angle/5;
		if(angle%5!=0)
			division++;
		if(division<2)
			division=2;

		int angleRest = division-2;
		// The centre is stored three times (0, 1, 2) and the rim points 3 to 6 hold the first
		// edge, first step, second-last step and full angle. Each middle wedge gets its own pair
		// at 7 onward, so neighbouring wedges can carry different UVs. For 30 degrees this is 7 +
		// 4*2 = 15 vertices.
		int totalVertices = (6) + angleRest*2 + 1;

		float angleIn = angle * Mathf.Deg2Rad;
		float angleEachIn = angleIn / division;

		Vector3[] vertices = new Vector3[totalVertices];

		vertices[0] = Vector3.zero;
		vertices[1] = Vector3.zero;
		vertices[2] = Vector3.zero;

		vertices[3] = new Vector3(angleSize, 0, 0);
		vertices[4] = new Vector3(angleSize*Mathf.Cos(angleEachIn), angleSize*Mathf.Sin(angleEachIn), 0);
		vertices[5] = new Vector3(angleSize*Mathf.Cos(angleIn-angleEachIn), angleSize*Mathf.Sin(angleIn-angleEachIn), 0);
		vertices[6] = new Vector3(angleSize*Mathf.Cos(angleIn), angleSize*Mathf.Sin(angleIn), 0);

		if(angleRest>0)
		{
			// The middle pairs start at the first step and end at the second-last step. The loop
			// below fills steps 2 onward in between, each position written twice.
			vertices[7] = vertices[4];
			vertices[totalVertices-1] = vertices[5];
		}

		for(int i=0;i<angleRest-1;i++)
		{
			float angleEach = angleEachIn * (i+2);
			Vector3 position = new Vector3(angleSize*Mathf.Cos(angleEach), angleSize*Mathf.Sin(angleEach), 0);
			vertices[i*2+8] = position;
			vertices[i*2+9] = position;
		}

		mesh.vertices = vertices;

		Vector3[] normals = new Vector3[totalVertices];
		Vector3 reverse = -Vector3.forward;
		for(int i=0;i<totalVertices;i++)
			normals[i] = reverse;

		mesh.normals = normals;

		Vector2[] uv = new Vector2[totalVertices];
		uv[0] = new Vector2(1,0);
		uv[1] = new Vector2(0.15f,0);
		uv[2] = new Vector2(0,0);

		uv[3] = new Vector2(1, 1);
		uv[4] = new Vector2(0.85f, 1);
		uv[5] = new Vector2(0.15f, 1);
		uv[6] = new Vector2(0, 1);

		// Odd indices from 7 take u 0.3 and even ones u 0.15. The loop runs only when middle
		// wedges exist, and the last index it writes is totalVertices-1.
		for(int i=7;i<totalVertices;i+=2)
		{
			uv[i] = new Vector2(0.3f, 1);
			uv[i+1] = new Vector2(0.15f, 1);
		}

		mesh.uv = uv;

		int[] triangles = new int[division*3];

		// The first wedge uses centre copy 0 and the last uses copy 2. Middle wedge i runs from
		// vertex 7+2i to 8+2i around copy 1, for division triangles in all.
		triangles[0] = 0;triangles[1]=4;triangles[2]=3;
		triangles[3] = 2;triangles[4]=6;triangles[5]=5;

		for(int i=0;i<angleRest;i++)
		{
			int offset = i*3+6;
			triangles[offset] = 1;
			triangles[offset+1] = i*2+8;
			triangles[offset+2] = i*2+7;
		}

		mesh.triangles = triangles;

		return go;
	}

	void CreateOptions(int type)
	{
		// The pool for type 1 is the fixed nine values and for type 2 sixteen values. Any other
		// type gives every multiple of type up to 360, for example 24 values for 15.
		anglesOptions = new List<int>();
		//hights
		if(type == 1)
		{
			for(int i=0;i<class1AnglesOptions.Length;i++)
			{
				anglesOptions.Add(class1AnglesOptions[i]);
			}
		}
		//medium
		else if(type == 2)
		{
			//every 30
			for(int i=30;i<=360;i+=30)
			{
				anglesOptions.Add(i);
			}
			//every 45
			for(int i=45;i<=360;i+=90)
			{
				anglesOptions.Add(i);
			}
		}
		//low
		else 
		{
			for(int i=type;i<=360;i+=type)
			{
				anglesOptions.Add(i);
			}
		}
	}

	int GetNextAngleOption()
	{
		// Removes the drawn value, so no angle repeats within a round.
		int random = UnityEngine.Random.Range(0, anglesOptions.Count);
		int angle = anglesOptions[random];
		anglesOptions.RemoveAt(random);
		return angle;
	}

	public void PlayWin()
	{
		// Uses the component's own audio source, replacing its clip on each call.
		audio.clip = win;
		audio.Play();
	}

	public void PlayLose()
	{
		audio.clip = lose;
		audio.Play();
	}
}

/// <summary>
/// Serializable lets Unity show and save these fields in the inspector wherever the class is used
/// as a field.
/// </summary>
[Serializable]
public class KNChallenge
{
	public GameObject route;
	public Transform cannonPosition;
	public int numBalls = 20;
	public float startDistance = 10;
}

[Serializable]
public class KNStar
{
	public Material starMaterial;
	public float starSize = 1;
}

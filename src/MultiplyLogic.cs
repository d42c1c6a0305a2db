/*
 * Runs a timed long-multiplication puzzle in which some digits are removed and turned into
 * draggable pieces that must be dropped onto matching blank spaces. The Game coroutine repeats
 * rounds: it picks a challenge, builds the board, starts the timer and waits each frame until
 * EndedByPlay marks the round finished, then awards points and extra time and destroys the round's
 * objects. MULPiece components call CanPlace to find a free target and PiecePlaced after a drop,
 * and PiecePlaced ends the round once every space holds a correct piece. Every board object is
 * parented under tmpObjects, so one Destroy clears a round.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MultiplyLogic : MonoBehaviour
{
	public int timeLimit = 90;
	/// <summary>
	/// Number of rounds played on each challenge before moving on to the next one.
	/// </summary>
	public int numRepeats = 2;
	/// <summary>
	/// Pauses in seconds: espera1 runs after a round ends and before the message, and espera2 is
	/// how long the message stays up.
	/// </summary>
	public float espera1 = 0.5f;
	public float espera2 = 1.0f;
	/// <summary>
	/// Layout sizes in world units that BuildBoard uses to stack rows from top to bottom.
	/// </summary>
	public float rowHeight = 60.0f;
	public float rowSpace = 2.0f;
	public float barHeight = 1.0f;
	/// <summary>
	/// The digit column pitch is digitWidth + digitSpace, and CanPlace also uses half of digitWidth
	/// as its horizontal snap tolerance.
	/// </summary>
	public float digitWidth = 5.0f;
	public float digitSpace = 1.0f;
	public float piecesSpace = 4.0f;
	public float pieceHeight = 8.0f;
	public Transform multiplicationPosition;
	public Transform piecesPosition;
	public GameObject digitPrefab;
	public Material barMaterial;
	public Material spaceMaterial;
	public Material pieceMaterial;
	public AudioClip win;
	public AudioClip lose;
	public GameObject okPrefab;
	public GameObject errorPrefab;

	/// <summary>
	/// Ordered by difficulty in play; once the rounds run past the end, the last entry is reused.
	/// </summary>
	public MULChallenge[] challenges;

	private MiniGameScreenInfo miniGameScreenInfo;
	private GameManager gameManager;
	private MULGameState gameState;
	private int numRounds;

	/// <summary>
	/// Parent of every object built for the current round.
	/// </summary>
	private GameObject tmpObjects;
	private int toBePlaced;
	private List<MULPiece> pieces;
	private List<MULSpace> spaces;

	public void Awake()
	{
		// Requires a scene object named __LevelManager that carries a LevelManager component.
		GameObject levelManager = GameObject.Find("__LevelManager");
		LevelManager logicLevelManager = levelManager.GetComponent<LevelManager>();
		gameManager = logicLevelManager.GetGameManager();
	}

	private void Start()
	{
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		StartCoroutine(Game());
	}

	// Update is called once per frame
	private void Update ()
	{
		if(!gameManager.miniGameEnabled)
			return;
	}

	private IEnumerator Game ()
	{
		miniGameScreenInfo.InitTimer(timeLimit);
		miniGameScreenInfo.ResetScore();
		gameState = MULGameState.Playing;

		numRounds = 0;
		// Example with numRepeats 2 and three challenges: rounds 0 and 1 use challenge 0, rounds 2
		// and 3 use challenge 1, and every later round uses challenge 2.
		int maxChallenges = challenges.Length - 1;

		while(true)
		{
			int activeChallenge = numRounds / numRepeats;
			if(activeChallenge > maxChallenges)
				activeChallenge = maxChallenges;

			MULChallenge challenge = challenges[activeChallenge];
			// Set before the round starts, so the ShowMessage call after the round shows this
			// challenge's extra time.
			miniGameScreenInfo.DefineMessage("\n¡Ganaste " + challenge.extraTime + " segundos de tiempo extra!");

			BuildBoard(challenge);

			//To avoid having the first round with less time.
			miniGameScreenInfo.StartTimer();
			gameState = MULGameState.Playing;
			// Polls once per frame until PiecePlaced, through EndedByPlay, switches the state.
			while(gameState != MULGameState.ChallengeFinished)
				yield return null;

			miniGameScreenInfo.StopTimer();
			yield return new WaitForSeconds(espera1);

			miniGameScreenInfo.ShowMessage();
			miniGameScreenInfo.IncScore(challenge.points);
			miniGameScreenInfo.IncTimeLeft(challenge.extraTime);
			yield return new WaitForSeconds(espera2);
			miniGameScreenInfo.HideMessage();

			// Removes the whole board, including the spaces and pieces, before the next round
			// builds a new one.
			Destroy(tmpObjects);

			numRounds++;
		}
	}

	public void EndedByPlay()
	{
		gameState = MULGameState.ChallengeFinished;
	}

	public void InvalidMove()
	{
		miniGameScreenInfo.PlayErrorSound();
	}

	//******************************************************************************
	//******************************* Game logic ***********************************
	//******************************************************************************

	public void TimeOver()
	{
		miniGameScreenInfo.Finish();
	}

	/// <summary>
	/// If any space is still empty, this returns without feedback. Once every space is filled, a
	/// single wrong piece triggers the error feedback, and an all-correct board shows OK and ends
	/// the round.
	/// </summary>
	public void PiecePlaced()
	{
		bool completed = true;
		foreach(MULSpace space in spaces)
		{
			if(!space.HasPiece())
			{
				return;
			}
			else if(space.IsIncorrect())
			{
				completed = false;
			}
		}
		if(completed)
		{
			ShowOK();
			EndedByPlay();
		}
		else
			ShowError();
	}

	private void ShowError()
	{
		miniGameScreenInfo.PlayErrorSound();
		Instantiate(errorPrefab, new Vector3(0.0f, 0.0f, 5.0f), Quaternion.identity);
	}

	private void ShowOK()
	{
		Instantiate(okPrefab, new Vector3(0.0f, 0.0f, 5.0f), Quaternion.identity);
	}
	
	/// <summary>
	/// Returns the first empty space, in list order, whose center is within half a digit width in x
	/// and half a piece height in y of the piece's position, and plays the win sound. If none
	/// matches, it plays the lose sound and returns null.
	/// </summary>
	public MULSpace CanPlace(MULPiece piece)
	{
		Vector3 pos = piece.transform.position;
		foreach(MULSpace space in spaces)
		{
			if(space.HasPiece())
				continue;
			if(Mathf.Abs(pos.x - space.position.x) > digitWidth / 2.0f || Mathf.Abs(pos.y - space.position.y) > pieceHeight / 2.0f)
				continue;
			PlayWin();
			return space;
		}
		PlayLose();
		return null;
	}


	//******************************************************************************
	//******************************* Game support *********************************
	//******************************************************************************
	
	private void BuildBoard(MULChallenge challenge)
	{
		// Example: a 3-digit M of 123 and a 2-digit m of 45 give dm [5,4] and five lines. The rows
		// are 123, then 45 with an x sign, a bar, 615, then 492 shifted one column left by a dash,
		// a second bar and the product 5535. With default sizes, Y is 5*60 + 6*2 + 2*1 = 314, and
		// y starts half of that above multiplicationPosition.
		tmpObjects = new GameObject("Temporaries");
		Transform temporaries = tmpObjects.transform;
		temporaries.parent = this.transform;
		pieces = new List<MULPiece>();
		spaces = new List<MULSpace>();
		//Determinar el multiplicando (M)
		int M = RandomValue(challenge.multiplicandoLen);
		//Determinar el multiplicador (m)
		int m = RandomValue(challenge.multiplicadorLen);
		//Digitos de m
		List<int> dm = GetDigits(m);
		int numLineas = dm.Count + 3; //+3 = M, m, piezas, producto
		float Y = numLineas * rowHeight + (numLineas + 1) * rowSpace + 2 * barHeight;
		float x = multiplicationPosition.position.x;
		float y = multiplicationPosition.position.y + Y / 2.0f;

		List<int> Md = GetDigits(M);
		Place(Md, x, y, challenge.multiplicandoHide, temporaries);

		y -= rowHeight + rowSpace;
		Place(dm, x, y, challenge.multiplicadorHide, temporaries, 0, true);

		// Moves from a row center to a bar center: half a row, one gap and half a bar, and the
		// mirror step below the bar moves back to the next row center.
		y -= rowHeight / 2.0f + rowSpace + barHeight / 2.0f;
		PlaceBar(x, y, challenge.multiplicandoLen, temporaries);
		y -= barHeight / 2.0f + rowSpace + rowHeight / 2.0f;

		int numSpaces = 0;
		foreach(int d in dm)
		{
			int row = M * d;
			// A zero digit in m draws no row, but numSpaces still grows, so later rows keep their
			// column shift. For example, m 305 gives rows for 5 with no shift and for 3 with a
			// shift of two.
			if(row != 0)
			{
				Place(GetDigits(row), x, y, challenge.rowHide, temporaries, numSpaces);
				y -= rowHeight + rowSpace;
			}
			numSpaces++;
		}

		// After the loop, y sits at the next row's center. This step puts the bar one gap below
		// the last partial row.
		y += rowHeight / 2.0f - barHeight / 2.0f;
		int product = M * m;
		List<int> pd = GetDigits(product);
		PlaceBar(x, y, pd.Count, temporaries);
		y -= barHeight / 2.0f + rowSpace + rowHeight / 2.0f;
		Place(pd, x, y, challenge.resultHide, temporaries);

		PlacePieces();
	}

	/// <summary>
	/// Lays pieces in a grid whose column count is the integer square root of the piece count,
	/// capped at 4, with rows rounded up. For example, 7 pieces give 2 columns and 4 rows, and 20
	/// pieces give 4 columns and 5 rows. Columns run rightward from piecesPosition.x.
	/// </summary>
	private void PlacePieces()
	{
		int numPieces = pieces.Count;
		int numCols = (int)Mathf.Sqrt(numPieces);
		if(numCols > 4)
			numCols = 4;
		int numRows = numPieces / numCols;
		if(numPieces % numCols != 0)
			numRows++;

		// Starts half the grid height above piecesPosition; rows then step downward.
		float y = piecesPosition.position.y + (numRows * pieceHeight + (numRows - 1) * piecesSpace) / 2.0f;
		for(int cont = 0, r = 0; r < numRows && cont < numPieces; r++)
		{
			float x = piecesPosition.position.x;
			for(int c = 0; c < numCols && cont < numPieces; c++, cont++)
			{
				MULPiece piece = pieces[cont];
				piece.Setup(x, y, 5.0f);
				x += digitWidth + piecesSpace;
			}
			y -= pieceHeight + piecesSpace;
		}
	}

	/// <summary>
	/// Digits arrive least significant first and are drawn right to left from x, so the units digit
	/// of every row lands in the same column. Dashes fill the rightmost numSpaces columns first to
	/// shift a partial product. numHide distinct positions are chosen by retrying random picks.
	/// </summary>
	private void Place(List<int> digitos, float x, float y, int numHide, Transform tmpParent, int numSpaces = 0, bool esMultiplicador = false)
	{
		int max = digitos.Count;
		bool[] hiddenDigits = new bool[max];
		for(int cont = 0; cont < numHide; cont++)
		{
			int digitIndex;
			do
			{
				digitIndex = UnityEngine.Random.Range(0, max);
			}
			while(hiddenDigits[digitIndex]);
			hiddenDigits[digitIndex] = true;
		}
		for(int cont = 0; cont < numSpaces; cont++)
		{
			GameObject go = (GameObject)Instantiate(digitPrefab, new Vector3(x, y, 5), Quaternion.identity);
			go.transform.parent = tmpParent;
			TextMesh text = go.GetComponent<TextMesh>();
			text.text = "-";
			x -= digitWidth + digitSpace;
		}
		for(int cont = 0; cont < max; cont++)
		{
			int digito = digitos[cont];
			GameObject go = (GameObject)Instantiate(digitPrefab, new Vector3(x, y, 5), Quaternion.identity);
			TextMesh text = go.GetComponent<TextMesh>();
			text.text = digito.ToString();
			Transform mytrans = go.transform;
			if(hiddenDigits[cont])
			{
				// A hidden digit leaves a blank space quad in its slot, registered as a MULSpace
				// that expects that digit. Its text object is moved under a new draggable piece
				// quad at the origin, one unit toward negative z, where PlacePieces later
				// repositions the piece.
				GameObject space = MULUtils.CreateQuad("space_" + digito, digitWidth, pieceHeight, spaceMaterial, MULAlignment.MiddleCenter, 1.0f, 1.0f, false);
				space.transform.parent = tmpParent;
				spaces.Add(new MULSpace(digito, x, y, 5.0f, space));
				GameObject piece = MULUtils.CreateQuad("piece_" + digito, digitWidth, pieceHeight, pieceMaterial, MULAlignment.MiddleCenter, 1.0f, 1.0f, true);
				Transform ptransform = piece.transform;
				ptransform.parent = tmpParent;
				ptransform.position = Vector3.zero;
				mytrans.parent = ptransform;
				mytrans.position = -Vector3.forward;
				MULPiece p = piece.AddComponent<MULPiece>();
				p.pieceValue = digito;
				p.miniGameManager = miniGameScreenInfo.miniGameManager;
				p.multiplyLogic = this;
				p.digitTransform = mytrans;
				pieces.Add(p);
			}
			else
			{
				mytrans.parent = tmpParent;
			}
			x -= digitWidth + digitSpace;
		}
		// Puts the multiplication sign one column left of the multiplier's leftmost digit.
		if(esMultiplicador)
		{
			GameObject go = (GameObject)Instantiate(digitPrefab, new Vector3(x, y, 5), Quaternion.identity);
			go.transform.parent = tmpParent;
			TextMesh text = go.GetComponent<TextMesh>();
			text.text = "x";
		}
	}

	private void PlaceBar(float x, float y, int numDigits, Transform tmpParent)
	{
		// The width spans numDigits digits and the gaps between them; with defaults, 3 digits give
		// 3*5 + 2*1 = 17. The bar is placed half a digit right of x, the units column center.
		GameObject bar = MULUtils.CreateQuad("Bar_" + numDigits, numDigits * digitWidth + (numDigits - 1) * digitSpace, barHeight, barMaterial, MULAlignment.MiddleRight, 1.0f, 1.0f, false);
		Transform barT = bar.transform;
		barT.position = new Vector3(x + digitWidth / 2.0f, y, 5);
		barT.parent = tmpParent;
	}

	/// <summary>
	/// Returns a random number with exactly len digits, e.g. len 3 gives 100 to 999 and len 1 gives
	/// 1 to 9.
	/// </summary>
	private int RandomValue(int len)
	{
		int min = 1;
		for(int cont = 1; cont < len; cont++)
			min *= 10;
		int max = min * 10;
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// Returns digits least significant first, for example 405 gives [5,0,4]. The do-while makes 0
	/// give [0] instead of an empty list.
	/// </summary>
	private List<int> GetDigits(int val)
	{
		List<int> digits = new List<int>();
		do
		{
			digits.Add(val % 10);
			val /= 10;
		} while(val > 0);
		return digits;
	}

	public void PlayWin()
	{
		// Swaps the clip on this object's audio source and plays it again, so each new sound
		// replaces the previous one.
		audio.clip = win;
		audio.Play();
	}

	public void PlayLose()
	{
		audio.clip = lose;
		audio.Play();
	}
}

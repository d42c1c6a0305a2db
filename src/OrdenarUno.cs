/*
 * Runs the ordering mini game. Each round the Game coroutine picks an O1Challenge by round count,
 * and that challenge draws distinct, sorted tokens. PlaceTokens spawns one tile per token at a
 * shuffled spot above or below the mat and gives each tile its index as tileId, so ids follow
 * ascending value. The mat checks drops against those ids and calls EndedByPlay once all tiles are
 * placed. The coroutine then awards extra time, clears the round's objects and moves on.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class O1Challenge
{
	public O1ChallengeType challengeType;
	public O1OrderOption orderOption;
	public int numTokens;
	public int minValue;
	public int maxValue;
	public int decimalDigits;
	public O1Token[] options;
	public int extraTime;

	/// <summary>
	/// Token count for the current build; buildChallenge sets it before the fill methods read it.
	/// </summary>
	private int activeNumTokens;
	
	/// <summary>
	/// extraTiles adds tokens on repeats of a challenge; e.g. numTokens 4 with extraTiles 2 gives
	/// 6, and 4 + 5 is capped at maxTiles 8.
	/// </summary>
	public O1Token[] buildChallenge(int extraTiles, int maxTiles)
	{		
		activeNumTokens = numTokens + extraTiles;
		if (activeNumTokens > maxTiles)
		{
			activeNumTokens = maxTiles;	
		}
		
		O1Token[] challenge = new O1Token[activeNumTokens];
		
		if (challengeType == O1ChallengeType.FractsChallenge)
		{
			PresetFillTokens(challenge);
		}
		else
		{
			RandomFillTokens(challenge);
		}
		return challenge;
	}

	/// <summary>
	/// Draws distinct values in minValue..maxValue inclusive, redrawing any repeat, then sorts them
	/// so token order is ascending value. The range must hold at least activeNumTokens values or
	/// the redraw loop cannot finish.
	/// </summary>
	void RandomFillTokens(O1Token[] tokens)
	{
		int[] vals = new int[activeNumTokens];
		
		for (int ii = 0; ii < activeNumTokens; ii++)
		{		
			bool allreadyUsed;
			int val;
			do
			{
				val = UnityEngine.Random.Range(minValue, maxValue + 1);
				allreadyUsed = false;
				for (int jj = 0; jj < ii; jj++)
				{
					if (val == vals[jj])
					{
						allreadyUsed = true;
						break;
					}
				}
			} while (allreadyUsed);
			vals[ii] = val;
		}
		System.Array.Sort(vals);

		for (int ii = 0; ii < activeNumTokens; ii++)
		{		
			tokens[ii] = new O1Token(challengeType, vals[ii], decimalDigits);
		}
	}
	
	/// <summary>
	/// Picks distinct option indices and sorts the indices, so tile order follows the order of
	/// options. It needs at least activeNumTokens options.
	/// </summary>
	void PresetFillTokens(O1Token[] tokens)
	{
		int maxOptions = options.Length;
		int[] found = new int[activeNumTokens];
		
		for (int ii = 0; ii < activeNumTokens; ii++)
		{	
			bool allreadyUsed;
			int val;
			do
			{
				val = UnityEngine.Random.Range(0, maxOptions);
				allreadyUsed = false;
				for (int jj = 0; jj < ii; jj++)
				{
					if (val == found[jj])
					{
						allreadyUsed = true;
						break;
					}
				}

			} while (allreadyUsed);
			
			found[ii] = val;
		}
		
		System.Array.Sort(found);

		for (int ii = 0; ii < activeNumTokens; ii++)
		{
			// Tokens are the option instances themselves, since O1Token is a class.
			tokens[ii] = options[found[ii]];
		}
	}
}

public class OrdenarUno : MonoBehaviour
{
	public GameObject placementMat;
	public GameObject intTilePrefab;
	public GameObject floatTilePrefab;
	public GameObject fractTilePrefab;
	
	public int timeLimit;
	public O1Challenge[] challenges;
	/// <summary>
	/// Rounds played with each challenge, each adding one more tile, before moving on.
	/// </summary>
	public int numRepeats = 3;
	public int maxTiles = 8;
	public float espera1 = 0.5f;
	public float espera2 = 2.0f;

	/// <summary>
	/// The mat reads this to find the active challenge's order direction.
	/// </summary>
	[System.NonSerialized]
	public int activeChallenge;
	private O1Token[] tokens;
	private O1GameState gameState;

	private GameObject tmpObjects;
	private O1PlacementMatLogic placementMatLogic;
	private O1TileMovement[] tiles;
	private int numRounds;
	private MiniGameScreenInfo miniGameScreenInfo;
	
	// Use this for initialization
	void Start () 
	{
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		placementMatLogic = placementMat.GetComponent<O1PlacementMatLogic>();
		placementMatLogic.ordenarUno = this;
		StartCoroutine(Game());		
	}
	
	IEnumerator Game () 
	{
		int level = miniGameScreenInfo.miniGameManager.actualLevel;
		miniGameScreenInfo.InitTimer(timeLimit);
		miniGameScreenInfo.ResetScore();
		gameState = O1GameState.Playing;
		numRounds = 0;
		int maxChallenges = challenges.Length - 1;
		while (true)
		{
			// With numRepeats 3, rounds 0, 1 and 2 use challenge 0 with 0, 1 and 2 extra tiles.
			activeChallenge = numRounds / numRepeats;
			if (activeChallenge > maxChallenges)
			{
				activeChallenge = maxChallenges;
			}
			O1Challenge challenge = challenges[activeChallenge];
			tokens = challenge.buildChallenge(numRounds % numRepeats, maxTiles);
			PlaceTokens();
			miniGameScreenInfo.StartTimer();
			gameState = O1GameState.Playing;
			while(gameState != O1GameState.ChallengeFinished)
			{
				yield return null;
			}
			miniGameScreenInfo.StopTimer();
			yield return new WaitForSeconds(espera1);
			miniGameScreenInfo.DefineMessage("\n¡Ganaste " +challenge.extraTime + " segundos de tiempo extra!");
			miniGameScreenInfo.ShowMessage();
			miniGameScreenInfo.IncTimeLeft(challenge.extraTime);
			yield return new WaitForSeconds(espera2);
			miniGameScreenInfo.HideMessage();
			// Destroying the parent removes every tile of the round.
			Destroy(tmpObjects);
			numRounds++;
		}
	}
	
	private void PlaceTokens()
	{
		
		tmpObjects = new GameObject("tmpObjects");
		tmpObjects.transform.parent = transform;
		int count = tokens.Length;
		placementMatLogic.Prepare(count);
		tiles = new O1TileMovement[count];
		
		// halfCount is the top row's size, rounded up; e.g. 5 tokens give 3 top slots (startUpDown
		// 1) and 2 bottom slots (-1).
		int halfCount = count/2 + count % 2;
		int[] startPositions = new int[count];
		int[] startUpDown = new int[count];
		for (int ii = 0; ii < halfCount; ii++)
		{
			startPositions[ii] = ii;
			startUpDown[ii] = 1;
		}
		for (int ii = halfCount; ii < count; ii++)
		{
			startPositions[ii] = ii - halfCount;
			startUpDown[ii] = -1;
		}
	
		// Slot width across a 640-unit span centred on x 0; e.g. halfCount 4 gives 160.
		int deltaX = 640 / halfCount;
		for (int ii = count - 1; ii >= 0; ii--)
		{		
			O1Token token = tokens[ii];
			// Picks a random remaining slot, working down from the last token, then removes that
			// slot by shifting the rest left, so every tile gets a distinct slot. The clamp covers
			// Random.value returning 1.
			int startPos = (int) (UnityEngine.Random.value * (ii + 1)); 
			if (startPos > ii)
			{
				startPos = ii;
			}
			int startDPos = startPositions[startPos];
			int startUW = startUpDown[startPos];
			for (int jj = startPos; jj < ii; jj++)
			{
				startPositions[jj] = startPositions[jj + 1];
				startUpDown[jj] = startUpDown[jj + 1];
			}
			// x is randomised within the slot, leaving 25 units at each side; e.g. deltaX 160 in
			// slot 1 gives -135 to -25.
			int xPos = deltaX * startDPos - 320 + (int) (UnityEngine.Random.value * (deltaX - 50)) + 25;
			// y lies 60 to 160 units above or below 0, depending on the row.
			int yPos = (int) ((UnityEngine.Random.value * 100 + 60) * startUW);
			Vector3 pos = new Vector3(xPos, yPos, 10);
			
			GameObject newObj = null;
			switch (token.challengeType)
			{
			case O1ChallengeType.IntChallenge: 
				newObj = (GameObject) Instantiate(intTilePrefab, pos, transform.rotation); 
				break;
			case O1ChallengeType.FloatChallenge: 
				newObj = (GameObject) Instantiate(floatTilePrefab, pos, transform.rotation);
				break;
			case O1ChallengeType.FractsChallenge: 
				newObj = (GameObject) Instantiate(fractTilePrefab, pos, transform.rotation);
				break;
			}
			newObj.transform.parent =  tmpObjects.transform;
			O1TileMovement move = newObj.GetComponent<O1TileMovement>();
			move.placementMatLogic = placementMatLogic;
			move.miniGameManager = miniGameScreenInfo.miniGameManager;
			// tileId equals the token's index, and tokens are ascending, so ids rank the values.
			move.tileId = ii;
			
			O1BasicTileInfo info = newObj.GetComponent<O1BasicTileInfo>();
			info.defineWithToken(token);
			tiles[ii] = move;
		}
	}
	
	/// <summary>
	/// Marks the round as playing and returns every tile to AtEase.
	/// </summary>
	private void StartGame()
	{
		gameState = O1GameState.Playing;
		int count = tiles.Length;
		for (int ii = 0; ii < count; ii++)
		{
			tiles[ii].state = O1TileState.AtEase;
		}
	}
	
	public void EndedByPlay()
	{
		gameState = O1GameState.ChallengeFinished;
	}
	
	public void InvalidMove()
	{
		miniGameScreenInfo.PlayErrorSound();
	}
	
	public void IncScore(int val)
	{
		miniGameScreenInfo.IncScore(val);
	}
	
	public void TimeOver()
	{
		miniGameScreenInfo.Finish();
	}
}

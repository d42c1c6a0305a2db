/*
 * Runs an arithmetic mini game in rounds. The Game coroutine picks a challenge from the round
 * count and builds a board of equations plus a shuffled grid of operator pieces, one piece per
 * operator used. It then waits until EndedByPlay marks the round finished, shows the extra-time
 * message, adds the time and destroys the board. All equation and piece objects hang under one
 * temporary parent, so a single Destroy clears a round. The timer calls TimeOver to finish the
 * game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OperacionesLogic : MonoBehaviour
{
	// Configurable variables
	public OPChallenge[] challenges;
	public int timeLimit = 90;
	public int okPoints = 5;
	public int numRepeats = 2;
	public float espera1 = 0.5f;
	public float espera2 = 2.0f;
	public float equationHeight = 3;
	public float pieceSize = 1;
	public float piecesAreaHeight = 18;
	public Material addMaterial;
	public Material subtractMaterial;
	public Material multiplyMaterial;
	public Transform piecesPosition;
	public Transform equationsPosition;
	public GameObject equationPrefab;
	// Public variables
	[System.NonSerialized]
	public OPGameState gameState;
	// Private variables
	private GameObject tmpObjects;
	private Transform tmpTransform;
	private MiniGameScreenInfo miniGameScreenInfo;
	/// <summary>
	/// Completed rounds; numRounds / numRepeats selects the challenge.
	/// </summary>
	private int numRounds;
	// Use this for initialization
	void Start ()
	{
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		StartCoroutine(Game());
	}
	
	IEnumerator Game ()
	{
		miniGameScreenInfo.InitTimer(timeLimit);
		miniGameScreenInfo.ResetScore();
		gameState = OPGameState.Playing;
		numRounds = 0;
		int maxChallenges = challenges.Length - 1;
		while (true)
		{
			// With numRepeats 2, rounds 0 and 1 use challenge 0 and rounds 2 and 3 use challenge
			// 1; past the last challenge, the last one repeats.
			int activeChallenge = numRounds / numRepeats;
			if (activeChallenge > maxChallenges)
			{
				activeChallenge = maxChallenges;
			}
			OPChallenge challenge = challenges[activeChallenge];
			miniGameScreenInfo.DefineMessage("\n¡Ganaste " +challenge.extraTime + " segundos de tiempo extra!");
			BuildBoard(challenge.numEquations, challenge.numOperations, challenge.singleDigit, challenge.withMultiply);
			miniGameScreenInfo.StartTimer();
			gameState = OPGameState.Playing;
			// Polled once per frame until EndedByPlay sets ChallengeFinished.
			while(gameState != OPGameState.ChallengeFinished)
			{
				yield return null;
			}
			miniGameScreenInfo.StopTimer();
			yield return new WaitForSeconds(espera1);
			miniGameScreenInfo.ShowMessage();
			miniGameScreenInfo.IncTimeLeft(challenge.extraTime);
			yield return new WaitForSeconds(espera2);
			miniGameScreenInfo.HideMessage();
			Destroy(tmpObjects);
			numRounds++;
		}
	}
	
	public void EndedByPlay()
	{
		gameState = OPGameState.ChallengeFinished;
	}
	
	public void EquationSolved()
	{
		miniGameScreenInfo.IncScore(okPoints);
	}
	
	public void InvalidMove()
	{
		miniGameScreenInfo.PlayErrorSound();
	}
	
	public void TimeOver() 
	{
		miniGameScreenInfo.Finish();
	}
			
	private void BuildBoard(
		int numEquations,
		int numOperations,
		bool singleDigit,
		bool withMultiply
	)
	{
		tmpObjects = new GameObject("Equations");
		tmpTransform = tmpObjects.transform;
		tmpTransform.parent = transform;
		OPEquations equations = tmpObjects.AddComponent<OPEquations>();
		equations.operacionesLogic = this;
		
		// Equations are stacked vertically and centred on equationsPosition; e.g. 3 equations at
		// height 3 sit at offsets -3, 0 and 3.
		float eqH = equationHeight * (numEquations - 1)/2.0f;
		List<OPOps> pieces = new List<OPOps>();
		OPOps[] ops = NewOperations(numEquations, withMultiply);

		for (int qq = 0; qq < numEquations; qq++)
		{
			OPOps op = ops[qq];
			// Multiplication operands are always single-digit, whatever the singleDigit setting.
			int left = NewNumber(singleDigit || op == OPOps.Multiply);
			int right = NewNumber(singleDigit || op == OPOps.Multiply);
			int aux = 0;
			switch (op)
			{
			case OPOps.Add:
				aux = left + right;
				break;
			// Swaps the operands so the difference is never negative; e.g. 3 - 8 becomes 8 - 3 =
			// 5.
			case OPOps.Subtract:
				aux = left - right;
				if (aux < 0) {
					int tmp = left; left = right; right = tmp;
					aux = -aux;
				}
				break;
			case OPOps.Multiply:
				aux = left * right;
				break;
			}
			int extra = 0;
			OPOps op2 = OPOps.None;
			// With a second operation, a third number different from right is drawn.
			// NewOperation(false) yields Add or Subtract, which is applied to the running result.
			if (numOperations > 1)
			{
				do {
					extra = NewNumber(singleDigit);
				} while (extra == right);
				op2 = NewOperation(false);
				switch (op2)
				{
				case OPOps.Add:
					aux += extra;
					break;
				case OPOps.Subtract:
					aux -= extra;
					// A negative result discards this equation and retries the same index; nothing
					// has been added to pieces or the scene yet.
					if (aux < 0) { qq--; continue;}
					break;
				case OPOps.Multiply:
					break;
				}
			}
			
			List<int> numbers = new List<int>();
			numbers.Add(left);
			numbers.Add(right);
			// NewNumber never returns 0, so numbers holds 4 entries with a second operation and 3
			// without one.
			if (extra != 0) { numbers.Add(extra); }
			numbers.Add(aux);
			List<OPOps> operations = new List<OPOps>();
			operations.Add(op);
			// Each operator used goes into the piece pool, so pieces match operators one to one.
			pieces.Add(op);
			if (op2 != OPOps.None) {
				operations.Add(op2);
				pieces.Add(op2);
			}
			
			Vector3 equationPos = equationsPosition.position + Vector3.up * (qq * equationHeight - eqH);
			
			GameObject equationObject = (GameObject) Instantiate(equationPrefab, equationPos, Quaternion.identity);
			equationObject.transform.parent = tmpTransform;
			OPEquation equation = equationObject.GetComponent<OPEquation>();
			equation.Setup(numOperations, numbers, operations);
			equations.AddEquation(equation);
		}
				
		int numPieces = pieces.Count;
		// Pieces form a roughly square grid filled column by column; e.g. 5 pieces give maxW 2 and
		// maxH 3.
		int maxW = (int) Mathf.Sqrt(numPieces);
		int maxH = numPieces / maxW;
		if (numPieces % maxW != 0) { maxH++; }
		// Sets the top row's y; rows then step 2*pieceSize downward.
		Vector3 piecesPos = piecesPosition.position + Vector3.up * ((maxH*2 - 1) * pieceSize / 2.0f);
		
		for (int ii = 0; ii < numPieces; ii++)
		{
			// Drawing and removing a random entry shuffles the pieces across the grid slots.
			int ind = UnityEngine.Random.Range(0, pieces.Count);
			OPOps op = pieces[ind];
			pieces.RemoveAt(ind);
			
			Material material = null;
			switch (op)
			{
			case OPOps.Add:
				material = addMaterial;
				break;
			case OPOps.Subtract:
				material = subtractMaterial;
				break;
			case OPOps.Multiply:
				material = multiplyMaterial;
				break;
			}
			GameObject pieceBackground = OPUtils.CreateQuad("Oper", pieceSize, pieceSize, material, OPAlignment.MiddleCenter, 1, 1, true);
			Transform pieceBackgroundTransform = pieceBackground.transform;
			pieceBackgroundTransform.parent = tmpTransform;
			
			int h = ii % maxH;
			int w = ii / maxH;
			pieceBackgroundTransform.position = piecesPos + new Vector3(w * pieceSize * 2, -(h * pieceSize * 2), 0);

			OPPiece piece = pieceBackground.AddComponent<OPPiece>();
			piece.Setup(ii, op, pieceSize, pieceSize, miniGameScreenInfo.miniGameManager, this, equations);
		}
	}
	
	/// <summary>
	/// Draws Add or Subtract, or Multiply as well when allowed, with equal chances.
	/// </summary>
	private OPOps NewOperation(bool withMultiply)
	{
		int opsCount = withMultiply ? 3 : 2;
		switch (UnityEngine.Random.Range(0, opsCount))
		{
		case 1: return OPOps.Subtract;
		case 2: return OPOps.Multiply;
		default: return OPOps.Add;				
		}
	}

	/// <summary>
	/// Reads one operator per equation from the base-opsCount digits of a random number, least
	/// significant first. E.g. 3 equations without multiply: maxVal 8, val drawn from 1..6, and val
	/// 5 (binary 101) gives Subtract, Add, Subtract.
	/// </summary>
	private OPOps[] NewOperations(int count, bool withMultiply)
	{
		int opsCount = withMultiply ? 3 : 2;
		int maxVal = 1;
		for (int qq = 0; qq < count; qq++)
		{
			maxVal *= opsCount;
		}
		int val = 0;
		bool ok = false;
		int disabled = 0;
		if (withMultiply && count > 1)
		{
			// disabled is 11...1 in base 3, the value where every equation would be Subtract. A
			// single equation can only be Subtract, as without multiply.
			for (int qq = 0; qq < count; qq++)
			{
				disabled = disabled * 3 + 1; 
			}
		}
		while (!ok)
		{
			// Range(1, maxVal - 1) excludes 0 (all Add) and maxVal - 1 (all Multiply, or all
			// Subtract without multiply); with count 2 and no multiply only 1 and 2 can come out.
			val = UnityEngine.Random.Range(1, maxVal - 1);
			if (val != disabled) { ok = true; }
		}

		OPOps[] ops = new OPOps[count];
		for (int ii = 0; ii < count; ii++)
		{
			int tmp = val % opsCount;
			val /= opsCount;
			switch (tmp)
			{
			case 0:
				ops[ii] = OPOps.Add;
				break;
			case 1:
				ops[ii] = OPOps.Subtract;
				break;
			case 2:
				ops[ii] = OPOps.Multiply;
				break;
			}
		}
		return ops;
	}
	
	/// <summary>
	/// Returns 1..9 or 1..99; zero is never drawn.
	/// </summary>
	private int NewNumber(bool singleDigit)
	{
		int maxNum = singleDigit ? 10 : 100;
		return UnityEngine.Random.Range(1, maxNum);		
	}

}

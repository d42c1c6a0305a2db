/*
 * Runs a fraction-sum mini game in rounds. Start sets TimeOver as the timer callback and starts
 * the Game coroutine. Each round picks a challenge and builds equations and draggable fraction
 * pieces. It then waits until EndedByPlay marks the round finished, shows the extra-time message,
 * adds the time and clears the board. The round loop never exits on its own, and the public
 * methods update round state, score and sound for their callers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ralteza2Logic : MonoBehaviour {
	public I2Challenge[] challenges;

	public int timeLimit = 90;

	public int okPoints = 5;
	public int numRepeats = 3;
	/// <summary>
	/// The first value is the pause between the round ending and the extra-time message; the second
	/// is how long the message stays before the board is cleared.
	/// </summary>
	public float espera1 = 0.5f;
	public float espera2 = 2.0f;

	public Material fractionMaterial;
	public Material integerMaterial;
	public float equationHeight = 3.0f;

	// Sólo para las piezas.
	public float pieceWidth = 1.0f;
	public float pieceHeight = 2.0f;
	public float piecesAreaWidth = 4 * 2.0f;
	public float piecesAreaHeight = 9 * 2.0f;

	public Transform piecesPosition;
	public Transform equationsPosition;

	public GameObject equationPrefab;
	public GameObject textPrefab;

	[System.NonSerialized]
	public I2GameState gameState;

	private GameObject tmpObjects;
	private MiniGameScreenInfo miniGameScreenInfo;
	private GameManager gameManager;

	private int numRounds;

	private I2Fraction[] results;
	private List<I2Fraction> values;
	private Transform tmpTransform;

	public void Awake() {
		// Needs an object named __LevelManager with a LevelManager component in the scene.
		GameObject _levelManager = GameObject.Find("__LevelManager");
		LevelManager lvlMgr = _levelManager.GetComponent<LevelManager>();
		gameManager = lvlMgr.GetGameManager();
	}

	// Use this for initialization
	void Start () {
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		StartCoroutine(Game());
	}

	IEnumerator Game() {
		miniGameScreenInfo.InitTimer(timeLimit);
		miniGameScreenInfo.ResetScore();

		gameState = I2GameState.Playing;
		numRounds = 0;

		int maxChallenges = challenges.Length - 1;

		while (true) {
			// Determina el desafio activo.
			int activeChallenge = numRounds / numRepeats;
			if (activeChallenge > maxChallenges) {
				activeChallenge = maxChallenges;
			}

			I2Challenge challenge = challenges[activeChallenge];
			miniGameScreenInfo.DefineMessage("\n¡Ganaste " + challenge.extraTime + " segundos de tiempo extra!");

			// Crea el nuevo desafio.
			BuildBoard(challenge.numEquations, challenge.numArguments, challenge.singleDigit, challenge.normalize, challenge.option);

			miniGameScreenInfo.StartTimer();
			gameState = I2GameState.Playing;

			// Ciclo principal.
			while (gameState != I2GameState.ChallengeFinished) {
				yield return null;
			}

			miniGameScreenInfo.StopTimer();

			yield return new WaitForSeconds(espera1);

			miniGameScreenInfo.ShowMessage();
			miniGameScreenInfo.IncTimeLeft(challenge.extraTime);

			yield return new WaitForSeconds(espera2);

			miniGameScreenInfo.HideMessage();
			
			// Removes every equation and piece of this round at once, since all were parented
			// under tmpObjects.
			Destroy(tmpObjects);

			numRounds++;
		}
	}

	public void EndedByPlay() {
		gameState = I2GameState.ChallengeFinished;
	}

	public void EquationSolved() {
		miniGameScreenInfo.IncScore(okPoints);
	}

	public void InvalidMove() {
		miniGameScreenInfo.PlayErrorSound();
	}

	// Handler for the time over event.
	public void TimeOver () {
		miniGameScreenInfo.Finish();
	}

	private void BuildBoard(int numEquations, int numArguments, bool singleDigit, bool normalize, I2ChallengeOption option) {
		switch (option) {
		case I2ChallengeOption.SingleDenominator:
			CreateSingleDenominatorValues(numEquations, numArguments, singleDigit, normalize);
			break;
		case I2ChallengeOption.MultipleDenominators:
			CreateMultipleDenominatorsValues(numEquations, numArguments, singleDigit, normalize);
			break;
		case I2ChallengeOption.MixedDenominators:
			CreateMixedDenominatorsValues(numEquations, numArguments, singleDigit, normalize);
			break;
		}

		if (normalize) {
			foreach (I2Fraction result in results) {
				result.Normalize();
			}
			foreach (I2Fraction value in values) {
				value.Normalize();
			}
		}
		// Sorts by I2Fraction.CompareTo, denominator first and then numerator, so the pieces are
		// grouped by denominator and no longer follow equation order.
		values.Sort();

		tmpObjects = new GameObject("Equations");
		tmpTransform = tmpObjects.transform;
		tmpTransform.parent = transform;
		I2Equations eq = tmpObjects.AddComponent<I2Equations>();
		eq.ralteza2Logic = this;

		// Centres the stack on equationsPosition: 3 equations of height 3 give startPos 3 and
		// offsets -3, 0 and 3.
		float startPos = equationHeight * (numEquations - 1) / 2.0f;
		for (int i = 0; i < numEquations; i++) {
			Vector3 position = equationsPosition.position + Vector3.up * (i * equationHeight - startPos);

			// Crea un desafio.
			GameObject o = Instantiate(equationPrefab, position, Quaternion.identity) as GameObject;
			o.transform.parent = tmpTransform;
			I2Equation equation = o.GetComponent<I2Equation>();

			Vector3 pos = equation.Setup(numArguments, results[i]);

			// Result tiles get no collider and no I2Piece, so they are display only.
			CreatePiece("Result", i, results[i], pos, eq, false);

			// Guarda el desafio.
			eq.AddEquation(equation);
		}

		// Each value becomes two pieces. Rows are twice the equation count, up to 7, and the
		// column count is rounded up to fit. For example, 2 equations of 2 arguments give 6
		// values, 12 pieces, 4 rows and 3 columns.
		int _numRows = numEquations * 2;
		if (_numRows > 7) {
			_numRows = 7;
		}

		int numValues = values.Count * 2;
		int _numCols = numValues / _numRows;
		if (_numCols * _numRows < numValues) {
			_numCols++;
		}

		// Centre-to-centre spacing that spreads the grid over the area: an 18 by 8 area with 4
		// rows and 3 columns gives y spacing (18 - 8) / 3 + 2 ≈ 5.33 and x spacing (8 - 3) / 2 + 1
		// = 3.5.
		float pieceYSpace = (piecesAreaHeight - _numRows * pieceHeight) / (_numRows - 1) + pieceHeight;
		float pieceXSpace = (piecesAreaWidth - _numCols * pieceWidth) / (_numCols - 1) + pieceWidth;

		int tileCounter = 0;
		float xpos = piecesPosition.position.x;
		float ypos = piecesPosition.position.y;
		float zpos = piecesPosition.position.z;

		foreach (I2Fraction value in values) {
			for (int i = 0; i < 2; i++) {
				int row = tileCounter / _numCols;
				int col = tileCounter % _numCols;
				Vector3 pos = new Vector3(xpos + col * pieceXSpace, ypos - row * pieceYSpace, zpos);
				CreatePiece("Piece", tileCounter, value, pos, eq);
				tileCounter++;
			}
		}
	}

	private void CreatePiece(string name, int id, I2Fraction fraction, Vector3 position, I2Equations equations, bool withLogic = true) {
		// Create the image object.
		Material mat = fraction.IsInteger() ? integerMaterial : fractionMaterial;
		GameObject obj = I2Utils.CreateQuad(name + "_" + id, pieceWidth, pieceHeight, mat, I2Alignment.MiddleCenter, 1.0f, 1.0f, withLogic);
		Transform objTransform = obj.transform;
		objTransform.parent = tmpTransform;

		objTransform.position = position;

		GameObject objText = Instantiate(textPrefab, position, Quaternion.identity) as GameObject;
		objText.transform.parent = objTransform;

		// Prepara el texto para mostrar la fraccion.
		string textFraccion = string.Empty + fraction.numerador + (fraction.IsInteger() ? string.Empty : "\n" + fraction.denominador);
		TextMesh textMesh = objText.GetComponent<TextMesh>();
		textMesh.text = textFraccion;

		if (!withLogic) {
			return;
		}

		// Y prepara para funcionar como pieza.
		I2Piece piece = obj.AddComponent<I2Piece>();
		piece.Setup(id, fraction, pieceWidth, pieceHeight, miniGameScreenInfo.miniGameManager, this, equations);
	}

	void CreateSingleDenominatorValues(int numEquations, int numArguments, bool singleDigit, bool normalize) {
		results = new I2Fraction[numEquations];
		values = new List<I2Fraction>();

		// Random.Range on ints excludes the upper bound, so singleDigit gives numerators 1-9 and
		// denominators 2-9, and otherwise they go up to 99.
		int limit = singleDigit ? 10 : 100;
		int denominador = Random.Range(2, limit);

		// Agrega las fracciones.
		for (int i = 0; i < numEquations; i++) {
			int resultado = 0;
			// Each equation adds numArguments values over the shared denominator plus one value
			// left out of the sum. That makes values hold numEquations * (numArguments + 1)
			// entries; for example, 2/5 and 4/5 give result 6/5.
			for (int j = 0; j < numArguments; j++) {
				int num = Random.Range(1, limit);
				values.Add(new I2Fraction(num, denominador));
				resultado += num;
			}

			results[i] = new I2Fraction(resultado, denominador);
			int num2 = Random.Range(1, limit);
			values.Add(new I2Fraction(num2, denominador));
		}
	}

	void CreateMultipleDenominatorsValues(int numEquations, int numArguments, bool singleDigit, bool normalize) {
		results = new I2Fraction[numEquations];
		values = new List<I2Fraction>();
		
		int limit = singleDigit ? 10 : 100;
		int denominador = 1;

		// Agrega las fracciones.
		for (int i = 0; i < numEquations; i++) {
			int resultado = 0;

			// Draws a new denominator on even indexes, so equations 0 and 1 share one and 2 and 3
			// share the next.
			if (i % 2 == 0) {
				denominador = Random.Range(2, limit);
			}

			for (int j = 0; j < numArguments; j++) {
				int num = Random.Range(1, limit);
				values.Add(new I2Fraction(num, denominador));
				resultado += num;
			}

			results[i] = new I2Fraction(resultado, denominador);
			int num2 = Random.Range(1, limit);
			values.Add(new I2Fraction(num2, denominador));
		}
	}

	void CreateMixedDenominatorsValues(int numEquations, int numArguments, bool singleDigit, bool normalize) {
		results = new I2Fraction[numEquations];
		values = new List<I2Fraction>();
		
		int limit = singleDigit ? 10 : 100;

		// Agrega las fracciones.
		for (int i = 0; i < numEquations; i++) {
			I2Fraction resultado = new I2Fraction(0, 1);
			for (int j = 0; j < numArguments; j++) {
				int numerador = Random.Range(1, limit);
				int denominador = Random.Range(2, limit);

				I2Fraction f = new I2Fraction(numerador, denominador);
				values.Add(f);
				// Accumulates over common denominators via I2Fraction.Add: 0/1 + 1/2 = 1/2, then
				// adding 1/3 gives 5/6.
				resultado.Add(f);
			}
			
			results[i] = resultado;
			// Extra value with its own random denominator that is not part of any result.
			int num2 = Random.Range(1, limit);
			int den2 = Random.Range(2, limit);

			I2Fraction f2 = new I2Fraction(num2, den2);
			values.Add(f2);
		}
	}

	public void PlayPieceSound() {
		// Plays the AudioSource on this object through the legacy audio property.
		audio.Play();
	}
}

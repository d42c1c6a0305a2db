using UnityEngine;
using System;

/// <summary>
/// Clase modelo que contiene la información de la fase o reto de sumas
/// </summary>
[Serializable]
public class NumericTowerChallenge{
	/// <summary>
	/// Número de veces que el usuario debe lograr resolver la suma para pasar al siguiente nivel
	/// </summary>
	public int totalTimes;
	/// <summary>
	/// Número de números que debe haber en el patrón base
	/// </summary>
	public int pieces;
	/// <summary>
	/// Número de puntos que suma la aplicación cuando el usuario acierta con un reto
	/// </summary>
	public int pointsPerChallenge;
	/// <summary>
	/// Número de segundos que se dan al usuario por acertar con un reto
	/// </summary>
	public int timePerChallenge;
	/// <summary>
	/// Contador de triunfos del usuario con el reto, se inicializa en 0
	/// </summary>
	[NonSerialized]
	public int times;
}

/// <summary>
/// Componente física del juego TorreNumericaen Untiy
/// </summary>
public class NumericTower_Logic : MonoBehaviour {
	/// <summary>
	/// Prefab que contiene un texto
	/// </summary>
	public Transform textTrans;
	/// <summary>
	/// Sonido de ganancia
	/// </summary>
	public AudioClip clipWin;
	/// <summary>
	/// Sonido de pérdida
	/// </summary>
	public AudioClip clipLose;
	/// <summary>
	/// Arreglo de prefabs de piezas de la torre, son 9 bloques desde 1 a 9.
	/// </summary>
	public Transform[] prefabs = new Transform[9];
	/// <summary>
	/// El tiempo total del juego, la variable real se hereda
	/// de MiniGameScreenInfo
	/// </summary>
	public int gameTime;
	/// <summary>
	/// Arreglo con los retos que se deben pasar
	/// </summary>
	public NumericTowerChallenge[] challenges = new NumericTowerChallenge[3];
	
	/// <summary>
	/// Referencia a la clase que contiene la información del nivel
	/// </summary>
	private MiniGameScreenInfo miniGameScreenInfo;
	/// <summary>
	/// Estado actual del juego, este es un tipo enumerado
	/// </summary>
	private GameState gameState;
	/// <summary>
	/// Componente input
	/// </summary>
	private GameManager gameManager;
	/// <summary>
	/// Objeto al que se asigna el patrón que debe construir la torre
	/// </summary>
	private GameObject patternAnchor;
	/// <summary>
	/// Objeto al que se asigna la torre que construye el usuario
	/// </summary>
	private GameObject genericAnchor;
	//Texto de ayuda para el usuario
	private GUIText instruccionText;
	/// <summary>
	/// Texto donde se muestra en número de la suma que construye el usuario
	/// </summary>
	private GUIText messageText;
	/// <summary>
	/// Segundos con los que se refrezca pintar la torre, para evitar lags
	/// </summary>
	private float timeToPaint = 0.2f;
	/// <summary>
	/// Variavle auxiliar para el cálculo de la posición de una pieza de la torre
	/// </summary>
	private float lastPosition = -4f;
	/// <summary>
	/// Puntos que se ganar al tener éxito en un reto
	/// </summary>
	private int POINTS_X_GAME = 25;
	/// <summary>
	/// Segundos que se agregan al juego por la victorio en el reto
	/// </summary>
	private int SECONDS_X_GAME = 2;
	/// <summary>
	/// Seconds accumulated since the last tower step; Update resets it each time it passes
	/// timeToPaint.
	/// </summary>
	private float timeDelta;
	private int sum;
	private int goal;
	private int pieces;
	/// <summary>
	/// 1 while the player's tower is growing, 0 otherwise; UsePiece only starts a tower when this
	/// is 0.
	/// </summary>
	private int building;
	/// <summary>
	/// Value, 1 to 9, of the block the player chose; it also indexes prefabs as pieceType-1.
	/// </summary>
	private int pieceType;
	/// <summary>
	/// Index into challenges; it is clamped so it never passes the last challenge.
	/// </summary>
	private int level;
	/// <summary>
	/// Counts refresh ticks after a win or loss; a new round starts once it goes past 3.
	/// </summary>
	private int waitingScreen;
	/// <summary>
	/// Arreglo de números primos que no puede sumar el patrón
	/// </summary>
	private int[] primes = new int[]{11,13,17,19,23,29};

	/// <summary>
	/// Procesos que se ejecutan antes que todo
	/// </summary>
	private void Awake(){
		gameState = GameState.PLAYING;
		GameObject levelManager = GameObject.Find("__LevelManager");
		LevelManager lManager = levelManager.GetComponent<LevelManager> ();
		gameManager = lManager.GetGameManager ();
		Transform miTransform;
		// The text is created at scale zero and then parented, and its position is in screen
		// fractions, as GUIText expects.
		miTransform = ((Transform)Instantiate(textTrans, new Vector3(0.81f, 0.065f, 0f), Quaternion.identity));
		miTransform.localScale = new Vector3 (0f, 0f, 0f);
		miTransform.parent = this.transform;
		instruccionText = miTransform.GetComponent<GUIText>();
		instruccionText.text = "Selecciona una de\nestas piezas";
		miTransform = ((Transform)Instantiate(textTrans, new Vector3(0f, 0.8f, 0f), Quaternion.identity));
		miTransform.localScale = new Vector3 (0f, 0f, 0f);
		miTransform.parent = this.transform;
		messageText = miTransform.GetComponent<GUIText>();
		messageText.text = string.Empty;
	}

	/// <summary>
	/// Inicializa algunos objetos, crea la vista de la torre y muestra y los
	/// bloques con numeros que se tienen para construir la misma torre
	/// </summary>
	private void Start() {
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		// Registers TimeOver as the callback MiniGameScreenInfo invokes when the clock reaches
		// zero.
		miniGameScreenInfo.timeOver = TimeOver;
		int horizontal = 30;
		int vertical = 0;
		// Lays out the nine clickable blocks, valued 1 to 9, in three columns: a new column starts
		// after the 4 and after the 7, moving 6 units to the right.
		for (int i=1; i<10; i++) {
			Transform miTransform;
			miTransform = ((Transform)Instantiate(prefabs[i-1], new Vector3(horizontal,vertical,0), Quaternion.identity));
			miTransform.parent = this.transform;
			Click click = miTransform.GetComponentInChildren<Click>();
			click.logic = this;
			// Each block is stacked higher in proportion to its value; for example, after the 1
			// the next y is 0+1*2+3 = 5.
			vertical = vertical + i*2+3;
			if(i==4 || i==7)
			{
				horizontal += 6;
				vertical = 0+i;
			}
		}
		// The pattern must exist before the timer starts, since the goal is set inside
		// CreatePattern.
		CreatePattern (true);
		miniGameScreenInfo.InitTimer(gameTime);
		miniGameScreenInfo.ResetScore();
		miniGameScreenInfo.StartTimer();
	}

	/// <summary>
	/// Se re-ejecuta en cada fotograma, y hace el manejo de los fotogramas en
	/// segundo plano
	/// </summary>
	private void Update() {
		if (!gameManager.miniGameEnabled) {
			return;
		}
		timeDelta += Time.deltaTime;
		// The tower advances at most one block per interval; this throttles how fast the stack
		// grows.
		if (timeDelta > timeToPaint) {
			Resolve();
			timeDelta = 0f;
			if (gameState == GameState.LOST) {
				// waitingScreen starts at 1 on a win or loss, so the result stays on screen for
				// about four intervals before the reset.
				if (waitingScreen > 3) {
					// After a loss the same pattern is kept and only the player's tower is
					// cleared.
					CreatePattern(false);
					waitingScreen = 0;
					audio.Stop();
				} else {
					waitingScreen++;
				}
			} else if (gameState == GameState.WON) {
				if (waitingScreen > 3) {
					CreatePattern(true);
					waitingScreen = 0;
					audio.Stop();
				} else {
					waitingScreen++;
				}
			} 
		}
	}

	/// <summary>
	/// Metodo que se ejecuta automaticamente cuando el tiempo de juego llega a 0
	/// </summary>
	public void TimeOver(){
		GameLose();
		// Removes the target tower so that nothing remains to be solved after time runs out.
		if (patternAnchor!=null) {
			DestroyObject(patternAnchor);
		}
		miniGameScreenInfo.Finish ();
	}

	/// <summary>
	/// Crea el patrón que debe seguir el usuario para construir su torre
	/// </summary>
	/// <param name="nuevoCalculo">Si es verdadero, se crean nuevas torres, si es falso
	/// se reutilizan las piezas que hayan quedado</param>
	public void CreatePattern(bool nuevoCalculo){
		messageText.text = string.Empty;
		if (nuevoCalculo) {
			if(patternAnchor!=null) {
				DestroyObject(patternAnchor);
			}
			patternAnchor = new GameObject("PatternAnchor");
			goal = 0;
			int totalPieces = 0;
			// level must be a valid index into challenges; every entry must be assigned in the
			// inspector.
			NumericTowerChallenge challenge = challenges[level];
			POINTS_X_GAME = challenge.pointsPerChallenge;
			SECONDS_X_GAME = challenge.timePerChallenge;
			totalPieces = challenge.pieces;
			// The counter goes up when a pattern is created, not when a round is won, so reaching
			// totalTimes patterns moves to the next level.
			challenge.times += 1;
			// pieces must be 2, 3 or 4; any other value leaves the array empty and GetPatterns
			// never returns.
			int[] patterns = GetPatterns(totalPieces);
			if (challenge.times >= challenge.totalTimes) {
				level += 1;
				if (level >= challenges.Length) {
					level = challenges.Length - 1;
				}
			}
			float patternPosition = -4f;
			for (int i = 0; i < patterns.Length; i++) {
				// Each block is centered by its value because its height is twice its value.
				// Example: with the pattern {3,5}, the 3 sits at -1, then the base moves to 2 and
				// the 5 sits at 7.
				float myPosition = patternPosition + patterns[i];
				Transform miTransform;
				miTransform = ((Transform)Instantiate(prefabs[patterns[i] - 1], new Vector3(-8f, myPosition, 0), Quaternion.identity));
				miTransform.parent = patternAnchor.transform;
				patternPosition += patterns[i]*2;
				goal += patterns[i];
			}
		}
		if(genericAnchor!=null) {
			DestroyObject(genericAnchor);
		}
		genericAnchor = new GameObject("GenericAnchor");
		// The player's tower is always reset, even when the pattern is reused after a loss.
		sum = 0;
		lastPosition = -4f;
		pieces = 0;
		gameState = GameState.PLAYING;
	}

	/// <summary>
	/// Obtiene los patrones que tendrá la Torre, cumpliendo con las reglas que la
	/// hacen ganadora
	/// </summary>
	/// <returns>The patterns.</returns>
	/// <param name="totalPieces">Número de piezas que en el patrón</param>
	private int[] GetPatterns(int totalPieces) {
		int[] gana = new int[0];
		// Starts at 100 so that the loop runs at least once.
		int usar = 100;
		// Draws again until the sum is 25 or less and is not one of the listed primes. Two pieces
		// reach at most 18, so only the prime check matters for them.
		while (usar>25 || isPrime(usar) )//que no sea mayor a 25 y no sea un numero primo
		{
			usar = 0;
			// Random.Range with integers excludes the upper bound, so each value falls between 1
			// and 9.
			int n1 = UnityEngine.Random.Range(1, 10);
			int n2 = UnityEngine.Random.Range(1, 10);
			int n3 = UnityEngine.Random.Range(1, 10);
			int n4 = UnityEngine.Random.Range(1, 10);
			switch (totalPieces) {
				case 2:
				gana = new int[] {n1, n2};
				break;
				
				case 3:
				gana = new int[] {n1, n2, n3};
				break;
				
				case 4:
				gana = new int[] {n1, n2, n3, n4};
				break;
			}
			for(int i = 0; i < gana.Length; i++) {
				usar = usar + gana[i];
			}
		}
		return gana;
	}

	/// <summary>
	/// Obtiene si un número es primo o no para que no se incluya en el patrón
	/// </summary>
	/// <returns><c>true</c>, si el número está en la lista de primos, <c>false</c> otherwise.</returns>
	/// <param name="val">El número a comparar.</param>
	private bool isPrime(int val) {
		for(int i = 0; i < primes.Length; i++) {
			if (val == primes[i]) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Indica cuando el usuario seleccionó una pieza para construir su torre
	/// </summary>
	public void UsePiece(int val){
		// A click is ignored while a tower is being built or while a result is on screen.
		if (building == 0 && gameState == GameState.PLAYING) {
			sum = 0;
			lastPosition = -4f;
			pieces = 0;
			building = 1;
			pieceType = val;
			// Lower-value blocks are added more slowly, every 0.4 s instead of 0.2 s.
			if (val < 6) {
				timeToPaint = 0.4f;
			} else {
				timeToPaint = 0.2f;
			}
		}
	}

	/// <summary>
	/// Hace el pintado de las piezas que caen en la máquina, posiciónandolas 
	/// en el tiempo correcto y controla la lógica de GANADOR o PERDEDOR
	/// </summary>
	public void Resolve() {
		// Adds one block of the chosen value per call until the sum reaches or passes the goal.
		if (building == 1 && sum<goal) {
			float myPosition = lastPosition + pieceType;
			Transform miTransform = ((Transform) Instantiate(prefabs[pieceType-1], new Vector3(10,myPosition,0), Quaternion.identity));
			miTransform.GetComponentInChildren<AudioSource>().Play ();
			miTransform.parent = genericAnchor.transform;
			lastPosition += pieceType*2;
			sum += pieceType;
			pieces += 1;
		}
		if (sum > 0 && gameState == GameState.PLAYING) {
			messageText.text = string.Empty+sum;
			// The label climbs along with the tower; for example, a sum of 11 puts it at
			// 15/30+0.01 = 0.51 of the screen height.
			messageText.transform.position = new Vector3(0.5f, (((sum+4)/30f))+0.01f, 0);
		}
		if (building == 1) {
			// Going past the goal loses and hitting it exactly wins. Both cases set building to 0,
			// so they are evaluated only once.
			if (sum > goal) {
				GameLose();
			} else if (sum == goal) {
				GameWon();
			}
		}
	}
	
	/// <summary>
	/// Método que se ejecuta cuando la suma del jugador llega a ser mayor que 
	/// la meta o se acaba el tiempo, Pierde
	/// </summary>
	public void GameLose(){
		building = 0;
		gameState = GameState.LOST;
		audio.clip = clipLose;
		audio.Play();
		waitingScreen = 1;
	}
	
	/// <summary>
	/// Método que se ejecuta cuando los la suma del jugador es igual a la 
	/// meta del patrón
	/// </summary>
	public void GameWon() {
		// Uses the points and seconds of the challenge loaded by the last CreatePattern.
		miniGameScreenInfo.IncScore(POINTS_X_GAME);
		miniGameScreenInfo.IncTimeLeft(SECONDS_X_GAME);
		building = 0;
		gameState = GameState.WON;
		audio.clip = clipWin;
		audio.Play();
		waitingScreen = 1;
	}
}

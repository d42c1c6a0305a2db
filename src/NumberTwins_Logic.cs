/*
 * Runs a pair-matching round: the player picks two board cells, and the pair scores when their
 * values add up to 10 and the board finds a path between them. A match draws a line along that
 * path, zeroes both values, adds points, pauses the timer and starts a one-second feedback phase.
 * When that phase ends, Update removes the two pieces and checks whether the board is empty. An
 * empty board grants bonus time, shows a message and, two seconds later, builds the next board.
 * The `challenges` array sets the board size, and the code advances through it as each entry's
 * play count is used up.
 */
using UnityEngine;

public class NumberTwins_Logic : MonoBehaviour {

	//miniGameScreenInfo
	private MiniGameScreenInfo miniGameScreenInfo;

	/// <summary>
	/// One-based index into `challenges`, so it must be at least 1 and no higher than the array
	/// length.
	/// </summary>
	private int level = 1;
	//currentChallenge
	private NTChallenge currentChallenge;
	//board
	private NTBoard board;
	//showing something
	private int showing;
	//delta time
	private float delta;

	public Transform placement;

	//picked numbers
	private int firstSelectedIndex;
	private int secondSelectedIndex;

	//prefabs
	public Transform[] prefabs = new Transform[9];

	public AudioClip clipWin;
	public AudioClip clipWrong;
	public AudioClip clipPiece;
  	public int totalTime;
  	public Material lineMaterial;
  	public float lineWidth;

  	//challenges outta here!
  	public NTChallenge[] challenges = new NTChallenge[0];

  	//line anchor!
  	private GameObject lineAnchor;


  	// Use this for initialization
	void Start () {
		miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
		miniGameScreenInfo.timeOver = TimeOver;
		miniGameScreenInfo.InitTimer(totalTime);
		miniGameScreenInfo.ResetScore();
		miniGameScreenInfo.StartTimer();
		board = GetComponent<NTBoard>();
		board.InitValues(this,miniGameScreenInfo, placement,prefabs);
		GenerateGame();
	}

	// Update is called once per frame
	void Update () {
		if(showing == 0){
			return;
		}
		// `delta` counts seconds since the feedback began; both GameFinished and the phase-2
		// branch reset it to 0.
		delta += Time.deltaTime;
		if(delta > 1f && showing == 1){
			//1 seconds later...
			delta = 0f;
			showing = 0;
			miniGameScreenInfo.StartTimer();
			// ProcessGameWon may call GameFinished, which switches `showing` to 2, so the long
			// feedback starts right after the short one.
			ProcessGameWon();
		}
		if(delta > 2f && showing == 2){
			//2 seconds later...
			if(lineAnchor != null){
				DestroyObject(lineAnchor);
			}
			//...start a new game
			miniGameScreenInfo.StartTimer();
			miniGameScreenInfo.HideMessage();
			GenerateGame();
			delta = 0f;
			showing = 0;
		}
	}

	private void GenerateGame(){
		// Each challenge is used `totalTimes` times before `level` moves on. For example, with
		// `totalTimes` 3 the first three boards use challenges[0] and the fourth uses
		// challenges[1]. Once the last entry is used up, `level` is pulled back so that entry
		// keeps repeating.
		currentChallenge = challenges[level - 1];
		if(currentChallenge.times >= currentChallenge.totalTimes){
			level += 1;
			if(level > challenges.Length){
				level -= 1;
			}
			currentChallenge = challenges[level - 1];
		}
		currentChallenge.times += 1;
		board.Initialize(currentChallenge.columns);
		board.PlaceOptions();

		board.FillValues();
		board.PlaceValues();

		// A board that is filled with no pieces available counts as finished straight away.
		ValidateGame();
	}

	private void ValidateGame(){
		if(board.GetPiecesAvailable() == 0){
			//game finished
			GameFinished();
			return;
		}
	}

	public void TimeOver(){
		board.Clear();
		miniGameScreenInfo.Finish();
	}

	//true while showing feedback
	public bool IsShowing(){
		return showing > 0;
	}

	//select cell
	public void SelectElement(int index){
		if(showing == 1){
			return;
		}

		// The first pick only highlights the cell and plays a sound; the second pick falls through
		// to the sum check below.
		if(firstSelectedIndex == 0){
			firstSelectedIndex = index;
			board.SelectPiece(index,Color.gray);
			audio.clip = clipPiece;
			audio.Play();
			return;
		}else if(secondSelectedIndex == 0){
			secondSelectedIndex = index;
			board.SelectPiece(index,Color.gray);
		}

		// For example, values 3 and 7 pass this check. The pair still fails unless SearchPath
		// returns at least two points to draw a line through.
		if(board.GetValue(firstSelectedIndex) + board.GetValue(secondSelectedIndex) == 10){
			Vector3[] points = GeneratePath();
			if(points.Length > 1){
				GenerateLine(points);
				// Values are zeroed now, but the pieces stay visible until ProcessGameWon destroys
				// them once the one-second feedback ends.
				board.SetValue(firstSelectedIndex,0);
				board.SetValue(secondSelectedIndex,0);

				miniGameScreenInfo.IncScore(currentChallenge.pointsPerChallenge);
				miniGameScreenInfo.StopTimer();
				showing = 1; //showing feedback
				audio.clip = clipWin;
				audio.Play();
				return;
			}
		}
		//if we couldn't win somehow, then make nons being picked

		audio.clip = clipWrong;
		// Every failed pair lands here: both picks are cleared and the highlights are reset to
		// white.
		audio.Play();
		firstSelectedIndex = 0;
		secondSelectedIndex = 0;
		showing = 0;
		board.UnselectPieces(Color.white);
	}

	private void GameFinished(){
		// A guard against running twice: the bonus time and message are applied only once per
		// cleared board.
		if(showing == 2){
			//no need to process something twice
			return;
		}
		miniGameScreenInfo.IncTimeLeft(currentChallenge.timePerChallenge);
		miniGameScreenInfo.DefineMessage("¡Ganaste " + currentChallenge.timePerChallenge + " segundos de tiempo extra!");
		miniGameScreenInfo.StopTimer();
		miniGameScreenInfo.ShowMessage();
		showing = 2; //long feedback
		delta = 0f;
	}

	private void ProcessGameWon(){
		if(lineAnchor != null){
			DestroyObject(lineAnchor);
		}
		// Uses the stored pair before the selection fields are reset, which is why the resets come
		// after this call.
		board.DestroyPiece(firstSelectedIndex);
		board.DestroyPiece(secondSelectedIndex);
		ValidateGame();
		firstSelectedIndex = 0;
		secondSelectedIndex = 0;
		board.UnselectPieces(Color.white);
	}

	private Vector3[] GeneratePath(){
		return board.SearchPath(firstSelectedIndex,secondSelectedIndex);
	}


	private void GenerateLine(Vector3[] points){
		if(lineAnchor != null){
			DestroyObject(lineAnchor);
		}
		lineAnchor = new GameObject("LineAnchor");
		GameObject lineObject = LineMesh.GenerateMesh(points,lineWidth,lineMaterial);
		lineObject.transform.parent = lineAnchor.transform;
	}
}

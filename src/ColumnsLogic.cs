/*
 * Drives the column-stacking game. A coroutine loop builds a board, waits until every piece sits
 * in a column, pays points and extra time, and then destroys the board. Pieces report through
 * Placed and NotPlaced, which keep the set of loose piece ids; emptying that set ends the round.
 * BuildBoard cuts each column's capacity into piece sizes that sum to it exactly, so the pieces
 * fill all columns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable()]
public class COLChallenge {
  public int points = 0;
  public int numColumns = 5;
  public int size = 12;
  public int maxNumSegments = 4; // Max num of sequential segments in a column
  public int extraTime = 10;
}

public class ColumnsLogic : MonoBehaviour {

  public int timeLimit = 30;
  public int numRepeats = 3;

  /// <summary>
  /// espera1 is the pause before the message appears, and espera2 is how long the message stays.
  /// </summary>
  public float espera1 = 0.5f;
  public float espera2 = 2f;

  public float columnWidth = 10;
  public float stepHeight = 4;
  /// <summary>
  /// Horizontal span over which the loose pieces are spread.
  /// </summary>
  public float piecesArea = 130;

  public COLChallenge[] challenges;

  public GameObject columnsPrefab;
  public Transform columnsCentralPosition;

  public Material[] piecesMaterials;
  public Transform startPieces;

  public AudioClip placedPiece;
  public AudioClip notPlacedPiece;

  [System.NonSerialized]
  public COLGameState gameState;

  private GameObject tmpObjects;
  private MiniGameScreenInfo miniGameScreenInfo;
  private GameManager gameManager;

  private int numRounds;

  private HashSet<int> toBePlaced;

  /// <summary>
  /// Pieces with ids below numColsRow1 go to the upper row at row1Position.
  /// </summary>
  private int numColsRow1;
  private Vector3 pieceOffset;
  private Vector3 row1Position;

  public void Awake() {
    GameObject levelStuff = GameObject.Find("__LevelManager");
    LevelManager levelManager = levelStuff.GetComponent<LevelManager>();
    gameManager = levelManager.GetGameManager();

    // The upper row starts five steps above the lower one.
    row1Position = startPieces.position + Vector3.up*(5*stepHeight);
  }

  // Use this for initialization
  void Start() {    
    miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
    miniGameScreenInfo.timeOver = new TimeOver(this.TimeOver);

    StartCoroutine(Game());
  }

  private IEnumerator Game() {
    miniGameScreenInfo.InitTimer(timeLimit);
    miniGameScreenInfo.ResetScore();

    gameState = COLGameState.Playing;

    numRounds = 0;

    int maxChallenges = challenges.Length - 1;

    while (true) {
      // With numRepeats 3, rounds 0–2 use challenge 0 and rounds 3–5 use challenge 1; past the
      // end, the last challenge repeats.
      int activeChallenge = numRounds/numRepeats;
      if (activeChallenge > maxChallenges) {
        activeChallenge = maxChallenges;
      }

      COLChallenge challenge = challenges [activeChallenge];

      miniGameScreenInfo.DefineMessage("\n¡Ganaste " + challenge.extraTime + " segundos de tiempo extra!");

      BuildBoard(challenge.numColumns, challenge.size, challenge.maxNumSegments);

      miniGameScreenInfo.StartTimer();
      gameState = COLGameState.Playing;

      // Polled every frame until Placed empties the loose set and calls EndedByPlay.
      while (gameState != COLGameState.ChallengeFinished) {
        yield return null;
      }

      miniGameScreenInfo.StopTimer();

      yield return new WaitForSeconds(espera1);
      miniGameScreenInfo.ShowMessage();
      miniGameScreenInfo.IncScore(challenge.points);
      miniGameScreenInfo.IncTimeLeft(challenge.extraTime);

      yield return new WaitForSeconds(espera2);
      
      miniGameScreenInfo.HideMessage();
      // Destroys the columns and pieces of this round; BuildBoard recreates them along with a new
      // loose set.
      Destroy(tmpObjects);

      numRounds ++;
    }
  }

  public void EndedByPlay() {
    gameState = COLGameState.ChallengeFinished;
  }

  public void InvalidMove() {
    miniGameScreenInfo.PlayErrorSound();
  }

  public void TimeOver() {
    miniGameScreenInfo.Finish();
  }

  public void Placed(COLPiece piece) {
    toBePlaced.Remove(piece.id);
    if (toBePlaced.Count == 0) {
      EndedByPlay();
    }
  }

  public void NotPlaced(COLPiece piece) {
    toBePlaced.Add(piece.id);
  }

  public void PlacedPiece() {
    // Uses the AudioSource attached to this object.
    audio.clip = placedPiece;
    audio.Play();
  }

  public void NotPlacedPiece() {
    audio.clip = notPlacedPiece;
    audio.Play();
  }

  private void BuildBoard(int numColumns, int size, int maxNumSegments) {
    // Create parent for columns and pieces
    tmpObjects = new GameObject("Columns");
    Transform tmpTransform = tmpObjects.transform;
    tmpTransform.parent = transform;

    // Create columns
    GameObject columnsGO = Instantiate(columnsPrefab, columnsCentralPosition.position, Quaternion.identity) as GameObject;
    columnsGO.transform.parent = tmpTransform;
    COLColumns columns = columnsGO.GetComponent<COLColumns>();
    columns.BuildColumns(numColumns, size, columnWidth, stepHeight);

    toBePlaced = new HashSet<int>();

    // Create random pieces
    int[] lengths = new int[10];
    int length = 0;
    for (int c = 0; c < numColumns; c++) {
      // With Random.Range(1, maxSegmentSize) the drawn size never reaches the remaining space once
      // it is over 1, and no segment is drawn from 1, so a remainder of at least 1 is always left.
      int numSegments = UnityEngine.Random.Range(1, maxNumSegments);
      int maxSegmentSize = size;
      for (int s = 0; s < numSegments && maxSegmentSize > 1; s++) {
        int segmentSize = UnityEngine.Random.Range(1, maxSegmentSize);
        // The capped value is the one subtracted, so the column still sums to size. The cap keeps
        // sizes within lengths and piecesMaterials[i − 1].
        if (segmentSize > 9) {
          segmentSize = 9;
        }
        lengths [segmentSize] ++;
        length++;
        maxSegmentSize -= segmentSize;
      }
      // Example with size 12: drawing 7 leaves 5, and drawing 3 leaves 2, giving pieces 7, 3 and
      // 2. A remainder of 10 would instead split into 5 and 5.
      if (maxSegmentSize > 9) {
        int middle = maxSegmentSize/2;
        lengths [middle] ++;
        lengths [maxSegmentSize - middle] ++;
        length += 2;
      } else {
        lengths [maxSegmentSize] ++;
        length++;
      }
    }

    // Above 10 pieces, half of the pieces sized 1 to 4 move to the upper row. Ids rise with size,
    // so they are the smallest ones. With 13 pieces, 6 of them small, 3 go up and 10 stay below.
    if (length <= 10) {
      numColsRow1 = 0;
    } else {
      int tmpColsRow1 = 0;
      for (int i = 1; i <= 4; i ++) {
        tmpColsRow1 += lengths[i];
      }
      numColsRow1 = tmpColsRow1/2;
      length -= numColsRow1;
    }

    // Spacing fits the lower row into piecesArea: with 10 pieces of width 10 in 130, the gap is
    // 30/9 ≈ 3.33 and the step is 13.33.
    float xOffset = (piecesArea - length*columnWidth)/(length - 1);
    pieceOffset = Vector3.right*(columnWidth + xOffset);

    int j = 0;
    for (int i = 1; i <= 9; i ++) {
      int lCount = lengths[i];
      float height = stepHeight*i;
      for (int l = 0; l < lCount; l ++) {
        // The material is chosen by piece size, one entry per size up to 9.
        GameObject pieceGO = COLUtils.CreateQuad("Piece_" + j, columnWidth, height, piecesMaterials[i - 1], COLAlignment.BottomCenter, 1f, 1f, true);
        Transform pieceTransform = pieceGO.transform;
        pieceTransform.parent = tmpTransform;
        pieceTransform.position = PositionForPiece(j);
        COLPiece piece = pieceGO.AddComponent<COLPiece>();
        piece.Setup(j, i, columnWidth, height, miniGameScreenInfo.miniGameManager, columns, this);
        // Every piece starts in the loose set, so the round ends only after all are stacked.
        NotPlaced(piece);
        j++;
      }
    }
  }

  /// <summary>
  /// Each row counts its own index from 0, so the first lower-row piece sits exactly at
  /// startPieces.
  /// </summary>
  private Vector3 PositionForPiece(int id) {
    if (id >= numColsRow1) {
      return startPieces.position + pieceOffset*(id - numColsRow1);
    } else {
      return row1Position + pieceOffset*id;
    }
  }
}

using UnityEngine;

/// <summary>
/// Drives the from-1-to-9 round: builds a 3x3 grid of slots, spawns the nine number tiles, puts
/// some of them in place and shows some row and column sums; the round is won when every slot
/// holds the number drawn for it.
/// </summary>
public class From1To9_Logic: MonoBehaviour {

  public F19Challenge[] challenges = new F19Challenge[0] {};

  public GameObject placementMat;
  public Transform textNoAction;
  public Transform placement;
  public Transform resultPlacement;
  public Material correct;
  public Material wrong;
  public Material incomplete;
  public int totalTime;

  /// <summary>
  /// Tile prefabs with values 1 to 9; F19PlacementLogic reads a tile's value from prefabs[tileId].
  /// </summary>
  public Transform[] prefabs = new Transform[9];

  private MiniGameScreenInfo miniGameScreenInfo;
  private F19PlacementLogic placementLogic;

  private F19Challenge currentChallenge;

  private int level = 1;

  private GameObject anchor;
  private int pieces;
  private int columns;
  private Transform[] options;
  private int[] grid;
  private int[] mapValues;

  private int[] slotsAvailable;
  private int[] sumsAvailable;

  private bool showing = false;
  private float delta;

  // Use this for initialization
  void Start () {
    miniGameScreenInfo = (MiniGameScreenInfo) GetComponent(typeof(MiniGameScreenInfo));
    miniGameScreenInfo.timeOver = new TimeOver(this.TimeOver);
    miniGameScreenInfo.InitTimer(totalTime);
    miniGameScreenInfo.ResetScore();
    miniGameScreenInfo.StartTimer();
    placementLogic = (F19PlacementLogic) placementMat.GetComponent(typeof(F19PlacementLogic));
    placementLogic.f19Logic = this;
    GenerateGame();
  }

  void Update() {
    if (!showing) {
      return;
    }

    delta += Time.deltaTime;

    if (delta > 2) {
      miniGameScreenInfo.StartTimer();
      miniGameScreenInfo.HideMessage();
      delta = 0f;
      showing = false;

      GenerateGame();
    }
  }

  private void UpdateChallenge() {
    // Level is 1-based, so level 1 reads challenges[0]; once a challenge has been played
    // totalTimes rounds the next one starts, and the last challenge repeats forever.
    currentChallenge = challenges[level - 1];

    if ((currentChallenge.times >= currentChallenge.totalTimes)) {
      level++;
      if (level > challenges.Length) {
        level--;
      }

      currentChallenge = challenges[level - 1];
    }
    currentChallenge.times++;
    currentChallenge.placedSums = 0;

    // One tile per slot: the nine prefabs give a 3x3 grid.
    pieces = prefabs.Length;
    columns = (int) Mathf.Sqrt(pieces);
    options = new Transform[pieces];
    grid = new int[pieces];
    mapValues = new int[pieces];

    // Sums are drawn without replacement from the rows (0 to columns - 1) and then the columns
    // (columns to 2 * columns - 1), so sums must not exceed columns * 2.
    sumsAvailable = new int[columns * 2];
    for (int a = 0; a < sumsAvailable.Length; a++) {
      sumsAvailable[a] = a;
    }
  }

  void GenerateGame() {
    // The anchor parents every slot, tile and text of a round, so destroying it clears the whole
    // previous board at once.
    if (anchor != null) {
      Destroy(anchor);
    }
    anchor = new GameObject("Anchor");

    UpdateChallenge();

    Transform winning = (Transform) Instantiate(textNoAction, new Vector3(0.05f, 0.06f, 0.0f), Quaternion.identity);
    winning.parent = anchor.transform;

    GUIText winText = (GUIText) winning.GetComponent("GUIText");
    winText.text = "Coloca los números del 1 al 9 para que den las sumas indicadas";

    // Slots are 20 units apart; slot index a * columns + b is column a (left to right) and row b
    // (top to bottom).
    int x0 = -35;
    int y0 = 22;
    int index = 0;
    for (int a = 0; a < columns; a++) {
      for (int b = 0; b < columns; b++) {
        options[index] = (Transform) Instantiate(placement, new Vector3(x0 + a * 20, y0 - b * 20, 5f), Quaternion.identity);
        options[index].parent = anchor.transform;
        ++index;
      }
    }

    PlaceOptions();
    PlacePieces();
    PlaceSums(x0, y0);
    ValidateGame();

  }

  /// <summary>
  /// Frees the slot that currently holds this tile so it can be dropped elsewhere; -1 marks an
  /// empty slot.
  /// </summary>
  public void LeaseBlock(int valueBlock) {
    for (int a = 0; a < mapValues.Length; a++) {
      if (mapValues[a] == valueBlock) {
        mapValues[a] = -1;
        break;
      }
    }
  }

  /// <summary>
  /// Returns the centre of the first free slot within 5 units on both axes, or the zero vector when
  /// none is close enough; the tile is released from its old slot even if it lands nowhere.
  /// </summary>
  public Vector3 CanPlace(Transform transformReference, int valueBlock) {
    Vector3 positionEnd = new Vector3(0f, 0f, 0f);
    LeaseBlock(valueBlock);
    for (int a = 0; a < mapValues.Length; a++) {
      Vector3 op = options[a].position;
      Vector3 rp = transformReference.position;

      if(Mathf.Abs(op.x - rp.x) < 5 && Mathf.Abs(op.y - rp.y) < 5 && mapValues[a] == -1) {
        mapValues[a] = valueBlock;
        positionEnd = options[a].position;
        break;
      }
    }
    ValidateGame();
    return positionEnd;
  }

  public Vector3 GetResultPosition(int valueBlock) {
    for (int a = 0; a < mapValues.Length; a++) {
      if (mapValues[a] == valueBlock) {
        return options[a].position;
      }
    }
    return new Vector3(0f, 0f, 0f);
  }

  public void TimeOver() {
    if (anchor != null) {
      Destroy(anchor);
    }

    miniGameScreenInfo.Finish();
  }

  public bool IsShowing() {
    return showing;
  }

  /// <summary>
  /// The showing flag makes repeated calls during the two-second message a no-op, so points and
  /// time are granted once per round.
  /// </summary>
  public void Won() {
    if (showing) {
      return;
    }

    miniGameScreenInfo.IncScore(currentChallenge.pointsPerChallenge);
    miniGameScreenInfo.IncTimeLeft(currentChallenge.timePerChallenge);
    miniGameScreenInfo.DefineMessage("\n¡Ganaste " + currentChallenge.timePerChallenge + " segundos de tiempo extra!");
    miniGameScreenInfo.StopTimer();
    miniGameScreenInfo.ShowMessage();
    showing = true;
    delta = 0f;
  }

  /// <summary>
  /// Spawns the tiles in two lines beside the grid and draws, without repeats, the slot each number
  /// belongs in.
  /// </summary>
  private void PlaceOptions () {
    slotsAvailable = new int[pieces];
    for (int a = 0; a < slotsAvailable.Length; a++) {
      slotsAvailable[a] = a;
    }

    placementLogic.ClearBlocks();

    Transform[] tiles = new Transform[pieces];
    int cont = 0;
    int lineY = 24;

    int[] linesX = new int[] { 26, 38 };

    for (int a = 0; a < linesX.Length; a++) {
      // Each line holds pieces/lines + 1 tiles, 12 units apart; cont stops the last line early.
      for (int b = 0; b < (pieces / linesX.Length + 1) && cont < pieces; cont++, b++) {
        Transform tile = (Transform) Instantiate(prefabs[cont], new Vector3(linesX[a], lineY - b * 12, 0f), Quaternion.identity);
        tile.parent = anchor.transform;

        F19TitleMovement ti = (F19TitleMovement) tile.GetComponent(typeof(F19TitleMovement));
        ti.placementLogic = placementLogic;
        ti.miniGameManager = miniGameScreenInfo.miniGameManager;
        // tileId indexes prefabs, where F19PlacementLogic reads the tile's value.
        ti.tileId = cont;

        // grid stores which number is correct for each slot; ValidateGame compares it with
        // mapValues.
        grid[GetNextSlot()] = ti.valueBlock;
        tiles[ti.valueBlock - 1] = tile;
      }
    }

    // F19PlacementLogic finds a block at valueBlock - 1, so the tiles are added from 1 up whatever
    // the order of prefabs.
    for (int a = 0; a < tiles.Length; a++) {
      placementLogic.AddBlock(tiles[a]);
    }

    for (int a = 0; a < mapValues.Length; a++) {
      mapValues[a] = -1;
    }
  }

  /// <summary>
  /// Puts placedPieces tiles, drawn at random, in their own slots; PlaceBlock greys them and stops
  /// them being dragged. placedPieces must not exceed pieces.
  /// </summary>
  private void PlacePieces () {
    slotsAvailable = new int[pieces];
    for (int a = 0; a < slotsAvailable.Length; a++) {
      slotsAvailable[a] = a;
    }

    for (int a = 0; a < currentChallenge.placedPieces; a++) {
      int slot = GetNextSlot();
      // GetResultPosition finds the tile by the slot holding it, so the slot is taken first.
      mapValues[slot] = grid[slot];
      placementLogic.PlaceBlock(grid[slot]);
    }
  }

  /// <summary>
  /// Shows the sums of a number of rows and columns drawn at random: a row's sum to the left of the
  /// grid, a column's below it, each on a resultPlacement with its number in a textNoAction.
  /// </summary>
  private void PlaceSums (int x0, int y0) {
    while (currentChallenge.placedSums < currentChallenge.sums) {
      int line = GetNextSum();
      int sum = 0;
      Vector3 position;

      if (line < columns) {
        for (int a = 0; a < columns; a++) {
          sum += grid[a * columns + line];
        }
        position = new Vector3(x0 - 14, y0 - line * 20, 5f);
      } else {
        int column = line - columns;
        for (int b = 0; b < columns; b++) {
          sum += grid[column * columns + b];
        }
        position = new Vector3(x0 + column * 20, y0 - columns * 20 + 6, 5f);
      }

      Transform result = (Transform) Instantiate(resultPlacement, position, Quaternion.identity);
      result.parent = anchor.transform;

      // GUIText is placed in viewport coordinates, so the number goes where the camera sees the
      // box.
      Transform resultText = (Transform) Instantiate(textNoAction, Camera.main.WorldToViewportPoint(position), Quaternion.identity);
      resultText.parent = anchor.transform;

      GUIText sumText = (GUIText) resultText.GetComponent("GUIText");
      sumText.text = sum.ToString();

      currentChallenge.placedSums++;
    }
  }

  /// <summary>
  /// Colours each slot as empty, correct or wrong and wins the round once every slot holds its own
  /// number.
  /// </summary>
  private void ValidateGame () {
    int cont = 0;

    for (int a = 0; a < options.Length; a++) {
      Renderer rend = options[a].GetComponentInChildren<Renderer>();

      if (mapValues[a] == -1) {
        rend.material = incomplete;
      } else if (mapValues[a] == grid[a]) {
        rend.material = correct;
        ++cont;
      } else {
        rend.material = wrong;
      }
    }

    if (cont == pieces) {
      Won();
    }
  }

  /// <summary>
  /// Removes and returns a random remaining slot index; an empty pool would throw, so each filling
  /// is drawn at most pieces times.
  /// </summary>
  private int GetNextSlot () {
    int random = Random.Range(0, slotsAvailable.Length);

    int[] newArray = new int[slotsAvailable.Length - 1];
    int cont = 0;
    for (int a = 0; a < slotsAvailable.Length; a++) {
      if (a != random) {
        newArray[cont] = slotsAvailable[a];
        cont++;
      }
    }
    int t = slotsAvailable[random];
    slotsAvailable = newArray;

    return t;
  }

  private int GetNextSum () {
    int random = Random.Range(0, sumsAvailable.Length);

    int[] newArray = new int[sumsAvailable.Length - 1];
    int cont = 0;
    for (int a = 0; a < sumsAvailable.Length; a++) {
      if (a != random) {
        newArray[cont] = sumsAvailable[a];
        cont++;
      }
    }
    int t = sumsAvailable[random];
    sumsAvailable = newArray;

    return t;
  }

}

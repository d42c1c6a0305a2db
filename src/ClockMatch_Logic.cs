/*
 * Runs rounds of a clock-matching game. Each round builds a square grid of slots labelled with
 * random times and an equal set of analogue clocks showing those same times, with clocks and slots
 * in different orders. CMPlacementLogic reports drops through CanPlace. ValidateGame then colours
 * each slot and calls Won once every slot holds its own clock. Won pauses the timer and shows a
 * message, and Update waits two seconds before GenerateGame builds the next round under a fresh
 * anchor object.
 */
using UnityEngine;

public class ClockMatch_Logic: MonoBehaviour {

  /// <summary>
  /// Ordered by difficulty and indexed with level − 1.
  /// </summary>
  public CMChallenge[] challenges = new CMChallenge[0] {};

  public GameObject placementMat;
  public Transform textNoAction;
  public Transform placement;
  public Transform resultPlacement;
  public Material correct;
  public Material wrong;
  public Material incomplete;
  public Material shortRow;
  public Material largeRow;
  public int totalTime;

  public Transform clockPrefab;

  [System.NonSerialized]
  public Transform[] prefabs; // For debugging purposes

  private MiniGameScreenInfo miniGameScreenInfo;
  private CMPlacementLogic placementLogic;

  private CMChallenge currentChallenge;

  private int level = 1;

  private GameObject anchor;
  private int pieces;
  private int columns;
  private Transform[] options;
  /// <summary>
  /// grid[slot] is the clock id that belongs in that slot, and mapValues[slot] is the clock id
  /// currently in it, or −1 when empty.
  /// </summary>
  private int[] grid;
  private int[] mapValues;

  /// <summary>
  /// Pools drawn without repeats: slot indices for the shuffle, and hours 1 to 12 so that no two
  /// slots in a round share an hour.
  /// </summary>
  private int[] datesAvailable;
  private int[] hoursAvailable;

  private int[] hours;
  private int[] minutes;

  /// <summary>
  /// True from Won until the next round is built; it also blocks a second Won.
  /// </summary>
  private bool showing = false;
  private float delta;

  // Use this for initialization
  void Start () {
    miniGameScreenInfo = (MiniGameScreenInfo) GetComponent(typeof(MiniGameScreenInfo));
    miniGameScreenInfo.timeOver = new TimeOver(this.TimeOver);
    miniGameScreenInfo.InitTimer(totalTime);
    miniGameScreenInfo.ResetScore();
    miniGameScreenInfo.StartTimer();
    placementLogic = (CMPlacementLogic) placementMat.GetComponent(typeof(CMPlacementLogic));
    placementLogic.CMLogic = this;
    GenerateGame();
  }

  void Update() {
    if (!showing) {
      return;
    }

    delta += Time.deltaTime;

    // After 2 seconds of message, the timer restarts and a new round replaces the old one.
    if (delta > 2) {
      miniGameScreenInfo.StartTimer();
      miniGameScreenInfo.HideMessage();
      delta = 0f;
      showing = false;

      GenerateGame();
    }
  }

  private void UpdateChallenge() {
    // Each challenge is played totalTimes times before the level advances. At the last level the
    // increment is undone, so that challenge repeats.
    currentChallenge = challenges[level - 1];

    if ((currentChallenge.times >= currentChallenge.totalTimes)) {
      level++;
      if (level > challenges.Length) {
        level--;
      }

      currentChallenge = challenges[level - 1];
    }
    currentChallenge.times++;

    pieces = currentChallenge.pieces;
    // The grid loops fill columns × columns slots, which matches pieces for square counts such as
    // 4 (2×2) or 9 (3×3).
    columns = (int) Mathf.Sqrt(pieces);
    options = new Transform[pieces];
    grid = new int[pieces];
    datesAvailable = new int[pieces];
    hours = new int[pieces];
    minutes = new int[pieces];
    mapValues = new int[pieces];
    prefabs = new Transform[pieces];

    hoursAvailable = new int[12];
    for (int a = 0; a < 12; a++) {
      hoursAvailable[a] = a + 1;
    }
  }

  void GenerateGame() {
    if (anchor != null) {
      Destroy(anchor);
    }
    anchor = new GameObject("Anchor");

    UpdateChallenge();

    Transform winning = (Transform) Instantiate(textNoAction, new Vector3(0.05f, 0.06f, 0.0f), Quaternion.identity);
    winning.parent = anchor.transform;

    GUIText winText = (GUIText) winning.GetComponent("GUIText");
    winText.text = "Coloca cada reloj en el lugar que le corresponde";

    // Slots are 20 units apart. The outer loop steps x, so index = a × columns + b runs down each
    // grid column. Grids under 9 pieces start nearer the centre.
    int x0 = -35;
    int y0 = 22;
    if (pieces < 9) {
      x0 = -20;
      y0 = 17;
    }
    int index = 0;
    for (int a = 0; a < columns; a++) {
      for (int b = 0; b < columns; b++) {
        options[index] = (Transform) Instantiate(placement, new Vector3(x0 + a * 20, y0 - b * 20, 5f), Quaternion.identity);
        options[index].parent = anchor.transform;
        ++index;
      }
    }

    // Validation right after setup finds every mapValues entry at −1, so every slot starts in the
    // incomplete material.
    PlaceOptions();
    ValidateGame();

  }

  /// <summary>
  /// Frees the slot currently holding this clock id; the first match is enough because each id
  /// occupies at most one slot.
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
  /// Frees the clock's previous slot, then claims the first free slot within 5 units in both x and
  /// y. It returns that slot's position, or the zero vector when none qualifies and the clock is
  /// left in no slot.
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

  /// <summary>
  /// Position of the slot holding the clock, or the zero vector when it is in none.
  /// </summary>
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
  /// Pays points and time once per round, pauses the timer and shows the message; Update resumes
  /// play.
  /// </summary>
  public void Won() {
    if (showing) {
      return;
    }

    miniGameScreenInfo.IncScore(currentChallenge.pointsPerChallenge);
    miniGameScreenInfo.IncTimeLeft(currentChallenge.timePerChallenge);
    miniGameScreenInfo.DefineMessage("Ganaste " + currentChallenge.timePerChallenge + "\nsegundos de\ntiempo extra");
    miniGameScreenInfo.StopTimer();
    miniGameScreenInfo.ShowMessage();
    showing = true;
    delta = 0f;
  }

  private void PlaceOptions () {
    for (int a = 0; a < datesAvailable.Length; a++) {
      int hour = GetNextHour();
      int min = 0;
      // typeClock 1 shows whole hours, 2 quarter hours (0, 15, 30, 45) and 3 five-minute steps (0 to
      // 55).
      if (currentChallenge.typeClock == 2) {
        // Random.Range with ints excludes the maximum, so this yields 0, 15, 30 or 45.
        min = Random.Range(0, 4) * 15;
      } else if (currentChallenge.typeClock == 3) {
        min = Random.Range(0, 12) * 5;
      }

      // Rebuilds the slot pool 0 to pieces − 1 for the shuffle below.
      datesAvailable[a] = a;

      TextMesh clockTime = options[a].GetComponentInChildren<TextMesh>();
      clockTime.text = hour.ToString("00") + ":" + min.ToString("00");

      hours[a] = hour;
      minutes[a] = min;
    }

    placementLogic.ClearBlocks();

    int cont = 0;
    int lineY = 24;

    // Clocks sit in one line at x 32 when pieces ≤ 2 × columns, otherwise in two lines. With 9
    // pieces and 3 columns, 9 > 6, so each line takes up to 9/2 + 1 = 5 clocks: five at x 26 and
    // four at x 38, at y 24, 12, 0, and so on.
    int[] linesX = new int[] { 26, 38 };
    if (pieces <= columns * 2) {
      linesX = new int[] { 32 };
    }

    for (int a = 0; a < linesX.Length; a++) {
      for (int b = 0; b < (pieces / linesX.Length + 1) && cont < pieces; cont++, b++) {
        Transform clock = (Transform) Instantiate(clockPrefab, new Vector3(linesX[a], lineY - b * 12, 0f), Quaternion.identity);
        clock.parent = anchor.transform;

        // The slot index is drawn at random without repeats, so clock number cont belongs in that
        // slot and the slot and clock order differ.
        int slot = GetNextDate();

        // The hour value carries the minute fraction: 3:30 gives 3.5.
        float angLarge = hours[slot];
        int angShort = minutes[slot];
        angLarge = angLarge + (angShort/60f);

        GameObject lr = CreateQuad("lRow" + cont, 8f, 0.9f, largeRow);
        lr.transform.position = new Vector3(clock.position.x, clock.position.y, -1f);
        lr.transform.parent = clock;
        // Quads start along +x, so +90 turns them to 12 and the negative term turns them
        // clockwise. At 15 minutes, −90 + 90 = 0 points to 3 o'clock.
        lr.transform.Rotate(0f, 0f, -360f * (angShort/60f) + 90f, Space.Self);
        GameObject sr = CreateQuad("sRow" + cont, 6f, 0.9f, shortRow);
        sr.transform.position = new Vector3(clock.position.x, clock.position.y, -2f);
        sr.transform.parent = clock;
        // For 3:30, −360 × 3.5/12 + 90 = −15 degrees, just past 3 o'clock.
        sr.transform.Rotate(0f, 0f, -360f * (angLarge/12f) + 90f, Space.Self);

        CMTitleMovement ti = (CMTitleMovement) clock.GetComponent(typeof(CMTitleMovement));
        ti.placementLogic = placementLogic;
        ti.miniGameManager = miniGameScreenInfo.miniGameManager;

        placementLogic.AddBlock(clock);
        ti.tileId = cont;
        ti.valueBlock = cont;

        prefabs[cont] = clock;
        // This links the shuffled slot to the clock drawn for it; ValidateGame compares against
        // it.
        grid[slot] = cont;
      }
    }

    // All slots start empty after the build.
    for (int a = 0; a < mapValues.Length; a++) {
      mapValues[a] = -1;
    }
  }

  private void ValidateGame () {
    int cont = 0;

    // A slot is correct only when it holds exactly the clock grid assigns to it; cont counts those
    // slots.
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

  private int GetNextDate () {
    // Picks a random element and rebuilds the pool without it: from [0, 1, 2] with random 1, it
    // returns 1 and leaves [0, 2].
    int random = Random.Range(0, datesAvailable.Length);

    int[] newArray = new int[datesAvailable.Length - 1];
    int cont = 0;
    for (int a = 0; a < datesAvailable.Length; a++) {
      if (a != random) {
        newArray[cont] = datesAvailable[a];
        cont++;
      }
    }
    int t = datesAvailable[random];
    datesAvailable = newArray;

    return t;
  }

  private int GetNextHour () {
    int random = Random.Range(0, hoursAvailable.Length);

    int[] newArray = new int[hoursAvailable.Length - 1];
    int cont = 0;
    for (int a = 0; a < hoursAvailable.Length; a++) {
      if (a != random) {
        newArray[cont] = hoursAvailable[a];
        cont++;
      }
    }
    int t = hoursAvailable[random];
    hoursAvailable = newArray;

    return t;
  }

  /// <summary>
  /// Builds the same centred rectangle as COLUtils.CreateQuad with MiddleCenter alignment and
  /// single UV repeats, without a collider.
  /// </summary>
  private GameObject CreateQuad(string name, float width, float height, Material material) {
    GameObject o = new GameObject(name);
    MeshFilter filter = (MeshFilter) o.AddComponent(typeof(MeshFilter));
    MeshRenderer renderer = (MeshRenderer) o.AddComponent(typeof(MeshRenderer));
    renderer.material = material;
    Mesh m = filter.mesh;
    m.vertices = new Vector3[] {
      new Vector3(-width/2f, -height/2f, 0),
      new Vector3(width/2f, -height/2f, 0),
      new Vector3(width/2f, height/2f, 0),
      new Vector3(-width/2f, height/2f, 0)
    };
    m.normals = new Vector3[] {
      -Vector3.forward,
      -Vector3.forward,
      -Vector3.forward,
      -Vector3.forward
    };
    m.uv = new Vector2[] {
      new Vector2(0, 0),
      new Vector2(1, 0),
      new Vector2(1, 1),
      new Vector2(0, 1)
    };
    m.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
    return o;
  }

}

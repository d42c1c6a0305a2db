/*
 * Runs a column-stacking fractions game. Every moveDownDelay seconds each of eight columns gets a
 * new random piece at its top, which pushes older pieces down. The player moves a pad under the
 * columns, grabs a column's bottom piece and drops it under another column. When a column's bottom
 * run of the same PieceDef reaches that def's count, the run vanishes and scores count points.
 * Game runs cover, play and results in order; each phase loops on state until Update or PlayUpdate
 * changes it from input or overflow. The results phase compares the score with levelPoints for the
 * stand's level and reports to the game manager before popping levels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FractionsExchange : MonoBehaviour {
    [System.Serializable]
    public class PieceDef
    {
        public int count;
        public int probabilityWeight;
        public int width;
        public int height;
        public Material material;
    }

    public class Piece
    {
        /// <summary>
        /// Index into pieceDefinitions.
        /// </summary>
        public int type;
        public GameObject gameObject;
        public PieceDef pieceDef;

        public Piece(int type, GameObject gameObject, PieceDef pieceDef)
        {
            this.type = type;
            this.gameObject = gameObject;
            this.pieceDef = pieceDef;
        }
    }

    /// <summary>
    /// pieces[0] sits at the top just under position and the last entry is the bottom; each piece
    /// hangs below the previous one by its height.
    /// </summary>
    public class PiecesColumn
    {
        public Vector3 position;
        public List<Piece> pieces = new List<Piece>();

        public PiecesColumn(Vector3 position)
        {
            this.position = position;
        }

        public int Size()
        {
            return pieces.Count;
        }

        /// <summary>
        /// An empty column reports 0, the same as pieceDefinitions[0], so its next top piece also
        /// excludes type 0.
        /// </summary>
        public int TopPieceType()
        {
            if (pieces.Count == 0) return 0;
            else return pieces[0].type;
        }

        public Vector3 GetBottom()
        {
            // Example: starting at y 240 with two pieces of height 20 gives a bottom at y 200.
            Vector3 p = position;
            foreach (Piece piece in pieces)
            {
                p -= Vector3.up * piece.pieceDef.height;
            }
            return p;
        }

        public void AddPieceTop(Piece piece)
        {
            // Existing pieces shift down by the new piece's height. The new one goes just below
            // position, and since quad pivots are bottom-left it spans up to position.
            Vector3 move = -Vector3.up * piece.pieceDef.height;
            foreach (Piece p in pieces)
            {
                p.gameObject.transform.position += move;
            }
            pieces.Insert(0, piece);
            piece.gameObject.transform.position = position + move;
        }

        public int AddPieceBottom(Piece piece)
        {
            int count = piece.pieceDef.count;
            int howMany = 1;
            // howMany counts the new piece plus the run of the same PieceDef, compared by
            // reference, at the current bottom.
            for (int index = pieces.Count - 1; index >= 0; index--)
            {
                if (pieces[index].pieceDef == piece.pieceDef)
                {
                    howMany++;
                }
                else
                {
                    break;
                }
            }
            // Example: count 3 with two matching pieces at the bottom gives howMany 3. Those two
            // are removed, the new piece is never added, and 3 is returned. With count 1 any
            // single drop cancels at once.
            if (howMany == count)
            {
                for (int n = 0; n < count - 1; n++)
                {
                    Piece p = RemovePieceBottom();
                    Destroy(p.gameObject);
                }
                Destroy(piece.gameObject);
                return count;
            }
            // Recomputes the bottom the same way GetBottom does, then hangs the new piece beneath
            // it.
            Vector3 position = this.position;
            foreach (Piece p in pieces)
            {
                position -= Vector3.up * p.pieceDef.height;
            }
            position -= Vector3.up * piece.pieceDef.height;
            piece.gameObject.transform.position = position;
            pieces.Add(piece);
            return 0;
        }

        public Piece RemovePieceBottom()
        {
            // An empty column yields null, which leaves the pad empty in PlayUpdate.
            if (pieces.Count == 0)
            {
                return null;
            }
            int last = pieces.Count - 1;
            Piece piece = pieces[last];
            pieces.RemoveAt(last);
            return piece;
        }
    }

    enum State
    {
        Cover,
        GameStart,
        Play,
        GameOver,
        Results,
        GoBack
    }

    /// <summary>
    /// Columns sit 40 apart, from x 0 to 280, with tops at y 240.
    /// </summary>
    const int COLUMNS_COUNT = 8;
    /// <summary>
    /// The pad's fixed y. lowerLimit adds padHeight to it: with padHeight 20 it is -220, and a
    /// column bottom below that ends play.
    /// </summary>
    const int PAD_VPOS = -240;
    public float moveDownDelay = 10;
    public int padWidth = 40;
    public int padHeight = 20;
    public float padMoveDelay = 0.15f;
    public int standIndex;
    public int destroyableId;
	
    public Camera mainCamera;
    public Camera coverCamera;
    public Camera resultsCamera;
    public GUIText coverText;
    public GUIText levelMessage;
    public GUIText instructionsText;
    public GUIText resultsMessage;
    public GUIText resultsText;

    public PieceDef[] pieceDefinitions;
    public Material padMaterial;
    public Material padColumnMaterial;

    public GUIText scoreDisplay;
    public int[] levelPoints;

    public AudioClip scoreSound;
    public AudioClip pieceSound;
    public AudioClip paddleSound;

    private GameObject pad;
    private Transform padTransform;
    private int padColumn;
    /// <summary>
    /// Seconds left before the pad may move again.
    /// </summary>
    private float padDelay = 0;
    /// <summary>
    /// The piece carried on the pad; null means the pad is empty.
    /// </summary>
    private Piece padPiece = null;
    /// <summary>
    /// One entry per weight unit. Example: weights 3 and 1 give [0,0,0,1], so a uniform pick
    /// chooses def 0 three times in four.
    /// </summary>
    private int[] pieceDistribution;
    private PiecesColumn[] columns = new PiecesColumn[COLUMNS_COUNT];
    private int score;
    private int lowerLimit;
    /// <summary>
    /// Starts at 0, so the first PlayUpdate fills every column at once.
    /// </summary>
    private float moveDownTime;
    /// <summary>
    /// Set on the first results frame with no fresh key press, so a press carried over from play
    /// cannot skip the results.
    /// </summary>
    private bool hasReleasedKey = false;
    private State state;
    private GameManager gameManager;

    public void Awake()
    {
        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager lm = levelManager.GetComponent<LevelManager>();
        gameManager = lm.GetGameManager();
    }
	
	public void Start () {
        // OnDestroy reverses this with MustReturnToGameState.
        gameManager.SetMiniGameState();

        //build the distribution array;
        int total = 0;
        // First sum the weights to size the array, then write each def index weight-many times in
        // order.
        for (int i = 0; i < pieceDefinitions.Length; ++i)
        {
            total += pieceDefinitions[i].probabilityWeight;
        }
        pieceDistribution = new int[total];
        int index = 0;
        for (int i = 0; i < pieceDefinitions.Length; ++i)
        {
            int count = pieceDefinitions[i].probabilityWeight;
            for (int n = 0; n < count; ++n)
            {
                pieceDistribution[index++] = i;
            }
        }
		
		StartCoroutine(Game ());
	}

    public void OnDestroy()
    {
        gameManager.MustReturnToGameState();
    }
	
	public IEnumerator  Game ()
	{
        score = 0;
        UpdateScoreDisplay();

        // Each phase finishes before the next starts, because the outer coroutine yields on the
        // inner one.
        yield return StartCoroutine(ShowCover());
        yield return StartCoroutine(PlayGame());
        yield return StartCoroutine(ShowResults());
    }
	
	private IEnumerator ShowCover()
	{
        coverText.enabled = true;
        levelMessage.enabled = true;
        instructionsText.enabled = false;
        resultsMessage.enabled = false;
        resultsText.enabled = false;

        MiniGameStand gameStand = gameManager.miniGameStands[standIndex];
        // playerLevel 0 means this game is not won yet; higher levels index the next threshold in
        // levelPoints, and past the end no threshold is shown.
        if (gameStand.playerLevel == 0)
        {
            levelMessage.text = "Necesitas llegar a " + levelPoints[0] + " puntos para llevarte este juego";
        }
        else if (gameStand.playerLevel < levelPoints.Length)
        {
            levelMessage.text = "Necesitas llegar a " + levelPoints[gameStand.playerLevel] + " puntos para subir\ntu nivel  de experiencia en videojuegos";
        }
        else
        {
            levelMessage.text = string.Empty;
        }

        mainCamera.enabled = false;
        coverCamera.enabled = true;
        resultsCamera.enabled = false;

        state = State.Cover;
        // Ends when Update sees a key other than Escape and sets GameStart.
        while (state == State.Cover)
        {
            yield return null;
		}
	}
	
	IEnumerator  PlayGame ()
	{
        coverText.enabled = false;
        levelMessage.enabled = false;
        instructionsText.enabled = true;
        resultsMessage.enabled = false;
        resultsText.enabled = false;

        mainCamera.enabled = true;
        coverCamera.enabled = false;
        resultsCamera.enabled = false;

        //Create columns
        float pos = 0;
        for (int i = 0; i < COLUMNS_COUNT; ++i)
        {
            columns[i] = new PiecesColumn(new Vector3(pos, 240, 0));
            pos += 40;
        }

        lowerLimit = PAD_VPOS + padHeight;

        //Create the pad
        pad = CreateQuad("Pad", padWidth, padHeight, padMaterial);
        padTransform = pad.transform;
        // The pad starts under column 4.
        MovePadToColumn(COLUMNS_COUNT / 2);

        //pad in between
        GameObject columnPlane = CreateQuad("PadColumn", padWidth, 480, padColumnMaterial);
        // The column plane sits 0.1 behind the pad and is parented to it, so it follows every pad
        // move.
        columnPlane.transform.position = padTransform.position + Vector3.forward * 0.1f;
        columnPlane.transform.parent = padTransform;

        state = State.Play;
        // Ends when PlayUpdate finds a column overflowing and sets GameOver.
        while (state == State.Play)
        {
            yield return null;
        }

        Debug.Log("Finished");
    }
	
    IEnumerator ShowResults()
    {
        //waits a little to clean Play before detecting click or key pressed
        while (Input.anyKeyDown) {
            yield return null;
        }

        bool popAllLevels = false;
        int changed = 0;

        MiniGameStand gameStand = gameManager.miniGameStands[standIndex];
        if (gameStand.playerLevel == 0)
        {
            // Reaching the first threshold wins the game itself: level becomes 1, destroyableId is
            // reported and every level is popped on exit.
            if (score >= levelPoints[0])
            {
                gameStand.playerLevel = 1;
                gameManager.AddAvatarExperience(1);
                gameManager.Destroyed(destroyableId);
                popAllLevels = true;
                changed = 1;
                gameManager.GameOverWon();
                resultsMessage.text = "¡Conseguiste los " + levelPoints[0] + "  puntos que necesitabas!\n\n " + "Ahora ya va a estar este juego junto al portal";
            }
            else
            {
                gameManager.GameOverLost();
                resultsMessage.text = "No lograste conseguir los " + levelPoints[0] + " puntos que\nnecesitabas para llevarte este juego";
            }

        }
        else if (gameStand.playerLevel < levelPoints.Length)
        {

            if (score >= levelPoints[gameStand.playerLevel])
            {
                changed = 1;
                gameManager.GameOverWon();
                resultsMessage.text = "¡Conseguiste los " + levelPoints[gameStand.playerLevel] + " puntos que necesitabas para\nsubir tu nivel  de experiencia en videojuegos!";
                // Incremented after the message is built, so the text shows the threshold just
                // reached.
                gameStand.playerLevel++;
                gameManager.AddAvatarExperience(1);
            }
            else
            {
                gameManager.GameOverLost();
                resultsMessage.text = "No conseguiste los " + levelPoints[gameStand.playerLevel] + " puntos que necesitabas para\nsubir tu nivel  de experiencia en videojuegos";
            }
        }
        else
        {
            // At the top level there is no threshold, so no win or loss is recorded.
            gameManager.GameOver();
            resultsMessage.text = string.Empty;
        }

        coverText.enabled = false;
        levelMessage.enabled = false;
        instructionsText.enabled = false;
        resultsMessage.enabled = true;
        resultsText.enabled = true;

        mainCamera.enabled = false;
        coverCamera.enabled = false;
        resultsCamera.enabled = true;
		
		// Calls the GameEnded JavaScript function in the hosting web page with the id, scene,
		// score, level and whether the level changed.
		Application.ExternalCall("GameEnded",gameManager.GetID(),Application.loadedLevel,score,gameStand.playerLevel,changed);

        state = State.Results;
        // Ends when Update sets GoBack.
        while (state == State.Results)
        {
            yield return null;
        }

        // Only a first win pops all levels; every other outcome pops one.
        if (popAllLevels)
        {
            gameManager.PopAllLevels();
        }
        else
        {
            gameManager.PopLevel();
        }
    }

    public void Update()
    {
        // All input and play stop while the mini game is disabled.
        if (gameManager.miniGameEnabled == false) return;

        switch (state)
        {
            case State.Cover:
                // Escape is excluded, so any other key starts play.
                if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown)
                {   //any key except escape to start the game
                    state = State.GameStart;
                }
                break;
            case State.Play:
                PlayUpdate();
                break;
            case State.Results:
                // Until one frame passes with no new key press, a key press here is ignored.
                if (!hasReleasedKey && Input.anyKeyDown)
                {   //waits the first released key to go back
                    return;
                }
                hasReleasedKey = true;
                if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown)
                {   //any key except escape to go back
                    state = State.GoBack;
                }
                break;
        }
    }

    private void PlayUpdate()
    {
        if (padDelay > 0)
        {
            padDelay -= Time.deltaTime;
        }

        if (padDelay <= 0)
        {

            // Raw axis without smoothing; holding a direction moves one column every padMoveDelay
            // seconds.
            float horiz = Input.GetAxisRaw("Horizontal");
            if (horiz < 0)
            {
                if (padColumn > 0)
                {
                    audio.clip = paddleSound;
                    audio.Play();

                    MovePadToColumn(padColumn - 1);
                    padDelay = padMoveDelay;
                }
            }
            else if (horiz > 0)
            {
                if (padColumn < COLUMNS_COUNT - 1)
                {
                    audio.clip = paddleSound;
                    audio.Play();

                    MovePadToColumn(padColumn + 1);
                    padDelay = padMoveDelay;
                }
            }
        }

        if (Input.GetButtonDown("Jump"))
        {
            audio.clip = pieceSound;
            audio.Play();

            if (padPiece != null)
            {
                // Dropping returns count points on a cancel and 0 otherwise.
                int points = columns[padColumn].AddPieceBottom(padPiece);
                score += points;
                UpdateScoreDisplay();
                padPiece = null;

                if (points != 0)
                {
                    // Flashes a marker under the column's new bottom after the run is removed.
                    StartCoroutine(ShowUnit(columns[padColumn].GetBottom()));
                }
            }
            else
            {
                // Grabbing takes the bottom piece and sets it on top of the pad.
                padPiece = columns[padColumn].RemovePieceBottom();
                if (padPiece != null)
                {
                    padPiece.gameObject.transform.position = padTransform.position + Vector3.up * padHeight;
                }
            }
        }

        moveDownTime -= Time.deltaTime;
        if (moveDownTime <= 0)
        {
            for (int i = 0; i < COLUMNS_COUNT; ++i)
            {
                // Each new top piece differs in type from the current top piece of its column.
                int type = columns[i].TopPieceType();
                columns[i].AddPieceTop(CreateRandomPieceDifferentTo(type));
            }

            moveDownTime = moveDownDelay;
        }

        for (int i = 0; i < COLUMNS_COUNT; ++i)
        {
            // One overflowing column ends play.
            if (columns[i].GetBottom().y < lowerLimit)
            {
                state = State.GameOver;
                break;
            }
        }
    }

    private IEnumerator ShowUnit(Vector3 position)
	{
        // Played at the origin at this object's audio volume.
        AudioSource.PlayClipAtPoint(scoreSound, Vector3.zero, audio.volume);
        Piece piece = CreatePiece(0);
        // Shows a pieceDefinitions[0] piece just under the given point for half a second.
        piece.gameObject.transform.position = position - Vector3.up * piece.pieceDef.height;
		yield return new WaitForSeconds(0.5f);
        Destroy(piece.gameObject);
	}
	
	void UpdateScoreDisplay()
	{
        // The format pads to four digits, so 37 shows as 0037.
        scoreDisplay.text = "Puntos: " + score.ToString("0000");
	}

    private void MovePadToColumn(int col)
    {
        // The pad takes the column's x and the fixed pad y, and a carried piece moves with it.
        Vector3 position = columns[col].position;
        position.y = PAD_VPOS;
        padTransform.position = position;
        padColumn = col;

        if (padPiece != null)
        {
            padPiece.gameObject.transform.position = padTransform.position + Vector3.up * padHeight;
        }
    }

    private Piece CreateRandomPieceDifferentTo(int type)
    {
        int kind = type;
        // Redraws from the weighted array until the kind differs from type.
        while (kind == type)
        {
            kind = pieceDistribution[Random.Range(0, pieceDistribution.Length)];
        }
        return CreatePiece(kind);
    }

    private Piece CreatePiece(int type)
    {
        PieceDef pieceDef = pieceDefinitions[type];
        // Named from the 1-based type, so type 1 is named "1/2".
        GameObject gameObject = CreateQuad("1/" + (type + 1), pieceDef.width, pieceDef.height, pieceDef.material);
        return new Piece(type, gameObject, pieceDef);
    }

    private GameObject CreateQuad(string name, float width, float height, Material material)
    {
        GameObject gameObject = new GameObject(name);
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = material;

        Mesh mesh = meshFilter.mesh;
        // A width x height quad with its pivot at the bottom-left corner.
        mesh.vertices = new Vector3[] {
			new Vector3(0, 0, 0),
			new Vector3(width, 0, 0),
			new Vector3(width, height, 0),
			new Vector3(0, height, 0)
		};
        mesh.normals = new Vector3[] {
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward
		};
        mesh.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(1, 0),
			new Vector2(1, 1),
			new Vector2(0, 1)
		};
        // Two triangles wound clockwise as seen from negative z, so the quad faces a camera
        // looking along +z.
        mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
        return gameObject;
    }
}

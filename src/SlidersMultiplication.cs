using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Mini-juego de multiplicación de rectángulos.
/// </summary>
/// <remarks>
/// Los dibujos no tienen nada rectangular. Son solamente puntos de referencia
/// de la esquina superior-izquierda del rectángulo que se está creando.
/// </remarks>
public class SlidersMultiplication : MonoBehaviour {
    /// <summary>
    /// Duración del mini-juego.
    /// </summary>
    public int timeLimit = 30;

    /// <summary>
    /// Pausa luego de terminar un desafío, antes de cambiar al siguiente.
    /// </summary>
    public float finishedChallengePauseTime = 0.5f;
    
    /// <summary>
    /// Pausa antes de ocultar el mensaje de tiempo extra.
    /// </summary>
    public float messagePauseTime = 2f;

    /// <summary>
    /// <para>Tamaño del cuadrado (unidades de Unity), lado de las celdas del
    /// tablero.</para>
    /// </summary>
    public float squareSize = 36f;

    /// <summary>
    /// <para>Tamaño del cuadrado (unidades de Unity), marco que indica la
    /// celda actual, en cada eje.</para>
    /// <para>Es un poco mayor que <cref>squareSize</cref>, así no tapa a
    /// los números de las filas y columnas.</para>
    /// </summary>
    public float frameSize = 42.26f;

    /// <summary>
    /// Espaciado entre los objetivos a la derecha del tablero, en unidades de
    /// Unity.
    /// </summary>
    public float targetsSpacing = 15f;
    
    /// <summary>
    /// Tamaño del tablero actual (cantidad de filas y columnas).
    /// </summary>
    [System.NonSerialized]
    public int boardSize;

    /// <summary>
    /// <para>Información sobre los desafíos del miniJuego.</para>
    /// <para>Definida en el Editor.</para>
    /// </summary>
    public SMChallenge[] challenges;
    
    /// <summary>
    /// <para>Prefab del número.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public GameObject numberPrefab;

    /// <summary>
    /// <para>Prefab de la esfera.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public GameObject spherePrefab;

    /// <summary>
    /// <para>Prefab del texto que muestra el área.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public GameObject areaPrefab;

    /// <summary>
    /// <para>Prefab del recuadro de fila/columna deshabilitada.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public GameObject disabledPrefab;

    /// <summary>
    /// <para>Prefab del recuadro donde arrastrar los rectángulos.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public GameObject targetPrefab;

    /// <summary>
    /// <para>Material de las celdas del tablero.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public Material squareMaterial;

    /// <summary>
    /// <para>Material del marco que indica la celda actual.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public Material frameMaterial;

    /// <summary>
    /// <para>Material del rectángulo que se está armando, válido.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public Material goodSquareMaterial;

    /// <summary>
    /// <para>Material del rectángulo que se está armando, no válido.</para>
    /// <para>Definido en el Editor.</para>
    /// </summary>
    public Material badSquareMaterial;

    /// <summary>
    /// <para>Ubicación del tablero.</para>
    /// <para>Se obtienen de un GameObject vacío creado en el Editor,
    /// así de forma gráfica se puede ubicar el tablero.</para>
    /// </summary>
    public Transform boardLocation;
    
    /// <summary>
    /// <para>Ubicación de los recuadros de áreas objetivo.</para>
    /// <para>Se obtienen de un GameObject vacío creado en el Editor,
    /// así de forma gráfica se pueden ubicar.</para>
    /// </summary>
    public Transform targetsLocation;

    // --------- Usados por Start Game Logic  -----------
    
    /// <summary>
    /// Info estándar de mini-juegos.
    /// </summary>
    private MiniGameScreenInfo miniGameScreenInfo;
    
    /// <summary>
    /// Gestor del juego.
    /// </summary>
    private GameManager gameManager;
    
    // --------- Usados por los GameObject creados  -----------
    
    /// <summary>
    /// Posición absoluta del tablero.
    /// </summary>
    private Transform boardTransform;
    
    /// <summary>
    /// Posición absoluta del hFrame.
    /// </summary>
    private Transform hFrameTransform;
    
    /// <summary>
    /// Posición absoluta del vFrame.
    /// </summary>
    private Transform vFrameTransform;
    
    /// <summary>
    /// GameObject del rectángulo actual.
    /// </summary>
    private GameObject rectangle;

    /// <summary>
    /// Mesh text para mostrar el área del rectángulo.
    /// </summary>
    private TextMesh area;

    // --------- Estado del tablero  -----------

    /// <summary>
    /// Lista de columnas deshabilitadas en el tablero actual.
    /// </summary>
    private HashSet<int> disabledCols;

    /// <summary>
    /// Lista de filas deshabilitadas en el tablero actual.
    /// </summary>
    private HashSet<int> disabledRows;

    // --------- Para cada desafío ---------
    
    /// <summary>
    /// Desafío actual, para no repetir.
    /// </summary>
    private SMChallenge currentChallenge;
    
    /// <summary>
    /// Objetos actualmente usados por el juego.
    /// </summary>
    private GameObject tmpObjects;
    
    /// <summary>
    /// Valores generados aleatoriamente de la cantidad de targets necesarios.
    /// Tiene en posiciones [0..n-1] cada uno de los valores.
    /// </summary>
    private int[] targetValues;

    /// <summary>
    /// Cada uno de los targets.
    /// </summary>
    private SMTarget[] targets;
    
    /// <summary>
    /// Cantidad actual de targets incompletos.
    /// </summary>
    private int targetCount;

    /// <summary>
    /// Fila seleccionada actualmente, entre 0 y tamaño del tablero.
    /// </summary>
    private int currentRow;

    /// <summary>
    /// Columna seleccionada actualmente, entre 0 y tamaño del tablero.
    /// </summary>
    private int currentCol;
    
    /// <summary>
    /// Matriz de tamaño máximo, conteniendo la cantidad de apariciones de
    /// cada fila en los rectángulos correctos. [0..tamMax-1]
    /// </summary>
    private int[] rowCounts;
    
    /// <summary>
    /// Matriz de tamaño máximo, conteniendo la cantidad de apariciones de
    /// cada columna en los rectángulos correctos. [0..tamMax-1]
    /// </summary>
    private int[] colCounts;
    
    /// <summary>
    /// Suma de todos los elementos de a matrices rowCounts y colCounts.
    /// </summary>
    private int rowscolsTotal;
    
    /// <summary>
    /// Estado actual del miniJuego.
    /// </summary>
    private State state;

    private enum State {
        Playing, FinishedChallenge
    }
    
    // ----------- Funciones de Unity  -----------------

    public void Awake() {
        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager script = levelManager.GetComponent<LevelManager>();
        gameManager = script.GetGameManager();
    }

    void Start() {
        miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
        miniGameScreenInfo.timeOver =  TimeOver;

        // Index 0 stays unused. Rows and columns run from 1 to 10, so boards larger than 10 would
        // index past the end.
        rowCounts = new int[11];
        colCounts = new int[11];
        
        StartCoroutine(Game());
    }

    IEnumerator Game() {
        miniGameScreenInfo.InitTimer(timeLimit);
        miniGameScreenInfo.ResetScore();

        int idx = 0;
        while (true) {
            currentChallenge = challenges[idx];
            for (int i = 0; i < currentChallenge.repeats; i++) {
                // The message is defined before the round because it is only shown after the round
                // is completed.
                miniGameScreenInfo.DefineMessage(
                    "\n¡Ganaste " + currentChallenge.extraTime
                    + " segundos de tiempo extra!");
                
                // Every object of the round hangs under this object, so destroying it clears the
                // board, targets, frames and rectangle at once.
                tmpObjects = new GameObject("tmpObjects");
                SetupDisabled();
                CreateBoard(currentChallenge.boardSize);
                CreateTargets(currentChallenge.targetCount);

                miniGameScreenInfo.StartTimer();
                state = State.Playing;
                while(state == State.Playing) {
                    yield return null;
                }
                miniGameScreenInfo.StopTimer();

                // The pause lets the last checkmark be seen before the board disappears.
                yield return new WaitForSeconds(finishedChallengePauseTime);
                Destroy(tmpObjects);
                
                miniGameScreenInfo.ShowMessage();
                // Extra time is only added after a completed round, never when time runs out.
                miniGameScreenInfo.IncTimeLeft(currentChallenge.extraTime);
                yield return new WaitForSeconds(messagePauseTime);
                miniGameScreenInfo.HideMessage();
            }
            idx++;
            // Once all challenges are used, the last one repeats until time runs out.
            if (idx == challenges.Length) {
                idx--;
            }
        }
    }
    
    void Update() {
        if (!gameManager.miniGameEnabled) {
            return;
        }
    }

    /// <summary>
    /// Llamado desde el miniGameScreenInfo cuando se acaba el tiempo.
    /// </summary>
    /// <remarks>
    /// Cuando éste llamado retorna, el miniGameScreenInfo ya harán su cierre.
    /// </remarks>
    public void TimeOver() {
        // This removes the board even in the middle of a round. The Game coroutine stays stuck
        // waiting while state is Playing.
        Destroy(tmpObjects);
        miniGameScreenInfo.Finish();
    }


    /// <summary>
    /// Crea aleatoriamente los rows y cols deshabilitados en el juego actual.
    /// </summary>
    private void SetupDisabled() {
        disabledCols = new HashSet<int>();
        disabledRows = new HashSet<int>();
        
        // Before any correct rectangle there are no weights, so the first round has nothing
        // disabled.
        if (rowscolsTotal == 0) {
            return;
        }
        for (int i = 0; i < currentChallenge.disabledCount; i++) {
            // Busco una fila o columna aleatoria al azar.
            int rnd = Random.Range(0, rowscolsTotal);
            int acum = 0;
            // This is a weighted pick. Columns that appeared more often in correct rectangles are
            // more likely to be disabled. For example, with colCounts[3]=2, colCounts[5]=1 and a
            // total of 3, rnd 0 and 1 stop at column 3 and rnd 2 at column 5.
            for (int idx = 1; idx <= 10; idx++) {
                acum += colCounts[idx];
                if (acum > rnd) {
                    // The HashSet drops repeated picks, so disabledCount is an upper bound, not an
                    // exact count.
                    disabledCols.Add(idx);
                    break;
                }
            }
        }

        for (int i = 0; i < currentChallenge.disabledCount; i++) {
            // Ídem para rows.
            int rnd = Random.Range(0, rowscolsTotal);
            int acum = 0;
            for (int idx = 1; idx <= 10; idx++) {
                acum += rowCounts[idx];
                if (acum > rnd) {
                    disabledRows.Add(idx);
                    break;
                }
            }
        }
        
    }
    
    /// <summary>
    /// Creates the game board, consisting of the squares, the number rows and
    /// columns and the frame that moves with the square.
    /// </summary>
    /// <returns>The created board GameObject.</returns>
    /// <param name="size">Amount of squares per side.</param>
    private GameObject CreateBoard(int size) {
        boardSize = size;
        
        GameObject board = new GameObject("Board");
        boardTransform = board.transform;
        boardTransform.parent = tmpObjects.transform;
        boardTransform.position = boardLocation.position;
        
        GameObject squares = CreateQuad("Squares", squareMaterial,
                                        squareSize * size,
                                        squareSize * size,
                                        size, size);
        squares.transform.parent = boardTransform;
        squares.transform.localPosition = Vector3.zero;

        // Creo los numeros del 1 al tamaño del tablero
        GameObject number = CreateNumber("X");
        number.transform.parent = boardTransform;
        // The "X" label sits one square up and one square left of the board's top-left corner, at
        // the crossing of the label row and column.
        number.transform.localPosition = new Vector3(
            -squareSize * ((size / 2f) + 0.5f),
            squareSize * ((size / 2f) + 0.5f), 0);

        for (int i = 0; i < size; i++) {
            // Columnas
            number = CreateNumber((i + 1).ToString());
            number.transform.parent = boardTransform;
            // This puts the centre of column i in the label row above the board. With size 4 and i
            // 0 the x is -1.5 squares, which is the middle of the first column.
            number.transform.localPosition = new Vector3(
                -squareSize * (size / 2f - 0.5f - i),
                squareSize * (size / 2f + 0.5f), 0);
            
            number = CreateNumber((i + 1).ToString());
            number.transform.parent = boardTransform;
            number.transform.localPosition = new Vector3(
                -squareSize * (size / 2f + 0.5f),
                squareSize * (size / 2f - 0.5f - i), 0);

            // Creo los cuadros en aquellos lugares no seleccionables.
            if (disabledCols.Contains(i + 1)) {
                GameObject disabled = Instantiate(disabledPrefab, Vector3.zero,
                                                  Quaternion.identity) as GameObject;
                disabled.transform.parent = boardTransform;
                disabled.transform.localPosition = new Vector3(
                    -squareSize * (size / 2f - 0.5f - i),
                    squareSize * (size / 2f + 0.5f), -0.1f);
            }
            if (disabledRows.Contains(i + 1)) {
                GameObject disabled = Instantiate(disabledPrefab, Vector3.zero,
                                                  Quaternion.identity) as GameObject;
                disabled.transform.parent = boardTransform;
                disabled.transform.localPosition = new Vector3(
                    -squareSize * (size / 2f + 0.5f),
                    squareSize * (size / 2f - 0.5f - i), -0.1f);
            }
        }
        GameObject hFrame = CreateQuad("hFrame", frameMaterial, frameSize,
                                       frameSize, 1, 1);
        hFrameTransform = hFrame.transform;
        hFrameTransform.parent = boardTransform;

        GameObject vFrame = CreateQuad("vFrame", frameMaterial, frameSize,
                                       frameSize, 1, 1);
        vFrameTransform = vFrame.transform;
        vFrameTransform.parent = boardTransform;
        
        GameObject areaGo = Instantiate(areaPrefab, Vector3.zero,
                                        Quaternion.identity) as GameObject;
        areaGo.transform.parent = boardTransform;
        area = areaGo.GetComponent<TextMesh>();
        
        GameObject sphereGo = Instantiate(spherePrefab, Vector3.zero,
                                          Quaternion.identity) as GameObject;
        sphereGo.transform.parent = boardTransform;
        // The sphere starts at the smallest rectangle position.
        sphereGo.transform.position = new Vector3(SphereMinX(), SphereMaxY(),
                                                  0);
        SMSphere sphere = sphereGo.GetComponent<SMSphere>();
        // SMSphere calls back into this object, through SphereMoved, SphereReleased and the bounds
        // methods.
        sphere.SetSlidersMultiplication(this);

        return board;
    }

    /// <summary>
    /// Creates the left targets that you have to build with the sphere.
    /// </summary>
    /// <param name="n">Amount of targets.</param>
    private void CreateTargets(int n) {
        targetValues = new int[n];
        for (int i = 0; i < n; i++) {
            // Creo un producto aleatorio que no esté ya en targetValues.
            bool ok = false;
            // The loop only ends when n distinct products other than 1 can be formed from enabled
            // rows and columns. Challenge settings must allow that.
            while (!ok) {
                // fila
                int v1 = Random.Range(1, boardSize + 1);
                if (disabledRows.Contains(v1)) {
                    continue;
                }
                
                // columna
                int v2 = Random.Range(1, boardSize + 1);
                if (disabledCols.Contains(v2)) {
                    continue;
                }
                targetValues[i] = v1 * v2;
                
                // No es posible un objetivo de producto 1
                // La forma mínima siempre es formada por la
                // primera fila y la primera columna que no
                // están deshabilidadas, y por lo tanto daría
                // posición de rnd = 0.
                if (targetValues[i] == 1) {
                    continue;
                }
                
                // Me aseguro de que no haya sido creado ya.
                ok = true;
                // Target values are unique, so a released rectangle can match at most one target.
                for (int j = 0; j < i; j++) {
                    if (targetValues[i] == targetValues[j]) {
                        ok = false;
                        break;
                    }
                }
            }
        }
        
        targets = new SMTarget[n];
        Vector3 pos = targetsLocation.position;
        for (int i = 0; i < n; i++) {
            GameObject go = Instantiate(targetPrefab, pos,
                                        Quaternion.identity) as GameObject;
            // Parenting under the board ties the targets to tmpObjects, so they are destroyed with
            // the round.
            go.transform.parent = boardTransform;
            
            targets[i] = go.GetComponent<SMTarget>();
            targets[i].number.text = targetValues[i].ToString();

            // Targets are stacked downward from targetsLocation.
            pos -= Vector3.up * targetsSpacing;
        }
        targetCount = n;
    }

    /// <summary>
    /// Called from SMSphere when the player releases the mouse button.
    /// </summary>
    public void SphereReleased() {
        int product = currentRow * currentCol;
        if (disabledCols.Contains(currentCol) ||
            disabledRows.Contains(currentRow)) {
            miniGameScreenInfo.PlayErrorSound();
            return;
        }
        
        for (int i = 0; i < targetValues.Length; i++) {
            if (product != targetValues[i]) {
                continue;
            }
            // An already checked target gives no points and does not change the weights for
            // disabled rows and columns.
            if (!targets[i].checkmark.enabled) {
                targets[i].checkmark.enabled = true;
                targetCount--;
                
                // These counts feed SetupDisabled for later rounds, making repeated rows and
                // columns likelier to be disabled.
                rowCounts[currentRow]++;
                colCounts[currentCol]++;
                rowscolsTotal++;
                
                miniGameScreenInfo.IncScore(currentChallenge.rectanglePoints);
                break;
            }
        }
        // This is the only place that ends a round, which lets the coroutine in Game continue.
        if (targetCount == 0) {
            state = State.FinishedChallenge;
        }
    }
    
    /// <summary>
    /// Determines whether the sphere can be moved by the player.
    /// </summary>
    /// <returns><c>true</c> if the sphere enabled; otherwise, <c>false</c>.</returns>
    public bool SphereEnabled() {
        // This blocks dragging during the pause between rounds.
        return state == State.Playing;
    }

    /// <summary>
    /// Gets the minimum position it's forbidden to go in X.
    /// </summary>
    public float SphereMinX() {
        return boardTransform.position.x - squareSize * (boardSize / 2f - 1);
    }

    /// <summary>
    /// Gets the maximum position it's forbidden to go in X.
    /// </summary>
    public float SphereMaxX() {
        return boardTransform.position.x + squareSize * (boardSize / 2f);
    }

    /// <summary>
    /// Gets the minimum position it's forbidden to go in Y.
    /// </summary>
    public float SphereMinY() {
        return boardTransform.position.y - squareSize * (boardSize / 2f);
    }
    
    /// <summary>
    /// Gets the maximum position it's forbidden to go in Y.
    /// </summary>
    public float SphereMaxY() {
        // This is one square below the top edge, so the smallest rectangle is 1x1.
        return boardTransform.position.y + squareSize * (boardSize / 2f - 1);
    }
    
    /// <summary>
    /// Helper function to snap a position to the board's grid.
    /// </summary>
    public Vector3 NearestOnGrid(Vector3 p) {
        float xx = p.x - SphereMinX();
        float yy = p.y - SphereMinY();

        xx = Mathf.Round(xx / squareSize) * squareSize;
        yy = Mathf.Round(yy / squareSize) * squareSize;

        return new Vector3(SphereMinX() + xx, SphereMinY() + yy, 0);
    }

    /// <summary>
    /// Destroys current selection rectangle and creates a new one for the
    /// current position grid.
    /// </summary>
    /// <param name="p">Position of the sphere.</param>
    public void SphereMoved(Vector3 p) {
        // Calculate current position of the sphere in the grid
        float xx = p.x - SphereMinX();
        float yy = p.y - SphereMinY();
        
        // Rounding snaps to the nearest grid line, the same way NearestOnGrid does.
        int col = (int)Mathf.Round(xx / squareSize);
        int row = (int)Mathf.Round(yy / squareSize);
        
        xx = col * squareSize;
        yy = row * squareSize;
        
        // Move frame
        hFrameTransform.position =
            new Vector3(SphereMinX() + xx - squareSize / 2, SphereMaxY()
                        + squareSize * 1.5f, -0.2f);
        vFrameTransform.position =
            new Vector3(SphereMinX() - squareSize * 1.5f,
                        SphereMinY() + yy + squareSize / 2, -0.2f);

        // Destroy previous rectangle.
        if (rectangle) {
            Destroy(rectangle);
        }
        
        // Row and col are calculated counting from 0, convert them to the
        // rectangle's size in squares.
        col = col + 1;
        // Grid row 0 is the bottom, so it is flipped to count rows from the top. With boardSize 5,
        // the sphere at its start (SphereMinX, SphereMaxY) gives col 0 becoming 1 and row 4
        // becoming 1, which is a 1x1 rectangle.
        row = boardSize - row;
        
        xx = col * squareSize;
        yy = row * squareSize;
        
        Material mat = goodSquareMaterial;
        // A rectangle touching a disabled row or column is shown in the bad material.
        // SphereReleased rejects it with the same test.
        if (disabledCols.Contains(col) || disabledRows.Contains(row)) {
            mat = badSquareMaterial;
        }
        rectangle = CreateQuad("Rectangle", mat, xx, yy, col, row);
        rectangle.transform.parent = boardTransform;
        // This centres the rectangle so its upper-left corner stays at the board's upper-left
        // corner while it grows right and down.
        rectangle.transform.position = new Vector3(
            SphereMinX() + xx / 2 - squareSize,
            SphereMaxY() - yy / 2 + squareSize, -0.1f);
        
        // Show area
        area.text = (col * row).ToString();
        // Pulled slightly toward the camera so the text is not hidden by the rectangle.
        area.transform.position = rectangle.transform.position -
            (Vector3.forward * 0.05f);
        
        currentRow = row;
        currentCol = col;
    }

    /// <summary>
    /// Creates a number.
    /// </summary>
    /// <returns>The created number.</returns>
    /// <param name="label">Label.</param>
    public GameObject CreateNumber(string label) {
        GameObject go = Instantiate(numberPrefab, Vector3.zero,
                                     Quaternion.identity) as GameObject;
        TextMesh label3D = go.GetComponent<TextMesh>();
        label3D.text = label;
        
        return go;
    }

    /// <summary>
    /// Creates a quad.
    /// </summary>
    /// <returns>The quad GameObject.</returns>
    /// <param name="name">Name for the quad GameObject.</param>
    /// <param name="material">The material for the quad.</param>
    /// <param name="width">Width of the quad box.</param>
    /// <param name="height">Height of the quad box.</param>
    /// <param name="u">How many copies of the material to put horizontally.</param>
    /// <param name="v">How many copies of the material to put vertically.</param>
    GameObject CreateQuad(string name, Material material,
                          float width, float height, float u, float v)
    {
        // Create entity.
        GameObject quad = new GameObject(name);
        
        // Create object.
        MeshFilter filter = quad.AddComponent<MeshFilter>();
        MeshRenderer renderer = quad.AddComponent<MeshRenderer>();
        
        renderer.material = material;
        
        // Reading filter.mesh creates a mesh instance owned by this quad.
        Mesh mesh = filter.mesh;
        
        mesh.vertices = new Vector3[] {
            new Vector3(-width / 2, -height / 2, 0),
            new Vector3(width / 2, -height / 2, 0),
            new Vector3(width / 2, height / 2, 0),
            new Vector3(-width / 2, height / 2, 0),
        };
        
        // The normals face -z, toward a camera looking along +z, which matches the triangle
        // winding below.
        mesh.normals = new Vector3[] {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
        };
        
        // UVs above 1 repeat the material u by v times, one copy per cell, when the texture wraps.
        mesh.uv = new Vector2[] {
            new Vector2(0, 0),
            new Vector2(u, 0),
            new Vector2(u, v),
            new Vector2(0, v),
        };
        
        // This winding makes the front face point toward -z. The opposite order would be culled.
        mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
        
        return quad;
    }
}

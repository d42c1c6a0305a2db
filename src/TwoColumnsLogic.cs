using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalterio;

/// <summary>
/// One challenge configuration as set in the inspector; which fields are read depends on
/// challengeType.
/// </summary>
[System.Serializable]
public class TCChallenge {
    public TCChallengeType challengeType;
    public string[] sizeOptions; // eg, string[] with values: { "1", "1/2", "3/2" }
    public int biggestDenominator; // eg, 7 (use in combination with OneAndSingleDenominator or OneWithTwoDenominators)
    public int maxFactor; // eg, 5 = Expand a fraction by a factor of 2, 3, 4 or 5 (use in combination with Proportions or ProportionsWithOne)
    public int biggestDummyDenominator; // eg, 12
    public int extraTime;
};

/**
TwoColumnsLogic

Controls the logic for the 'Two Columns' Game.

In the game a fraction size is defined by a column (unit bar), which must be filled at the challenge end with pieces (fraction bars) of particular sizes (exclusively unit fractions), which are given randomly to the child. While the child picks the pieces from a random position, the task is to place them correctly at the ćolumn.
*/
public class TwoColumnsLogic : MonoBehaviour {
    public TCChallenge[] challenges;
    public int pointsPerPiece = 5;
    public int timeLimit = 30;   
    public int numRepeats = 3; // Number of repeats in each challenge
    public GameObject columnsPrefab;
    public Transform columnsCentralPosition;
    public Material[] piecesMaterials;
    public Transform startPieces;
    public AudioClip pieceSound;
    public float espera1=0.5f;
    public float espera2=2.0f;
    
    public float columnHeight = 48f;
    public float stepWidth = 300f;
    public int smallestFraction = 12;
    public float autoPlacementSpeed = 500f;

    [System.NonSerialized]
    public TCGameState gameState;
    
    private int points;
    private GameObject tmpObjects;
    private MiniGameScreenInfo miniGameScreenInfo;
    private int numRounds;
    private HashSet<int> toBePlaced;
    private int numRows;
    private float colOffset;

    public void Awake() {
    
    }
        
    void Start() {
        
        // Set up game
        miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
        miniGameScreenInfo.timeOver = TimeOver;
        
        // Start game
        StartCoroutine(Game());
    }
        
    /**
     * Coroutine that handles the mini-game
     */
    IEnumerator Game() {
        miniGameScreenInfo.InitTimer(timeLimit);
        miniGameScreenInfo.ResetScore();
        gameState = TCGameState.Playing;
        numRounds = 0;
        // Highest valid index; rounds beyond the configured challenges keep replaying the last
        // one.
        int maxChallenges = challenges.Length - 1;
       
        while (true) {
            // Each challenge is played numRepeats times before moving on; with numRepeats 3,
            // rounds 0-2 use challenge 0 and rounds 3-5 challenge 1.
            int activeChallenge = numRounds/numRepeats;
            if (activeChallenge > maxChallenges) { // In case more rounds have been selected that what the challenges array can provide 
                activeChallenge = maxChallenges;
            }
            TCChallenge challenge = challenges[activeChallenge];
            miniGameScreenInfo.DefineMessage("\n¡Ganaste " + challenge.extraTime + " segundos de tiempo extra!");
                                    
            BuildBoard(challenge);
            
            miniGameScreenInfo.StartTimer();
            gameState = TCGameState.Playing;
            // Poll each frame until Placed reports every real piece placed.
            while (gameState != TCGameState.ChallengeFinished) {
                yield return null;
            }
            miniGameScreenInfo.StopTimer();
                        
            yield return new WaitForSeconds(espera1);
            miniGameScreenInfo.ShowMessage();
            // Score and extra time are granted only after the round ends; points was set by
            // BuildBoard for this round.
            miniGameScreenInfo.IncScore(points);
            miniGameScreenInfo.IncTimeLeft(challenge.extraTime);
            yield return new WaitForSeconds(espera2);
            miniGameScreenInfo.HideMessage();
            
            // Destroying the round's root removes the columns and every piece before the next
            // board is built.
            Destroy(tmpObjects);
            
            numRounds++;
        }
    }
    
    public void EndedByPlay() {
        gameState = TCGameState.ChallengeFinished;
    }
    
    public void InvalidMove() {
        miniGameScreenInfo.PlayErrorSound();
    }
    
    public void TimeOver() {
        miniGameScreenInfo.Finish();
    }
    
    public void Placed(TCPiece piece) {
        audio.clip = pieceSound;
        audio.Play();
        // Dummy pieces are never in the set, so placing one removes nothing and cannot end the
        // round.
        toBePlaced.Remove(piece.id);
        if (toBePlaced.Count == 0) { // If all real pieces have been placed, game will end
            EndedByPlay();
        }
    }
    
    /// <summary>
    /// A non-dummy piece taken back out of the column must be placed again before the round can
    /// finish.
    /// </summary>
    public void NotPlaced(TCPiece piece) {
        if (!piece.dummyPiece) {
            toBePlaced.Add(piece.id);
        }
    }
    
    // Build scene
    void BuildBoard(TCChallenge challenge) {
        
        // Setup tmp game object that holds all game-specific 3D (scene) objs
        tmpObjects = new GameObject("Columns");
        Transform blackboardObj = tmpObjects.transform;
        blackboardObj.parent = transform;

        // Create columns
        GameObject columnsGO = Instantiate(columnsPrefab, columnsCentralPosition.position, Quaternion.identity) as GameObject;
        columnsGO.transform.parent = blackboardObj;
        TCColumns columns = columnsGO.GetComponent<TCColumns>();
        Fraction finalColumnsSize;
        switch(challenge.challengeType) {
            case TCChallengeType.OneAndSingleDenominator:
            case TCChallengeType.OneWithTwoDenominators:
                // These challenge types always use a column size of 1 and ignore sizeOptions.
                finalColumnsSize = 1;
                break;
            default:
                // The string must parse as a Fraction; an empty sizeOptions array makes the index
                // go out of range.
                finalColumnsSize = new Fraction(challenge.sizeOptions[ Random.Range(0, challenge.sizeOptions.Length) ]);
                break;
        }
        columns.BuildColumns(finalColumnsSize, stepWidth, columnHeight);
        
        // Pieces that must be placed (dummy pieces excluded)
        // They should all be placed in the end.
        toBePlaced = new HashSet<int>();
        
        // Arrays are indexed by denominator, so every denominator used, factor-expanded ones
        // included, must be no more than smallestFraction.
        int[] numPieces = new int[smallestFraction+1];
        bool[] blocked = new bool[smallestFraction+1];

        switch(challenge.challengeType) {
            // Holds one whole piece and denominator copies of 1/denominator, filling two columns
            // of size 1.
            case TCChallengeType.OneAndSingleDenominator: // The pieces necessary are the unit (which will be given) and one customized piece, random in this particular case
                numPieces[1] = 1;
                blocked[1] = true;
                
                int denominator = Random.Range(2, challenge.biggestDenominator + 1);
                numPieces[denominator] = denominator;
                blocked[denominator] = true;
                break;
            case TCChallengeType.OverOneAndSingleDenominator: // The pieces necessary are the unit (which will be given) and one customized piece, a portion completing the unit 'size'
                numPieces[1] = 1;
                blocked[1] = true;
                
                int numE = finalColumnsSize.Numerator;
                int denE = finalColumnsSize.Denominator;
                
                // Pieces filling the rest of both columns
                numPieces[denE] = 2 * numE - denE;
                blocked[denE] = true;
                break;
            case TCChallengeType.OneWithTwoDenominators: // The pieces necessary are the unit (which will be given) and two customized pieces, random in this particular case        
                denominator = Random.Range(2, challenge.biggestDenominator + 1);
                numPieces[denominator] = denominator;
                blocked[denominator] = true;
                
                // Redraws until a second, different denominator comes up; biggestDenominator must
                // be at least 3 or this never ends.
                do {
                    denominator = Random.Range(2, challenge.biggestDenominator + 1);
                } while(blocked[denominator]);
                
                numPieces[denominator] = denominator;
                blocked[denominator] = true;
                break;
            case TCChallengeType.Proportions:  // The pieces necessary are a portion completing the unit 'size', and an equivalent portion of that portion
                numE = finalColumnsSize.Numerator;
                denE = finalColumnsSize.Denominator;
                
                // Portion (not unit)
                numPieces[denE] = numE;
                blocked[denE] = true;
                
                // Random.Range with ints excludes the top, so the factor is 2..maxFactor.
                int factor = Random.Range(2, challenge.maxFactor + 1); // Enter expansion factor

                denE *= factor;

                numPieces[denE] = factor * numE;
                blocked[denE] = true;
                break;
            case TCChallengeType.ProportionsWithOne: // The pieces necessary are a unit, a portion less a unit than the 'size', and an equivalent portion of that portion 
                numPieces[1] = 1;
                blocked[1] = true;
                
                numE = finalColumnsSize.Numerator;
                denE = finalColumnsSize.Denominator;
                
                // Portion less a unit
                numPieces[denE] = numE - denE;
                blocked[denE] = true;
                
                factor = Random.Range(2, challenge.maxFactor + 1); // Enter expansion factor

                denE *= factor;

                numPieces[denE] = factor * numE;
                blocked[denE] = true;
                
                break;
            // Mixed adds no required pieces, so toBePlaced ends up empty.
            case TCChallengeType.Mixed:
                break;
        }
        
        // Determine exact worth of pieces needed to complete columns
        points = 0;
        for(int i = 1; i <= smallestFraction; i++) {
            points += numPieces[i] * pointsPerPiece;
        }
        
        // Find the biggest number of pieces of a single denominator
        int biggestRepetition = 0;

        // Starts at 2 so the single unit piece never sets the cap on dummy counts.
        for(int i = 2; i <= smallestFraction; i++) {
            int num = numPieces[i];
            if (num > biggestRepetition) {
                biggestRepetition = num;            
            }
        }   
       
        // Block all denominators that are multiples of a used one
        for(int i = 2; i <= smallestFraction; i++) {
            if (!blocked[i]) {
                continue;
            }
            
            int px = i * 2;
            while (px <= challenge.biggestDummyDenominator) {
                blocked[px] = true;
                px += i;
            }
        }
        
        // Find some (max 2) free denominators for dummy pieces
        int added = 0;
        // At most two dummy denominators, tried from smallest up; a candidate that gives zero
        // pieces is skipped without being counted.
        for(int i = 2; i <= challenge.biggestDummyDenominator && added < 2; i++) {
            if (blocked[i]) {
                continue;
            }

            int num = NumDummyPieces(i, biggestRepetition, finalColumnsSize, numPieces);
            if (num == 0) {
                continue;
            }

            numPieces[i] = num;
            added++;

            // Block all denominators that are multiples of a used one
            int px = i * 2;
            while (px <= challenge.biggestDummyDenominator) {
                blocked[px] = true;
                px += i;
            }
        }
        
        // Create the pieces (with their materials)
        numRows = 0;
        colOffset = 0;
                
        // Every piece is expanded into its own list entry so the draw order can be shuffled.
        List<Fraction> pieces = new List<Fraction>();
        
        for(int i = 1; i <= smallestFraction; i++) {
            int num = numPieces[i];
            if (num == 0) {
                continue;
            }
            
            Fraction piece = new Fraction(1, i);
            
            for(int j = 0; j < num; j++) {
                pieces.Add(piece);
            }
        }
                
        int k = 0;
        // Pieces are removed at random, so their places on the tray are shuffled; k gives each a
        // unique id.
        while (pieces.Count > 0) {
            // Pick a random piece
            int choice = Random.Range(0, pieces.Count);
            Fraction piece = pieces[ choice ];
            pieces.RemoveAt(choice);
            
            int denominator = piece.Denominator;
        
            float pieceWidth = stepWidth * (float)piece;        
            // Required denominators were all blocked when the board was built and dummy
            // denominators never were, so the flag tells them apart.
            bool dummyPiece = !blocked[denominator];
            
            // Materials are picked by denominator, with index 0 for wholes, so piecesMaterials
            // needs at least smallestFraction entries.
            GameObject pieceGO = TCUtils.CreateQuad("Piece_" + k, pieceWidth, columnHeight, piecesMaterials[denominator - 1], TCAlignment.MiddleLeft, 1, 1, true);
            Transform pieceObj = pieceGO.transform;
            pieceObj.parent = blackboardObj;
            pieceObj.position = NextPositionForPiece(pieceWidth);

            TCPiece pieceScript = pieceGO.AddComponent<TCPiece>();
            pieceScript.Setup(k, piece, pieceWidth, columnHeight, miniGameScreenInfo.miniGameManager, columns, dummyPiece, this);
            pieceScript.autoPlacementSpeed = autoPlacementSpeed;
            // Marks every real piece as still to be placed.
            NotPlaced(pieceScript);
            k++;
        }
    }

    /// <summary>
    /// Lays pieces left to right with 15-unit gaps and starts a new row below once a row would pass
    /// 600 units.
    /// </summary>
    private Vector3 NextPositionForPiece(float pieceWidth) {
        if (colOffset + pieceWidth > 600) {
            numRows++;
            colOffset = 0;
        }
        Vector3 offset = new Vector3(colOffset, -numRows * (columnHeight + 15), 0);
        colOffset += pieceWidth + 15;
        return startPieces.position + offset;
    }

    /// <summary>
    /// Returns how many 1/dummyDenominator pieces, up to maxNumPieces, can be added before their
    /// running total would exceed size or equal some sum of the required pieces.
    /// </summary>
    int NumDummyPieces(int dummyDenominator, int maxNumPieces, Fraction size, int[] numPieces) {
        HashSet<Fraction> dummyPieces = new HashSet<Fraction>();
        
        for (int i = 1; i <= smallestFraction; i++) {
            int num = numPieces[i];
            if (num == 0) {
                continue;
            }
            
            Fraction piece = new Fraction(1, i);
            // Each copy of a piece is added to every earlier sum, building all reachable subset
            // sums no larger than size.
            for (int j = 0; j < num; j++) {	
                int existingDummies = dummyPieces.Count;
                Fraction[] previousDummies = new Fraction[existingDummies];
                dummyPieces.CopyTo(previousDummies);
                
                // The piece by itself enters the set only once; later copies only extend existing
                // sums.
                if (j == 0) {
                    dummyPieces.Add(piece);
                }
                for (int k = 0; k < existingDummies; k++) {
                    Fraction combinedPiece = piece + previousDummies[k];
                    if (combinedPiece > size) {
                        continue;
                    }
                    dummyPieces.Add(combinedPiece);
                }
            }
        }
        
        // Check up to maxNumPieces
        int numDummy = dummyPieces.Count;
        Fraction[] dummies = new Fraction[numDummy];
        dummyPieces.CopyTo(dummies);
        for (int i = 1; i <= maxNumPieces; i++) {
            Fraction newPiece = new Fraction(i, dummyDenominator);
            if (newPiece > size) {
                // Stops at the first count that passes the column size, keeping the last count
                // that fits.
                return i - 1; // return last working number
            }
            
            // Check if piece found in the dummies
            for (int j = 0; j < numDummy; j++) {
                // A count that equals a reachable sum of real pieces could stand in for them, so
                // it stops before it.
                if (newPiece == dummies[j]) {
                    return i - 1;
                }
            }
        }
        
        return maxNumPieces;
    }
}

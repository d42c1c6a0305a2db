/*
 * Runs a falling-ball game. Pairs of balls drop along a horizontal position that sweeps back and
 * forth, and the RampUp coroutine keeps shortening the drop interval. The player clicks balls
 * whose value compares to a target value as the current challenge's comparacion demands. When
 * enough balls match, the level advances, other balls are cleared and dropping pauses for four
 * intervals. markBall then announces the next target. timeBetweenDrops is written both by RampUp
 * and by the resets in Update and CheckValueMatch.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FBChallenge
{
    /// <summary>
    /// Index range for the target ball; Random.Range on ints excludes maxValue, so it is never
    /// chosen.
    /// </summary>
    public int minValue = 0;
    public int maxValue = 0;
    /// <summary>
    /// Dropped balls are picked from availableBalls[0 .. maxDisplay - 1].
    /// </summary>
    public int maxDisplay = 0;
    public int pointsPerChallenge;
    public int timePerChallenge;
    /// <summary>
    /// Number of matching clicks needed to finish this challenge.
    /// </summary>
    public int balls = 0;
    //-1: <, 0: =, 1: >
    public int comparacion = 0;
}

public class FB_GameLogic : MonoBehaviour
{
    public int totalTime;
    /// <summary>
    /// Applied to the global Physics.gravity in Awake, so it affects every rigidbody in the scene.
    /// </summary>
    public float gravity = 16;
    public float dropHeight = 18;
    public float dropWidth = 8;
    public float dropRateStart = 1;
    public float dropRateEnd = 12;
    public float rampUpTime = 120;
    public GameObject[] availableBalls = new GameObject[0];

    public FBChallenge[] challenges = new FBChallenge[0];

    public GUIText maxValue;
    public GUIText checkedBalls;

    /// <summary>
    /// 1-based index into challenges.
    /// </summary>
    private int level = 1;

    private MiniGameScreenInfo miniGameScreenInfo;

    private FBChallenge currentChallenge;

    private float timeBetweenDrops;
    private float time = 0;
    private float currentValue;
    private bool gameOver = false;
    private float hpos;
    /// <summary>
    /// hpos moves by hdir after each drop and reverses at the edges. With dropWidth 8 it runs -4,
    /// -2, 0, 2, 4, then 2, 0, -2, -4 and so on.
    /// </summary>
    private float hdir;
    /// <summary>
    /// Matches made in the current challenge.
    /// </summary>
    private int leftBallsChecked = 0;
    private bool paused = false;
    /// <summary>
    /// Drop intervals counted while paused.
    /// </summary>
    private int timesPaused = 0;

    void Awake()
    {
        Physics.gravity = -Vector3.up * gravity;
    }

    void Start()
    {
        miniGameScreenInfo = GetComponent<MiniGameScreenInfo>();
        // Timer expiry and balls falling out both go through TimeOver.
        miniGameScreenInfo.timeOver = TimeOver;
        miniGameScreenInfo.InitTimer(totalTime);
        miniGameScreenInfo.ResetScore();
        miniGameScreenInfo.StartTimer();

        currentChallenge = challenges[level - 1];

        timeBetweenDrops = 1.0f / dropRateStart;
        hpos = -dropWidth / 2;
        hdir = 2;

        // Ramp up difficulty in the game
        StartCoroutine(RampUp());

        maxValue.text = string.Empty;
        checkedBalls.text = string.Empty;
        int index = Random.Range(currentChallenge.minValue, currentChallenge.maxValue);
        markBall(index);
    }

    void Update()
    {
        time += Time.deltaTime;
        // Spawning happens only while not paused; the paused branch below counts the same
        // intervals instead.
        if (time >= timeBetweenDrops && !paused == true)
        {
            //A random index up to maxdisplay
            int index = Random.Range(0, currentChallenge.maxDisplay);
            // The first ball lands 0 to 0.5 right of hpos. The second lands 3 to 8 left and 1 to 2
            // higher, so the pair spreads out.
            GameObject ball = Instantiate(availableBalls[index], new Vector3(hpos + Random.Range(0f, 0.5f), dropHeight, 0),
                                          Quaternion.identity) as GameObject;
            //As a child of the playfield for easier control
            ball.transform.parent = this.transform;
            FB_Ball ball_ball = ball.GetComponent<FB_Ball>();
            ball_ball.gameLogic = this;
            ball_ball.index = index;

            index = Random.Range(0, currentChallenge.maxDisplay);
            GameObject ball2 =
                 Instantiate(availableBalls[index],
                             new Vector3(hpos - Random.Range(3f, 8f), dropHeight + Random.Range(1f, 2f), 0),
                             Quaternion.identity) as GameObject;
            ball2.transform.parent = this.transform;
            FB_Ball ball2_ball = ball2.GetComponent<FB_Ball>();
            ball2_ball.gameLogic = this;
            ball2_ball.index = index;

            //These values change the position of the next drops
            hpos += hdir;
            if (hpos <= -dropWidth / 2 || hpos >= dropWidth / 2)
            {
                hdir = -hdir;
            }
            time = 0;
            checkedBalls.text = "Faltan " + (currentChallenge.balls - leftBallsChecked);
        }
      
            // Each elapsed interval while paused bumps timesPaused. On the fourth (timesPaused >
            // 3), dropping resumes and the next target is announced.
            if (time >= timeBetweenDrops && paused == true)
            {
                timesPaused++;
                time = 0;
                if (timesPaused > 3)
                {
                    paused = false;
                    timesPaused = 0;
                 
                    timeBetweenDrops = 1.0f / dropRateStart;
                    hpos = -dropWidth / 2;
                    hdir = 2;
                    int index = Random.Range(currentChallenge.minValue, currentChallenge.maxValue);
                    markBall(index);
                }
            }

        // Forces the global listener volume to full every frame.
        AudioListener.volume = 1;
    }

    public void TimeOver()
    {
        // Guards against repeated calls from the timer and from falling balls.
        if (gameOver == true) return;
        gameOver = true;
        miniGameScreenInfo.Finish();
    }

    public void CheckValueMatch(FB_Ball ball)
    {
        if (gameOver == true) return;
        //When a cube is clicked, test the index
        bool match = false;
        // Example: comparacion -1 with currentValue 5 means a ball of 3 matches and a ball of 5
        // does not.
        if (currentChallenge.comparacion < 0)
        {
            match = ball.value < currentValue;
        }
        else if (currentChallenge.comparacion == 0)
        {
            match = ball.value == currentValue;
        }
        else if (currentChallenge.comparacion > 0)
        {
            match = ball.value > currentValue;
        }

        if (match == true)
        {
            // The ball removes itself and spawns its explosion in its own Update.
            ball.canDestroy = true;
            miniGameScreenInfo.IncScore(currentChallenge.pointsPerChallenge);
            miniGameScreenInfo.IncTimeLeft(currentChallenge.timePerChallenge);
            leftBallsChecked++;
            checkedBalls.text = "Faltan " + (currentChallenge.balls - leftBallsChecked);
            if (currentChallenge.balls == leftBallsChecked)
            {
                level++;
                // Clamped at the last challenge, so finishing it repeats that challenge.
                if (level > challenges.Length)
                {
                    level--;
                }
                currentChallenge = challenges[level - 1];
                timeBetweenDrops = 1.0f / dropRateStart;
                // The drop rate ramps up again from the slowest.
                StopAllCoroutines();
                StartCoroutine(RampUp());
                hpos = -dropWidth / 2;
                hdir = 2;
                leftBallsChecked = 0;
                miniGameScreenInfo.DefineMessage("Intentemos \n otro valor");
                miniGameScreenInfo.ShowMessage();
                // Clears every other ball under this object; the clicked one is skipped because it
                // destroys itself with an explosion.
                FB_Ball[] valores = GetComponentsInChildren<FB_Ball>();
                for (int i = 0; i < valores.Length; i++)
                {
                    if (valores[i] != ball)
                    {
                        Destroy(valores[i].gameObject);
                    }
                }
                // Update stops spawning until four drop intervals pass, then markBall shows the
                // next target.
                paused = true;
                timesPaused = 0;
            }
        }
    }

    IEnumerator RampUp()
    {
        float t = 0;
        // Example: dropRateStart 1, dropRateEnd 12 and rampUpTime 120 give a rate of 6.5 at t =
        // 60, so an interval of about 0.154 s.
        while (t < rampUpTime)
        {
            yield return null;
            t += Time.deltaTime;
            float v = t / rampUpTime;
            if (v > 1.0f)
            {
                v = 1.0f;
            }
            float dr = Mathf.Lerp(dropRateStart, dropRateEnd, v);
            timeBetweenDrops = 1.0f / dr;
        }
    }

    void markBall(int index)
    {
        // A throwaway ball is made off-screen only to read its value and label. The deferred
        // Destroy leaves texto readable below.
        GameObject ball = Instantiate(availableBalls[index], new Vector3(-10, 10, 0),
                                          Quaternion.identity) as GameObject;
        ball.transform.parent = this.transform;
        FB_Ball ball_ball = ball.GetComponent<FB_Ball>();
        currentValue = ball_ball.value;
        ball_ball.gameLogic = this;
        ball_ball.index = index;
        TextMesh texto = ball.GetComponentInChildren<TextMesh>();
        Destroy(ball);


        // Any negative comparacion keeps "<".
        string comparison = "<";
        if (currentChallenge.comparacion == 0)
        {
            comparison = "=";
        }
        else if (currentChallenge.comparacion > 0)
        {
            comparison = ">";
        }

        miniGameScreenInfo.DefineMessage("Haz click en \n" + currentChallenge.balls + 
                " bolas \ncon valor " + comparison + " " + texto.text);
        miniGameScreenInfo.ShowMessage();
    }
}

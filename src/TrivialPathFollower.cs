// Trivial Path Follower object
// Developed with Unity 3.0.0f3

using UnityEngine;

// A path follower will traverse the specified path

public class TrivialPathFollower : MonoBehaviour
{
    public SimplePath path;
    public int startWaypoint;
    public float speed = 3;

    Transform thisTransform;

    int currentWaypoint;
    float time;
    float totalTime;
    Vector3 toPosition;
    Vector3 fromPosition;

    GameManager gameManager;

    public void Awake()
    {
        thisTransform = transform;

        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager script = levelManager.GetComponent<LevelManager>();
        gameManager = script.GetGameManager();
    }

    public void Start()
    {
        // Snaps to the start point; unlike SimplePathFollower there is no turning. The follower
        // holds there until its first leg is set up.
        thisTransform.position = fromPosition = toPosition = path.GetWaypoint(startWaypoint);

        currentWaypoint = startWaypoint;

        SetupMove();
    }

    public void FixedUpdate()
    {
        // Runs in FixedUpdate, where deltaTime is the fixed step.
        time += Time.deltaTime;
        float v = time / totalTime;
        if (v > 1)
        {
            v = 1;
        }
        thisTransform.position = Vector3.Lerp(fromPosition, toPosition, v);
        if (v == 1)
        {
            SetupMove();
        }
    }

    void SetupMove()
    {
        // While the avatar is disabled no new leg is set up, so the follower stays at the end of
        // its current leg.
        if (!gameManager.avatarEnabled)
        {
            return; 
        }

        fromPosition = path.GetWaypoint(currentWaypoint);
        toPosition = path.GetWaypoint(currentWaypoint + 1);
        float dist = (toPosition - fromPosition).magnitude;
        totalTime = dist / speed;
        // Counts up without limit; SimplePath wraps it with modulo.
        currentWaypoint++;
        time = 0;
    }
}

// Simple Path, Simple Path Follower objects
// Developed with Unity 3.0.0f3

using UnityEngine;

// A path follower will traverse the specified path

public class SimplePathFollower : MonoBehaviour
{
    public SimplePath path;
    public int startWaypoint;
    public float speed = 3;
    /// <summary>
    /// Degrees per second when turning in place at a waypoint.
    /// </summary>
    public float turnSpeed = 360;

    enum State
    {
        Move,
        Turn
    }

    Transform thisTransform;
    /// <summary>
    /// Alternates between Move and Turn: each leg is travelled, then the follower turns in place
    /// toward the next leg.
    /// </summary>
    State state;

    int currentWaypoint;
    float time;
    float totalTime;
    Vector3 fromPosition;
    Vector3 toPosition;
    Quaternion fromRotation;
    Quaternion toRotation;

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
        // Starts on the start waypoint already facing along its first leg, so no turn is needed
        // before the first move.
        thisTransform.position = path.GetWaypoint(startWaypoint);
        thisTransform.rotation = RotationAt(startWaypoint);

        currentWaypoint = startWaypoint;

        SetupMove();
    }

    public void Update()
    {
        // Motion, including its timer, is frozen while the avatar is disabled.
        if (!gameManager.avatarEnabled)
        {
            return;
        }

        time += Time.deltaTime;
        // time is advanced before dividing. A zero totalTime, from a zero-length leg or no turn
        // needed, therefore gives infinity, clamps to 1 and finishes on the first frame.
        float v = time / totalTime;
        if (v > 1)
        {
            v = 1f;
        }

        switch (state)
        {
            case State.Move:
                thisTransform.position = Vector3.Lerp(
                    fromPosition, toPosition, v);
                if (v == 1)
                {
                    SetupTurn();
                }
                break;
            case State.Turn:
                thisTransform.rotation = Quaternion.Slerp(
                    fromRotation, toRotation, v);
                if (v == 1)
                {
                    SetupMove();
                }
                break;
        }
    }

    void SetupMove()
    {
        // currentWaypoint is not advanced here; SetupTurn advances it once the leg ends.
        fromPosition = path.GetWaypoint(currentWaypoint);
        toPosition = path.GetWaypoint(currentWaypoint + 1);
        float dist = (toPosition - fromPosition).magnitude;
        totalTime = dist / speed;
        time = 0;

        state = State.Move;
    }

    void SetupTurn()
    {
        fromRotation = RotationAt(currentWaypoint);
        // Turns from the heading of the finished leg (currentWaypoint to +1) to the heading of the
        // next leg (+1 to +2).
        toRotation = RotationAt(currentWaypoint + 1);
        float angle = Quaternion.Angle(fromRotation, toRotation);
        // Turn time is angle over turnSpeed: a 90 degree bend at 360 degrees per second takes 0.25
        // seconds.
        totalTime = angle / turnSpeed;
        time = 0;
        currentWaypoint++;

        state = State.Turn;
    }

    Quaternion RotationAt(int waypoint)
    {
        Vector3 p0 = path.GetWaypoint(waypoint);
        Vector3 p1 = path.GetWaypoint(waypoint + 1);
        Vector3 pd = p1 - p0;
        // Flattening y keeps the follower upright, so it only yaws, even on sloped legs.
        pd.y = 0;
        return Quaternion.LookRotation(pd);
    }
}

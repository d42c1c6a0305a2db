// Wanderer base class
//
// Moves around at a constant speed
// Probes in all horiz directions and picks the direction with the most room
// Works with WandererSensor, assitant that detects touching the avatar
//
// Developed with Unity 3.0.0f4

using UnityEngine;

public class Wanderer : MonoBehaviour
{
    public float speed = 6;
    public float rotationDamping = 5.0f;
    public float minPause = 0.01f;
    public float maxPause = 0.1f;
    public bool easeInOut = true;
    /// <summary>
    /// Height above target from which probe rays are cast.
    /// </summary>
    public float obstaclesHeight = 0.3f;
    /// <summary>
    /// Fraction of the free distance found by SetupMove that is actually travelled.
    /// </summary>
    public float moveRange = .5f;
    /// <summary>
    /// Probe directions are drawn within plus or minus this many degrees of the current facing.
    /// </summary>
    public float maxRot = 90;
    public int testRays = 4;
    public float probeDistance = 10;
    public LayerMask obstacles;
    public GameObject sensorObject;

    protected WandererSensor sensor;
    protected Transform thisTransform;
    protected Vector3 target;
    protected Vector3 fromPos;
    protected Vector3 toPos;
    protected float pauseTime;
    protected float time;
    protected float totalTime;

    protected bool touchedSide;
    protected bool touchedTop;

    protected GameManager gameManager;

    public void Awake()
    {
        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager script = levelManager.GetComponent<LevelManager>();
        gameManager = script.GetGameManager();

        // The sensor is added to sensorObject at runtime, and its flags are read and cleared each
        // FixedUpdate.
        sensor = sensorObject.AddComponent<WandererSensor>();

        thisTransform = transform;
        target = thisTransform.position;
        // The first move starts after maxPause seconds.
        pauseTime = maxPause;
    }

    public void FixedUpdate()
    {
        if (!gameManager.avatarEnabled)
        {
            return;
        }

        // Top contact wins over side contact in the same step. Both flags are then cleared, so a
        // contact is acted on once unless it is set again.
        if (sensor.touchedTop)
        {
            AvatarTouchedTop();
        }
        else if (sensor.touchedSide)
        {
            AvatarTouchedSide();
        }
        sensor.touchedTop = false;
        sensor.touchedSide = false;

        if (pauseTime > 0)
        {
            pauseTime -= Time.deltaTime;
            // A new move is planned only on the step where the countdown crosses zero.
            if (pauseTime <= 0)
            {
                SetupMove();
            }
        }
        else
        {
            time += Time.deltaTime;
            float v = time / totalTime;
            if (v > 1)
            {
                v = 1;
            }
            if (easeInOut)
            {
                // SmoothStep eases the start and end, so speed is the average over the move rather
                // than a constant.
                target = Vector3.Lerp(
                    fromPos,
                    toPos,
                    Mathf.SmoothStep(0, 1, v));
            }
            else
            {
                target = Vector3.Lerp(
                    fromPos,
                    toPos,
                    v);
            }

            // Turn to face target
            Quaternion fromRot = thisTransform.rotation;
            // target is already this step's new position while the transform is still at the old
            // one, so this faces the direction of the step.
            Quaternion toRot = Quaternion.LookRotation(
                target - thisTransform.position);
            // Slerps a fixed fraction of the remaining turn: rotationDamping 5 with a 0.02 second
            // step turns 10 percent.
            thisTransform.rotation =
                Quaternion.Slerp(
                    fromRot,
                    toRot,
                    rotationDamping * Time.deltaTime
                );

            thisTransform.position = target;

            if (v == 1)
            {
                // Each arrival starts a random pause within [minPause, maxPause].
                pauseTime = Random.Range(minPause, maxPause);
            }
        }
    }

    protected void SetupMove()
    {
        Vector3 bestDir = Vector3.forward;
        float bestLength = float.NegativeInfinity;

        for (int i = 0; i < testRays; i++)
        {
            Vector3 dir = thisTransform.TransformDirection(Vector3.forward);
            float rot = Random.Range(-maxRot, maxRot);
            Quaternion quat = Quaternion.Euler(0f, rot, 0f);
            dir = quat * dir;

            RaycastHit hitInfo;
            // A ray that hits nothing within probeDistance counts as that much room.
            if (!Physics.Raycast(
                target + Vector3.up * obstaclesHeight,
                dir,
                out hitInfo,
                probeDistance,
                obstacles.value))
            {
                hitInfo.distance = probeDistance;
            }

            // Keeps the longest free ray, with ties going to the earlier one. Starting at negative
            // infinity makes the first ray always win.
            if (hitInfo.distance > bestLength)
            {
                bestLength = hitInfo.distance;
                bestDir = dir;
            }
        }

        // With an obstacle 8 units away and moveRange 0.5, the move is 4 units, taking 4/6 of a
        // second at speed 6.
        float dist = bestLength * moveRange;
        time = 0;
        totalTime = dist / speed;
        fromPos = target;
        toPos = target + bestDir * dist;
    }

    /// <summary>
    /// Hooks for subclasses, called from FixedUpdate when the sensor reports a contact; they are
    /// empty here.
    /// </summary>
    public virtual void AvatarTouchedTop()
    {
    }

    public virtual void AvatarTouchedSide()
    {
    }
}

// Vertical Platform object
// Moves the platform up and down between two heights
// The animation is not a sine wave but an easing of time values (0 - 1)

using UnityEngine;

public class VerticalPlatform : MonoBehaviour
{	
	public float low = 0;
	public float high;
	public float speed;
	public float changeDelay = 0.0f;

    GameManager gameManager;

    Transform thisTransform;
	/// <summary>
	/// Phase in [0,1], eased by SmoothStep into a height between low and high.
	/// </summary>
	float value;
    float incr;
    float time;
    
    Vector3 refPos;
    
    public void Awake()
    {
        thisTransform = transform;

        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager script = levelManager.GetComponent<LevelManager>();
        gameManager = script.GetGameManager();
    }
	
	public void Start()
	{
		// Random start phase; the platform moves up first when speed is positive.
		value = Random.Range(0, 1f);
        incr = speed;
        
        refPos = transform.position;
	}
	
	public void FixedUpdate()
	{
        if (!gameManager.avatarEnabled)
        {
            return;
        }
        
        // Only y is replaced, so low and high are world heights while refPos supplies x and z.
        thisTransform.position = new Vector3(
            refPos.x,
            Mathf.SmoothStep(low, high, value),
            refPos.z);
		
        // The pose is written before this check, so the platform holds still at its end during the
        // changeDelay pause.
        if (time > 0)
        {
            time -= Time.deltaTime;
            return;
        }

        // A full run takes 1/speed seconds: speed 0.5 gives 2 seconds each way.
        value += incr * Time.deltaTime;

        // At either end the phase is clamped, the direction reversed and the pause started.
        if (incr > 0 && value >= 1)
        {
            value = 1;
            incr = -incr;
            time = changeDelay;
        }
        if (incr < 0 && value <= 0)
        {
            value = 0;
            incr = -incr;
            time = changeDelay;
        }
	}
}

/*
 * Opens a gate when an object tagged keyTag enters its trigger. The key object is frozen and shown
 * vanishing with an effect and a sound, then destroyed, after which the gate sinks and destroys
 * itself. An Avatar-tagged object entering before that shows messagePrefab through the GameManager
 * found via the __LevelManager object, and leaving the trigger hides it. The opening flag lets the
 * key sequence run once. It is never cleared, because the gate ends destroyed.
 */
using UnityEngine;
using System.Collections;

public class ShapeGate : MonoBehaviour
{
    public string keyTag;
    public GameObject shapeVanishPrefab;
    public float lowerDistance = 3.6f;
    public float lowerSpeed = 2f;
    public float shapeVanishTime = 1f;
    public AudioClip shapeVanishSound;
    public GameObject messagePrefab;


    private GameObject shape;
    private GameManager gameManager;
    private bool opening;


    public void Awake()
    {
        GameObject levelManager = GameObject.Find("__LevelManager");
        LevelManager script = levelManager.GetComponent<LevelManager>();
        gameManager = script.GetGameManager();
    }

    public void OnTriggerEnter(Collider collider)
	{
        GameObject otherObject = collider.gameObject;
		// Only the first matching key counts. Once opening is set, later keys and avatar arrivals
		// are ignored.
		if (otherObject.tag == keyTag && !opening)
        {
            shape = otherObject;
            opening = true;
            gameManager.HideMessage();
            StartCoroutine(LowerGate());
        }
        else if (otherObject.tag == "Avatar" && !opening)
        {
            gameManager.ShowMessage(messagePrefab);
        }
	}

    public void OnTriggerExit(Collider collider)
    {
        GameObject otherObject = collider.gameObject;
        if (otherObject.tag == "Avatar")
        {
            gameManager.HideMessage();
        }
    }

    private IEnumerator LowerGate()
    {
        // Making the key kinematic stops physics from moving it while its vanish effect and sound
        // play at its position.
        shape.rigidbody.isKinematic = true;
        Instantiate(shapeVanishPrefab, shape.transform.position, Quaternion.identity);
        AudioSource.PlayClipAtPoint(shapeVanishSound, shape.transform.position);

        yield return new WaitForSeconds(shapeVanishTime);

        Destroy(shape);
        shape = null;

        audio.Play();

        Transform thisTransform = transform;
        Vector3 startPos = thisTransform.position;
        Vector3 endPos = startPos - Vector3.up * lowerDistance;
        // The sink lasts distance over speed, so 3.6 units at 2 units per second takes 1.8
        // seconds.
        float totalTime = lowerDistance / lowerSpeed;
        float time = 0;

        while (time <= totalTime)
        {
            float v = time / totalTime;
            thisTransform.position = Vector3.Lerp(startPos, endPos, v);
            yield return 0;
            time += Time.deltaTime;
        }

        Destroy(gameObject);
    }
}

/*
 * A falling ball reports clicks to FB_GameLogic for value matching. Once flagged canDestroy, it
 * removes itself and leaves an explosion. It ends the game if it falls below y = -10, and plays
 * its sound on hard collisions.
 */
using UnityEngine;

public class FB_Ball : MonoBehaviour
{
    [System.NonSerialized]
    public FB_GameLogic gameLogic = null;
    public GameObject explosionPrefab = null;
    public float playSoundSpeed = 4;
    public int index;
    public float value = 0.0f;
    private Transform thisTransform = null;
    [System.NonSerialized]
    public bool canDestroy;

    void Awake()
    {
        thisTransform = this.transform;
    }

    void Start()
    {

    }

    void Update()
    {
        if (canDestroy == true)
        {
            // Destroy takes effect at frame end, so thisTransform is still readable for the
            // explosion on the next line.
            Destroy(this.gameObject);
            Instantiate(explosionPrefab, thisTransform.position, Quaternion.identity);
        }
        else
        {
            if (thisTransform.position.y < -10)
            {
                // This can fire on many frames; TimeOver ignores repeats.
                gameLogic.TimeOver();
            }
        }
    }

    void OnMouseDown()
    {
        gameLogic.CheckValueMatch(this);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only impacts at least playSoundSpeed fast make a sound.
        if (collision.relativeVelocity.magnitude >= playSoundSpeed)
        {
            audio.Play();
        }
    }
}

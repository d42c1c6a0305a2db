using UnityEngine;

public class SpinTarget : MonoBehaviour {

    public GameObject explosionPrefab;

    private bool destroyed;
    
    public void SpinHit(Vector3 velocity)
    {
        if (!destroyed)
        {
            Destroy(gameObject);
            // The position is still readable because Destroy takes effect at end of frame.
            Instantiate(
                explosionPrefab,
                transform.position,
                transform.rotation);
            // Guards against more hits in the same frame before destruction happens.
            destroyed = true;
        }
    }
}

/*
 * Forwards mouse press, release and drag on this object's collider to the F19TitleMovement on its
 * parent, unless SetDetect(false) has switched forwarding off.
 */
using UnityEngine;

public class F19MouseDetection : MonoBehaviour
{
    private F19TitleMovement tileMovement;
    private bool detect = true;
    // Use this for initialization
    void Start()
    {
        tileMovement = transform.parent.GetComponent<F19TitleMovement>();//use with a parent header, like "blocks"
    }

    void OnMouseDown()
    {
        if (detect)
            tileMovement.Select();
    }

    void OnMouseUp()
    {
        if (detect)
            tileMovement.Deselect();
    }

    void OnMouseDrag()
    {
        if (detect)
            tileMovement.Drag();
    }

    /// <summary>
    /// PlaceBlock turns this off, so a placed block stops responding to the mouse.
    /// </summary>
    public void SetDetect(bool det)
    {
        detect = det;
    }
}

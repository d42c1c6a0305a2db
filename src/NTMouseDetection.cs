/*
 * Forwards mouse press, drag and release on this object to the NTTitleMovement on its parent.
 * Press and drag are ignored while detect is false, but release always passes through.
 */
using UnityEngine;

public class NTMouseDetection : MonoBehaviour {

    private NTTitleMovement tileMovement;
    private bool detect = true;

    void Start()
    {
        tileMovement = transform.parent.GetComponent<NTTitleMovement>();
    }

    void OnMouseDown()
    {
        if (detect)
        {
            tileMovement.Select();
        }
    }
    void OnMouseUp()
    {
        tileMovement.Deselect();
    }
    void OnMouseDrag()
    {
        if (detect)
        {
            tileMovement.Drag();
        }
    }

    public void SetDetect(bool det)
    {
        detect = det;
    }

}

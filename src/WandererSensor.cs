/*
 * Flags set by TouchedAvatar and PushDown, read and cleared by Wanderer each physics step;
 * NonSerialized keeps them unsaved.
 */
using System;
using UnityEngine;

public class WandererSensor : MonoBehaviour
{
    [NonSerialized]
    public bool touchedSide;
    
    [NonSerialized]
    public bool touchedTop;
    
	public void TouchedAvatar(RaycastHit hitInfo)
    {
        touchedSide = true;
    }

    public void PushDown(RaycastHit hitInfo)
    {
        touchedTop = true;
    }
}

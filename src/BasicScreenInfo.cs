/*
 * Base screen that keeps the manager given to Setup for subclasses.
 */
using UnityEngine;

public class BasicScreenInfo : MonoBehaviour {

	[System.NonSerialized]
	public MiniGameManagement	miniGameManager;

	public virtual void Setup(MiniGameManagement mgmgr) {
		miniGameManager = mgmgr;
	}

}

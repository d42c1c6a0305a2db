/*
 * Base tile component; subclasses override defineWithToken, and here it does nothing.
 */
using UnityEngine;

public class O1BasicTileInfo : MonoBehaviour {
	public virtual void defineWithToken(O1Token token)
	{
	}
}

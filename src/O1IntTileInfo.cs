/*
 * Shows the token's firstValue as plain text in the object's TextMesh.
 */
using UnityEngine;

public class O1IntTileInfo : O1BasicTileInfo {
	public override void defineWithToken (O1Token token)
	{
		TextMesh text = GetComponent<TextMesh>();
		text.text = string.Empty + token.firstValue;
	}
}

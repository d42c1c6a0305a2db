/*
 * Shows a token as a fraction, with firstValue above secondValue on two TextMesh lines.
 */
using UnityEngine;

public class O1FractTileInfo : O1BasicTileInfo {
	public override void defineWithToken (O1Token token)
	{
		TextMesh text = GetComponent<TextMesh>();
		text.text = string.Empty + token.firstValue + "\n" + token.secondValue;
	}
}

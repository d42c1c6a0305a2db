/*
 * Writes firstValue as a decimal into the TextMesh, with secondValue digits after the point; e.g.
 * 1234 with 2 gives "12.34", and 5 with 2 gives "0.05".
 */
using UnityEngine;

public class O1FloatTileInfo : O1BasicTileInfo {
	public override void defineWithToken (O1Token token)
	{
		string strVal = string.Empty;
		int decimals = token.secondValue;
		int val = token.firstValue;
		
		for (int ii = 0; ii < decimals; ii++)
		{
			int digit = val % 10;
			strVal = string.Empty + digit + strVal;
			val = val / 10;
		}
		strVal = string.Empty + val + "." + strVal;
		TextMesh text = GetComponent<TextMesh>();
		text.text = strVal;
	}
}

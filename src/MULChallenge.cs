/*
 * Serializable group of integer settings with defaults; it carries data only and has no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class MULChallenge {
	public int multiplicandoLen = 3;
	public int multiplicadorLen = 2;
	public int rowHide = 1;
	public int resultHide = 2;
	public int multiplicandoHide;
	public int multiplicadorHide;
	public int points;
	public int extraTime;
}

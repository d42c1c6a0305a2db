using UnityEngine;

/// <summary>
/// A mini game's progress and the stand that shows it in the hub. A class rather than a struct,
/// so the mini games raise playerLevel in place on the GameManager's entry.
/// </summary>
[System.Serializable]
public class MiniGameStand {
	// 0 until the game is won; the stand is placed only from 1 on.
	public int playerLevel;
	// Name of the object whose position and rotation the stand takes.
	public string standLocation;
	public GameObject standPrefab;
}

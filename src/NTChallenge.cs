/*
 * Holds one serializable set of board settings; times is excluded from serialization.
 */
using UnityEngine;

[System.Serializable]
public class NTChallenge
{
  public int totalTimes;
  public int columns;
  public int pointsPerChallenge;
  public int timePerChallenge;

  [System.NonSerialized]
  public int times;
}

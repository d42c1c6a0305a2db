/*
 * Holds one challenge's settings; times and placedSums are runtime counters that Unity leaves out
 * of serialization.
 */
using UnityEngine;

[System.Serializable]
public class F19Challenge
{
    public int totalTimes;
    public int placedPieces;
    public int sums;
    public int pointsPerChallenge;
    public int timePerChallenge;
    [System.NonSerialized]
    public int times;
    [System.NonSerialized]
    public int placedSums;
}

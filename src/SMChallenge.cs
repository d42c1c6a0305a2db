/*
 * Serializable settings for one challenge, with defaults for board, repeats, extra time, points
 * and targets.
 */
using UnityEngine;

[System.Serializable]
public class SMChallenge
{
    public int boardSize = 5;
    public int disabledCount;
    public int repeats = 2; 
    public int extraTime = 15;
    public int rectanglePoints = 10;
    public int targetCount = 4;
}

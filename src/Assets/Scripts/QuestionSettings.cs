/*
 * Serializable metadata for one question: prompt text, time limit, flips allowed per round, items
 * to rank, point display and ranking type.
 */
using System.Collections.Generic;
using UnityEngine;


/*
 * Object Scructure for Question Metadata
 */

[System.Serializable]
public class QuestionSettings
{
    public string text; 
    public int timeLimit = 90;
    public List<int> flipsPerRound;
    public List<string> objects;
    public bool showPoints;
    public RankingType rankingType;
}

public enum RankingType { top, ordered }

/*
 * Question asset that holds its settings, the responses collected for it and its per-round
 * rankings, and can refill its flip allowances from the number of items.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class Question : ScriptableObject
{
    public List<QuestionResponse> responses = new List<QuestionResponse>();
    public List<List<string>> roundRankings = new List<List<string>>();

    public QuestionSettings settings;
    //Used to generate a flip count per round based on steinitz bound
    public void RecalculateFlipCount()
    {

        // Sets three entries. The first equals the item count, the second is 2 for 3 to 6 items
        // and 3 for 7 to 10 items, and the last is 1. Any other count keeps the existing
        // flipsPerRound and only logs.
        switch (settings.objects.Count)
        {
            case 3:
                settings.flipsPerRound = new List<int>() { 3, 2, 1 };
                break;
            case 4:
                settings.flipsPerRound = new List<int>() { 4, 2, 1 };
                break;
            case 5:
                settings.flipsPerRound = new List<int>() { 5, 2,1 };
                break;
            case 6:
                settings.flipsPerRound = new List<int>() { 6, 2, 1 };
                break;
            case 7:
                settings.flipsPerRound = new List<int>() { 7, 3, 1};
                break;
            case 8:
                settings.flipsPerRound = new List<int>() { 8, 3, 1 };
                break;
            case 9:
                settings.flipsPerRound = new List<int>() { 9, 3, 1 };
                break;
            case 10:
                settings.flipsPerRound = new List<int>() { 10, 3, 1 };
                break;
            default:
                Debug.Log("Not able to recaulculate Flip Count");
                break;
        }
    }
    
}

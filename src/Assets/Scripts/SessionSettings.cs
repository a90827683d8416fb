/*
 * Serializable settings for one session: its questions, round and response counts, flip or move
 * mode, follow-up question, and page load order. It also selects the aggregation mechanism and
 * holds that mechanism's parameters.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Settings: SessionSettings
 */


[System.Serializable]
[CreateAssetMenu]
public class SessionSettings
{
    public int responsesPerRound = 3;
    public int numRounds = 3;
    public List<Question> questions = new List<Question>();

    public bool asnychronous = false;
    public bool useFlips;
    public FollowUpQuestionType followUpQuestion;
    public string followUpText;
    /// <summary>
    /// Chooses the PageQueue order: when true, all rounds of one question come before the next
    /// question.
    /// </summary>
    public bool serialLoad = false;

    public AggregationMechanism aggregationMechanism;
    [Header("Aggregation Settings")]
    public int hyperswarmSize = 3;
    public int bootstrappingSamples = 5;
    public float clipping = .1f;
    public bool feedback = true;
}

public enum FollowUpQuestionType { none, top, topBot, scaledRanking }

public enum AggregationMechanism { probabilistic, hyperswarm, bootstrapping }

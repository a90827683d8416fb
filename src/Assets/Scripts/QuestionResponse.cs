/*
 * Serializable records of participant input per page. A ranking response holds its initial,
 * previous-round and final orders and the moved items. A confidence response holds a list of
 * values. An aggregation log entry ties a shown ranking and rank counters to a time and the user's
 * last response.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class QuestionResponse
{
    public int page;
    public User user;
    public List<string> finalList;
    public List<string> initialList;
    public List<string> previousRoundList;
    public List<string> itemsMoved;
    public int totalMovesAllotted;
    public float[] convictions;
    /// <summary>
    /// Leaves every field at its default.
    /// </summary>
    public QuestionResponse()
    {
    }
    /// <summary>
    /// convictions is not set by this constructor.
    /// </summary>
    public QuestionResponse(int _page, User _user, List<string> _finalList, List<string> _initialList, List<string> _previousRoundList, List<string> _itemsMoved, int _totalMovesAllotted)
    {
        page = _page;
        user = _user;
        finalList = _finalList;
        initialList = _initialList;
        previousRoundList = _previousRoundList;
        itemsMoved = _itemsMoved;
        totalMovesAllotted = _totalMovesAllotted;
    }
}
[System.Serializable]
public class ConfidenceResponse
{
    public int page;
    public User user;
    public List<float> responses;
    public ConfidenceResponse()
    {
    }
    public ConfidenceResponse(int _page, User _user, List<float> _responses)
    {
        page = _page;
        user = _user;
        responses = _responses;
    }
}
[System.Serializable]
public class AggregationLogEntry
{
    public int page;
    public User user;
    public List<string> shownRanking;
    public float time;
    public QuestionResponse lastResponse;
    public float[] shownRankCounter;
    public float[] receivedRankCounter;
    public AggregationLogEntry(int _page, User _user, List<string> _shownRanking, float _time, QuestionResponse _lastResponse, float[] _shownRankCounter, float[] _receivedRankCounter)
    {
        page = _page;
        user = _user;
        shownRanking = _shownRanking;
        time = _time;
        lastResponse = _lastResponse;
        shownRankCounter = _shownRankCounter;
        receivedRankCounter = _receivedRankCounter;
    }
}

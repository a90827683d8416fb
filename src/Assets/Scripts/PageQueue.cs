/*
 * Builds the sequence of pages a session runs as three parallel lists indexed by queue ID: the
 * question, its zero-based round, and whether the page is ready at the start. Only round 0 pages
 * start ready.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PageQueue : ScriptableObject
{
    public SessionSettings settings;
    public List<Question> questions;
    public List<int> rounds;
    public List<bool> ready;

    public PageQueue(SessionSettings sessionSettings)
    {
        settings = sessionSettings; 
        ResetQueue();
        // For questions Q1 and Q2 with two rounds, serialLoad gives (Q1,0),(Q1,1),(Q2,0),(Q2,1);
        // otherwise the order is (Q1,0),(Q2,0),(Q1,1),(Q2,1).
        if (sessionSettings.serialLoad)
        {
            CreateQuestionIterationQueue(sessionSettings);
        } else
        {
            CreateRoundIterationQueue(sessionSettings);
        }
        
    }

    private void ResetQueue()
    {
        questions = new List<Question>();
        rounds = new List<int>();
        ready = new List<bool>();
    }

    private void CreateRoundIterationQueue(SessionSettings settings)
    {
        int totalRounds = settings.numRounds;
        for (int curRound = 0; curRound < totalRounds; curRound++)
        {
            for (int i = 0; i < settings.questions.Count; i++)
            {
                AddPageToQueue(settings.questions[i], curRound, curRound == 0);
            }
        }
    }

    private void CreateQuestionIterationQueue(SessionSettings settings)
    {
        foreach (Question q in settings.questions)
        {
            for (int curRound = 0; curRound < settings.numRounds; curRound++)
            {
                AddPageToQueue(q, curRound, curRound == 0);
            }
        }
    }
    
    private void AddPageToQueue(Question q, int round, bool isReady)
    {
        questions.Add(q);
        rounds.Add(round);
        ready.Add(isReady);
    }
    /// <summary>
    /// A queueID outside the lists throws.
    /// </summary>
    public (Question, int, bool) GetPageFromQueue(int queueID)
    {
        return (questions[queueID] , rounds[queueID], ready[queueID]);
    }

}

/*
 * Drives a simulated ranking session that measures bias in how rankings are assigned. Once the
 * game-state object and the local player are found, Update advances a round counter every
 * timestepsBetweenRounds frames. From round 0 on, each tick has every simulated user fetch its
 * page ranking from the game state, log it, and submit a reordered copy through the player. At
 * round 1 the shown and received frequency arrays are compared and the result is added to
 * biasList. After round 2 a new trial starts with new users, until there are trials measurements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using System.Linq;

public class AggregationTester : MonoBehaviour
{
    [Header("Settings")]
    public int numUsers;
    /// <summary>
    /// Number of frames between round ticks. A tick happens on each frame whose Time.frameCount is
    /// a multiple of this.
    /// </summary>
    public int timestepsBetweenRounds = 10;
    public int trials = 5;

    [Header("Refs")]
    public NewNetworkManager n;

    [Header("Variables")]
    public List<User> users;
    public float bias;
    public float sq_bias;
    public int round;
    public List<float> biasList = new List<float>();
    public float biasMean;
    GameStateInterface gameState;
    Player player;

    void Start()
    {
        FindGameState();
        ResetTrial();
    }

    void ResetTrial()
    {
        // Starting at -3 means the first two ticks (-2 and -1) submit nothing, and the third tick
        // submits round 0.
        round = -3;
        CreateUsers();
        MaybeResetGameState();
    }

    void MaybeResetGameState()
    {
        if (gameState != null) gameState.SetQuestionQueue(gameState.pageQueue);
    }

    void CreateUsers()
    {
        // A new list is built each trial, so users from an earlier trial stop submitting.
        users = new List<User>();
        for (int i = 0; i < numUsers; i++)
        {
            var u = new User();
            u.AssignUniqueID();
            u.username = String.Format("Tester {0}", i);
            users.Add(u);
        }
        for (int i = 0; i < numUsers; i++)
        {
            Debug.Log(String.Format("Username {0}: {1}", i, users[i].username));
        }
    }

    void FindGameState()
    {
        Debug.Log("Searching For GameState");
        GameObject gameStateInterface = GameObject.Find("GameStateInterface(Clone)");
        if (gameStateInterface != null)
        {
            gameState = gameStateInterface.GetComponent<GameStateInterface>();
            Debug.Log("Found GameState");
        }
    }

    void FindPlayer()
    {
        Debug.Log("Searching For Player");
        // If more than one local player is found, the last one in the array is kept, because the
        // loop does not stop at the first match.
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player p in players)
        {
            if (p.isLocalPlayer)
            {
                player = p;
                Debug.Log("Found Player");
            }
        }
    }

    void SubmitData()
    {
        foreach (User user in users)
        {
            var page = round;
            var shown = gameState.GetPageRanking(page, user);
            player.LogShownRanking(shown, page, user);

            // The reordered list is submitted as the received ranking alongside the shown list.
            var received = gameState.RandomizeOrder(shown, shown.Count);
            Debug.Log("Submitting Data");
            var rankingResponse = new QuestionResponse(page, user, shown, received, shown, new List<string>(), 1);
            player.LogRankingMessage(rankingResponse);
        }
    }


    /// <summary>
    /// Mean of squared element differences. For example, [1,2] against [3,2] gives (4+0)/2 = 2.
    /// </summary>
    float CalcSquaredBiasFromArrays(float[] array1, float[] array2)
    // Calculate bias as the mean squared difference between the elements of 2 floating point arrays
    {
        if (array1.Length != array2.Length)
        {
            Debug.LogError(String.Format("Arrays not of the same length {0}!={1} ", array1.Length, array2.Length));
        }

        float total = 0.0f;


        for (int index = 0; index < array1.Length; index++)
        {
            total += Mathf.Pow(array1[index] - array2[index], 2);
        }

        return total / array1.Length;
    }

    /// <summary>
    /// Sum, not mean, of absolute element differences. For example, [1,2] against [3,2] gives 2. A
    /// length mismatch is only logged.
    /// </summary>
    float CalcBiasFromArrays(float[] array1, float[] array2)
    {
        if (array1.Length != array2.Length)
        {
            Debug.LogError(String.Format("Arrays not of the same length {0}!={1} ", array1.Length, array2.Length));
        }

        float total = 0.0f;


        for (int index = 0; index < array1.Length; index++)
        {
            total += Mathf.Abs(array1[index] - array2[index]);
        }
        return total;
    }

    /// <summary>
    /// Turns both counters for the page into frequency arrays with ArrayToFrequency and stores
    /// their absolute and squared differences. It then recomputes biasMean over every trial so far;
    /// for example, biases 2 and 4 give 3.
    /// </summary>
    void GetBiasMeasurement(int page)

    {
        //We get count of how many times a given shown ranking was received by users
        float[] receivedRanks = gameState.ArrayToFrequency(gameState.receivedRankCounter[page - 1]);

        // We also get the count of how many times a given shown ranking was shown to a user
        // In the ideal case, the distribution of shown rankings should converge to equality .e.g shown each ranking once each

        float[] shownRanks = gameState.ArrayToFrequency(gameState.shownRankCounter[page]);

        bias = CalcBiasFromArrays(receivedRanks, shownRanks);

        sq_bias = CalcSquaredBiasFromArrays(receivedRanks, shownRanks);
        biasList.Add(bias);

        biasMean = 0;
        foreach (float k in biasList)
        {
            biasMean += k;
        }
        biasMean /= biasList.Count;
    }

    void Update()
    {
        // Each lookup returns early, so rounds only start advancing on a frame after both the game
        // state and the local player are found.
        if (gameState == null)
        {
            FindGameState();
            return;
        }

        if (player == null)
        {
            FindPlayer();
            return;
        }

        // In each trial, ticks move round from -3 to 2. Submissions happen at rounds 0, 1 and 2,
        // and the bias is measured only at round 1.
        if (round < 2)
        {
            if (Time.frameCount % timestepsBetweenRounds == 0)
            {
                round++;
                Debug.Log(String.Format("New Round: {0}", round));
                if (round >= 0)
                {
                    SubmitData();
                }
                if (round == 1)
                {
                    GetBiasMeasurement(round);
                    Debug.Log(String.Format("Calculated bias: {0}", bias));
                    return;
                }
            }
        }

        else if (round >= 2 && biasList.Count < trials)
        {
            // Once round reaches 2, the next frame starts another trial, until biasList holds
            // trials entries. After that nothing more happens.
            ResetTrial();
        }

    }
}

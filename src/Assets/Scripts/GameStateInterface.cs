/*
 * Runs the server-side state of a multi-page ranking session in Mirror. SetQuestionQueue fills the
 * per-page SyncLists from a PageQueue. AddResponse then folds each submitted ranking into a flat
 * rank-by-object counter, recomputes that page's consensus order and may advance activePageID.
 * Each response also queues a request for the next page's ranking, which Update drains on the
 * server: it builds a ranking (a shuffle on round-0 pages, otherwise a weighted random draw from
 * counts of the page's earlier instance of the same question) and sends it to the owning Player.
 * Shown rankings are counted and logged, and when flagged dirty, responses, confidences and the
 * log are uploaded every 100 frames; most methods index per-page lists, so they rely on
 * SetQuestionQueue having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameStateInterface : NetworkBehaviour
{
    /// <summary>
    /// Set in Start from the current UTC file time, so each server start gets a new numeric string,
    /// which is used as the key for database uploads.
    /// </summary>
    public string sessionID;
    public PageQueue pageQueue;
    public Question question;
    
    // Page Settings
    public readonly SyncList<QuestionSettings> pageSettings = new();
    /// <summary>
    /// Round number of each page, copied from the queue. Round-0 pages get a plain shuffle and
    /// count each placement as a full point; later rounds use aggregation and split points between
    /// new and previous rank.
    /// </summary>
    public readonly SyncList<int> pageRounds = new();
    public readonly SyncList<string> pageTexts = new();
    /// <summary>
    /// Per page, the index of its question among the queue's distinct questions in first-seen
    /// order; FindLastInstanceOfQuestion uses it to link repeated pages.
    /// </summary>
    public readonly SyncList<int> pageQuestionIDs = new();
    /// <summary>
    /// Current consensus order per page; starts as the page's object list and is replaced by
    /// SetNewOrder after each response.
    /// </summary>
    public readonly SyncList<List<string>> pageRankings = new();
    /// <summary>
    /// Number of AddResponse calls for each page; GetNumResponsesToPage reads it for the earlier
    /// instance of the same question.
    /// </summary>
    public readonly SyncList<int> responsesReceivedToPage = new();
    
    // Probabilistic Variables
    public readonly SyncList<float[]> receivedRankCounter = new();

    /// <summary>
    /// Like receivedRankCounter above, holds one flat array of n² floats per page for n objects,
    /// indexed rank * n + object; this one counts how often each object was shown at each rank.
    /// </summary>
    public readonly SyncList<float[]> shownRankCounter = new();
    
    // Functionality related to receiving all responses before delivering
    [SyncVar] public bool showPoints;
    /// <summary>
    /// Responses needed on the earlier instance of a page's question before IsNextPageReady lets
    /// the session move onto that page.
    /// </summary>
    [SyncVar] public int minResponsesToNextRound;
    [SyncVar] public int numPages;
    /// <summary>
    /// Highest page currently unlocked; it only moves forward, one step per MaybeEnableNextPage
    /// call.
    /// </summary>
    [SyncVar] public int activePageID;

    // Timing
    [SyncVar] public int maxTime = 45;
    
    // User Count
    [SyncVar] public int numUsers;
    /// <summary>
    /// Holds the aggregation mechanism plus the clipping, feedback and sample-size options read by
    /// the ranking methods.
    /// </summary>
    [SyncVar] public SessionSettings sessionSettings;
    
    // Responses

    private AggregationRequestQueue aggregationQueue = new AggregationRequestQueue();
    /// <summary>
    /// Every response in arrival order; later lookups filter it by page and user, and it is copied
    /// before upload.
    /// </summary>
    private List<QuestionResponse> questionResponses = new List<QuestionResponse>();
    private List<ConfidenceResponse> confidenceResponses = new List<ConfidenceResponse>();
    /// <summary>
    /// One entry per aggregated ranking sent to a user, carrying snapshots of the counters at that
    /// moment.
    /// </summary>
    private List<AggregationLogEntry> aggregationLog = new List<AggregationLogEntry>();
    
    // Hyperswarm variables
    private float[] itemRankFrequency;
    /// <summary>
    /// Scratch results of the last GetSelectionProbabilities call with feedback enabled;
    /// overwritten on each such call.
    /// </summary>
    private float[] shownRankFrequency;

    /// <summary>
    /// Refreshed every server frame from the scene, and rebuilt again from the connections inside
    /// HandleAggregationRequests.
    /// </summary>
    private List<Player> players;

    /// <summary>
    /// Found in Start by its spawned object name; if that object is absent, GameObject.Find yields
    /// null and Start throws.
    /// </summary>
    private DatabaseAccessor database;
    /// <summary>
    /// Dirty flag set by AddResponse and AddConfidence and cleared by Update after an upload, so
    /// many responses within 100 frames cause one save.
    /// </summary>
    private bool saveNextFrame;

    /// <summary>
    /// Server only. Also takes the initial question from the database accessor; SetQuestionQueue
    /// later replaces it.
    /// </summary>
    public void Start()
    {
        if (!isServer) return;
        Debug.Log("Start: starting server.");
        sessionID = DateTime.Now.ToFileTimeUtc().ToString();
        database = GameObject.Find("DatabaseAccessor(Clone)").GetComponent<DatabaseAccessor>();
        question = database.currentQuestion;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Clients keep this object but do no session work; all state changes come from the server.
        if (!isServer) return;
        UpdateNumUsers();


        UpdatePlayerList();

        // Pending ranking requests are processed at most once per frame, and only when new work
        // was flagged.
        if (aggregationQueue.hasNewUpdates) HandleAggregationRequests();
        if (Time.frameCount % 100 == 0)
        {
            if (saveNextFrame)
            {
                SaveGameStateInDatabase();
                saveNextFrame = false;
                Debug.Log("Saved Data to Database.");

            }
            Debug.Log(
                $"GameStateInterface is working, {(int)Time.fixedTime} seconds in, {Time.frameCount} frames");
            // Forcing the flag on makes HandleAggregationRequests run again every 100 frames, so
            // requests left from earlier passes, such as after a failed send, are retried.
            aggregationQueue.hasNewUpdates = true;
        }
        

    }
    
    /// <summary>
    /// Counts the non-null entries in NetworkServer.connections; numUsers is a SyncVar, so clients
    /// see the count.
    /// </summary>
    private void UpdateNumUsers()
    {
        var count = 0;
        foreach (var n in NetworkServer.connections.Values)
        {
            if (n != null) count++;
        }

        numUsers = count;
    }

    /// <summary>
    /// Also replaced inside HandleAggregationRequests before it is used there.
    /// </summary>
    private void UpdatePlayerList()
    {
        players = FindObjectsOfType<Player>().ToList();
    }
    
    /// <summary>
    /// Ignored on clients; question is not a SyncVar, so only the server copy changes.
    /// </summary>
    public void SetQuestion(Question q)
    {
        if (!isServer) return;
        
        Debug.Log("Server now setting question");
        question = q;
    }
    
    /// <summary>
    /// Looks up the flips allowed in the page's current round; pageRounds[pageID] must be a valid
    /// index into that page's flipsPerRound.
    /// </summary>
    public int GetPageFlips(int pageID)
    {
        return pageSettings[pageID].flipsPerRound[pageRounds[pageID]];
    }
    
    /// <summary>
    /// Must run on the server before responses arrive: it sizes every per-page list to the number
    /// of queued questions and resets the per-page counters, so calling it mid-session discards
    /// those counts.
    /// </summary>
    public void SetQuestionQueue(PageQueue qQueue)
    {
        if (!isServer) return;
        
        Debug.Log("SetQuestionQueue: now running");
        
        pageQueue = qQueue;
        sessionSettings = qQueue.settings;
        // The first queued question decides showPoints for the whole session.
        question = pageQueue.questions[0];
        showPoints = question.settings.showPoints;
        minResponsesToNextRound = sessionSettings.responsesPerRound;
        numPages = pageQueue.questions.Count;
        activePageID = 0;
        
        // Reset all the pageID Lists
        pageSettings.Clear();
        foreach (var q in qQueue.questions)
        { 
            pageSettings.Add(q.settings);
        }
        
        pageQuestionIDs.Clear();

        var questions = new List<Question>();
        // Example: pages with questions A, B, A, B get IDs 0, 1, 0, 1; matching uses == on
        // Question.
        foreach (var q in qQueue.questions)
        {
            if (!questions.Contains(q)) questions.Add(q);
            pageQuestionIDs.Add(questions.FindIndex(o => o == q));
        }
        
        // Create a copy of all of the ranking
        pageRankings.Clear();
        for (var i = 0; i < numPages; i++) pageRankings.Add(qQueue.questions[i].settings.objects);
        
        // Create a list of all the rounds per page.
        pageRounds.Clear();
        // qQueue.rounds needs at least numPages entries.
        for (var i = 0; i < numPages; i++) pageRounds.Add(qQueue.rounds[i]);

        // Create a count of the responses delivered per page
        responsesReceivedToPage.Clear();
        for (var i = 0; i < numPages; i++)
        {
            responsesReceivedToPage.Add(0);
        }

        // Create counters for the received ranks and ranks shown
        receivedRankCounter.Clear();
        shownRankCounter.Clear();
        for (var i = 0; i < numPages; i++)
        {
            // n objects give an n×n array with one slot per (rank, object) pair; 5 objects give 25
            // slots.
            receivedRankCounter.Add(new float[pageSettings[i].objects.Count * pageSettings[i].objects.Count]);
            shownRankCounter.Add(new float[pageSettings[i].objects.Count * pageSettings[i].objects.Count]);
        }
    }
    
    
    /// <summary>
    /// True only on the last page index; MaybeEnableNextPage stops advancing there.
    /// </summary>
    public bool IsFinished(int pageID)
    {
        return pageID == numPages - 1;
    }

    /// <summary>
    /// The next page is ready if it is a round-0 page, or if the earlier instance of its question
    /// has collected minResponsesToNextRound responses. It reads activePageID + 1, so it must not
    /// run on the last page.
    /// </summary>
    private bool IsNextPageReady()
    {
        if (pageRounds[activePageID + 1] == 0 || GetNumResponsesToPage(activePageID + 1) >= minResponsesToNextRound)
        {
            Debug.Log("IsNextPageReady: next page is ready.");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends a copy of the response list together with the confidences, the log and the session ID
    /// in one call.
    /// </summary>
    private void SaveGameStateInDatabase()
    {
        Debug.Log("Saving GameState in Database");
        database.UploadGameState(questionResponses.ToList(), confidenceResponses, aggregationLog, sessionID);
    }

    /// <summary>
    /// Stored for the next periodic upload without any checks.
    /// </summary>
    public void AddConfidence(ConfidenceResponse confidence)
    {
        confidenceResponses.Add(confidence);
        saveNextFrame = true;
    }
    
    /// <summary>
    /// Takes a page, a rank and an object index, and returns the index of the corresponding values in ReceivedRankCounter and ShownRankCounter
    /// </summary>
    public int GetCounterIndexFromRank(int page, int rank, int objectID)
    {
        // The counter length is n², so its square root recovers n; with 4 objects, rank 2 of
        // object 1 maps to 2*4+1 = 9.
        var rankingLength = (int)Mathf.Sqrt(receivedRankCounter[page].Length);
        return rank * rankingLength + objectID;
    }    
    
    
    /// <summary>
    /// Converts an object name to its counter slot for the given rank; a name not among the page's
    /// objects logs an error and returns -1.
    /// </summary>
    private int GetCounterIndexFromString(string item, int rank, int page)
    {
        var originalIndex = pageSettings[page].objects.FindIndex(o => o == item);
        int counterIndex;
        if (originalIndex >= 0 & originalIndex < receivedRankCounter[page].Length)
        {
            counterIndex = GetCounterIndexFromRank(page, rank, originalIndex);
        }
        else
        {
            counterIndex = -1;
            Debug.LogError(
                $"Index not found... Item:  {item}, original index: {originalIndex}, rank: {rank}, page: {page}");
        }

        return counterIndex;
    }

    /// <summary>
    /// Turns one response into conviction weights per (rank, object) slot, stores them on the
    /// response and adds them to that page's receivedRankCounter.
    /// </summary>
    public void UpdateQuestionResponseCount(QuestionResponse response)
    {
        Debug.Log("UpdateQuestionResponseCount: server working");
        
        // By default the convictions are 0 for every item. If aggregation is enabled, they are calculated for each event.
        var convictions = new float[receivedRankCounter[response.page].Length];

        // A length mismatch is only logged; processing continues with the submitted list.
        if (pageSettings[response.page].objects.Count != response.finalList.Count)
            Debug.LogError(
                $"Response length doesn't match expectations: expected {pageSettings[response.page].objects.Count}, received: {response.finalList.Count}. \n Received List: {DebugLogUtils.ListToItemizedString(response.finalList)},  \n Object List: {DebugLogUtils.ListToItemizedString(pageSettings[response.page].objects)}");
        
        Debug.Log("UpdateQuestionResponseCount: server working 2");
        // An IndexOutOfRangeException is logged instead of thrown; if it occurs while building
        // convictions, neither response.convictions nor the counter changes.
        try
        {
            
            for (var rank = 0; rank < response.finalList.Count; rank++)
            {
                var item = response.finalList[rank];
                var originalIndex = pageSettings[response.page].objects.FindIndex(o => o == item);
                
                // Weighted rank is the index of the event in the counter
                if (originalIndex >= 0 & originalIndex < receivedRankCounter[response.page].Length)
                {
                    var rankIndex = GetCounterIndexFromRank(response.page, rank, originalIndex);
                    // Round 0: each item puts a full point at its submitted rank.
                    if (pageRounds[response.page] == 0)
                    {
                        convictions[rankIndex]++;
                    }
                    else
                    {
                        // Later rounds split one point between the item's new rank and its rank in
                        // previousRoundList.
                        var previousRoundRank = response.previousRoundList.FindIndex(o => o == item);
                        var previousRoundIndex = GetCounterIndexFromRank(response.page, previousRoundRank, originalIndex);

                        // Scaling convictions
                        if (response.itemsMoved.Contains(item))
                        {
                            // Example with 4 objects: object 2 moved from rank 3 to rank 1 puts
                            // 2/3 in slot 6 and 1/3 in slot 14.
                            convictions[rankIndex] += 2f / 3;
                            convictions[previousRoundIndex] += 1f / 3;
                        }
                        else if (response.totalMovesAllotted == response.itemsMoved.Count)
                        {
                            // An item left in place after the user spent all allotted moves counts
                            // more toward its previous rank.
                            convictions[rankIndex] += 1f / 3;
                            convictions[previousRoundIndex] += 2f / 3;
                        }
                        else
                        {
                            // Otherwise the point splits evenly; when the item's position did not
                            // change, both halves land in the same slot.
                            convictions[rankIndex] += 1f / 2;
                            convictions[previousRoundIndex] += 1f / 2;
                        }
                    }
                }
            }

            response.convictions = convictions;

            // Each response adds one point per listed item that matches the page's objects.
            for (var i = 0; i < receivedRankCounter[response.page].Length; i++)
            {
                receivedRankCounter[response.page][i] += convictions[i];
            }
        }
        catch (IndexOutOfRangeException)
        {
            Debug.LogError(
                $"------\nERROR: Index Out of Range.\n User={response.user}, Page={response.page},\n Expected response of length:{receivedRankCounter[response.page].Length}, received final rank of length: {response.finalList.Count}. \n Final list: {DebugLogUtils.ListToItemizedString(response.finalList)}\n------\n");
        }
    }

    /// <summary>
    /// Stores the response, updates counters, queues a ranking request for page + 1, increments
    /// this page's count and recomputes the consensus. The increment comes before
    /// RecalculateQuestionRankings, so MaybeEnableNextPage sees this response.
    /// </summary>
    public void AddResponse(QuestionResponse response, NetworkConnection con)
    {
        questionResponses.Add(response);
        UpdateQuestionResponseCount(response);
        RequestNewRoundRanking(response, con);
        IncrementPageResponseCounter(response);
        RecalculateQuestionRankings(response);
        
        saveNextFrame = true;
    }
    
    /// <summary>
    /// The request targets the following page and is served later from Update, not here.
    /// </summary>
    public void RequestNewRoundRanking(QuestionResponse response, NetworkConnection con)
    {
        aggregationQueue.AddRequestToQueue(new AggregationRequest(response.user, response.page + 1, con));
    }
    
    private void HandleAggregationRequests()
    {
        if (!isServer)
        {
            Debug.LogError("HandleAggregationRequests called on client, not server");
            return;
        }
        
        // Works through the requests the queue hands out for the current activePageID, building a
        // ranking for each request's user and page.
        foreach (var r in aggregationQueue.GetAvailableRequests(activePageID))
        {
            var ranking = GetPageRanking(r.page, r.user);
            
            try
            {
                // Rebuilds the player list from the Player on the first object owned by each
                // connection, then matches the one owned by the request's connection.
                players = new List<Player>();
                foreach (var n in NetworkServer.connections.Values)
                {
                    if(n != null)players.Add(n.clientOwnedObjects.First().GetComponent<Player>());
                }

                var user = players.Find(o => r.con.clientOwnedObjects.Contains(o.netIdentity));
                Debug.Log($"Found player: {user}");
                // If no player matches, user is null and this call throws; the catch turns that
                // into a warning, and ResolveRequest is skipped for that request.
                user.TargetHandleAggregatedRanking(ranking, r.page);
                aggregationQueue.ResolveRequest(r, ranking);
                // Shown rankings are only recorded for aggregated rounds, not for round-0
                // shuffles.
                if (pageRounds[r.page] > 0) AddShownRanking(ranking, r.page, r.user);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Warning: could not send the ranking to player: {r.user.username}: {e.Message}");
            }
           
        }
        
        // Cleared even when some sends failed; Update sets it again every 100 frames.
        aggregationQueue.hasNewUpdates = false;
    }

    /// <summary>
    /// Adds one shown count per position of the ranking sent to a user, then logs it with the
    /// user's last response on the earlier instance of the question and with copies of both
    /// counters.
    /// </summary>
    public void AddShownRanking(List<string> shownRanking, int page, User user)
    {
        

        Debug.Log("Received ShownRanking from: " + user.uniqueID + "-" + user.username + ": " + DebugLogUtils.ListToItemizedString(shownRanking) + " \n Incrementing Shown Rankings... ");

        for (int rank = 0; rank < shownRanking.Count; rank++)
        {
            shownRankCounter[page][GetCounterIndexFromString(shownRanking[rank], rank, page)] += 1;
        }

        // Uses the last round in which the users saw this question.
        var lastPageOfSameQuestion = FindLastInstanceOfQuestion(page);
        // & evaluates both comparisons; the result is the newest matching response, or null.
        var lastQR =
            questionResponses.FindLast(o => o.user == user & o.page == lastPageOfSameQuestion);
        
        // ToArray copies the counters, so later updates do not change the logged snapshot.
        var entry = new AggregationLogEntry(page, user, shownRanking, Time.fixedTime, lastQR, shownRankCounter[page].ToArray(), receivedRankCounter[lastPageOfSameQuestion].ToArray());
        aggregationLog.Add(entry);
        
        Debug.Log("Updated Shown Ranks.");
    }

    /// <summary>
    /// Returns how many responses feed one aggregated ranking: the configured sample size for
    /// hyperswarm or bootstrapping, otherwise one less than GetNumResponsesToPage.
    /// </summary>
    public int GetNumResponsesInAggregation(int pageID)
    {
        if (sessionSettings.aggregationMechanism == AggregationMechanism.hyperswarm)
            return sessionSettings.hyperswarmSize;

        if (sessionSettings.aggregationMechanism == AggregationMechanism.bootstrapping)
            return sessionSettings.bootstrappingSamples;

        return GetNumResponsesToPage(pageID) - 1;
    }

    public int GetNumResponsesToPage(int pageID)
    {
        // Out-of-range pages and round-0 pages report zero.
        if (pageID >= pageRounds.Count || pageID < 0) return 0;
        if (pageRounds[pageID] == 0) return 0;
        // This effectively ensures that on questions that repeat, if a user's result previously was discarded... all their subsequent responses on that question are discarded as well. 
        var mostRecentInstanceOfQuestion = FindLastInstanceOfQuestion(pageID);
        // Reads the count of the earlier page with the same question, so a page's count reflects
        // the responses gathered on its previous instance.
        return responsesReceivedToPage[mostRecentInstanceOfQuestion];
    }

    private void IncrementPageResponseCounter(QuestionResponse response)
    {
        responsesReceivedToPage[response.page]++;
    }

    /// <summary>
    /// Server only: rebuilds the consensus order of the response's page from all its responses,
    /// then checks whether the next page can open.
    /// </summary>
    private void RecalculateQuestionRankings(QuestionResponse qR)
    {
        if (!isServer)
        {
            Debug.Log("Question Ranking call not called from SERVER!");
            return;
        }

        Debug.Log("Server now recalculating question rankings");

        var responses = questionResponses.FindAll(o => o.page == qR.page);
        var newOrder = CalculateRankingFromResponses(responses);

        SetNewOrder(newOrder, qR.page);
        MaybeEnableNextPage();
    }

    public List<string> GetPageRanking(int pageID, User user)
    {
        var ranking = new List<string>();
        Debug.Log("GetPageRanking: getting user page ranking. ");
        // Round-0 pages get a shuffle; other pages need the probabilistic mechanism, and any other
        // mechanism returns null after logging.
        if (pageRounds[pageID] == 0)
        {
            // maxMovement equal to the item count lets any remaining item be picked at each step,
            // giving an unrestricted shuffle.
            ranking = RandomizeOrder(pageRankings[pageID], pageRankings[pageID].Count);
        }
        else if (sessionSettings.aggregationMechanism == AggregationMechanism.probabilistic)
        {
            ranking = GetProbabilisticRanking(pageID, user);
        }
        else
        {
            Debug.LogError(
                $"Aggregation Mechanism not found or no longer supported. Page: {pageID}, mechanism: {sessionSettings.aggregationMechanism}.");
            return null;
        }

        return ranking;
    }
    
    /// <summary>
    /// Returns the page ranking as if there was no aggregation.
    /// </summary>
    public List<string> GetFullRanking(int pageID, User user)
    {
        // Returns the consensus order stored for the earlier instance of the question.
        var lastPageOfSameQuestion = FindLastInstanceOfQuestion(pageID);
        return pageRankings[lastPageOfSameQuestion];
    }
    
    /// <summary>
    /// Draws bootstrappingSamples responses with replacement from the earlier instance of the
    /// question, skipping the user's own unless it is the only one, and ranks them by summed
    /// positions.
    /// </summary>
    public List<string> GetBootstrappedRanking(int pageID, User user)
    {
        var numBootstrappedResponses = sessionSettings.bootstrappingSamples;
        var lastPageOfSameQuestion = FindLastInstanceOfQuestion(pageID);
        var allResponses = questionResponses.FindAll(o => o.page == lastPageOfSameQuestion);
        var bootstrappedResponses = new List<QuestionResponse>();
        
        var bootstrappedUserIDs = new List<int>();
        // This is -1 when the user did not answer that page, so no draw is rejected.
        var userResponseIndex = allResponses.FindIndex(o => o.user.uniqueID == user.uniqueID);
        for (int i = 0; i < numBootstrappedResponses; i++)
        {
            // Random.Range with int arguments excludes the maximum, so indices run from 0 to Count
            // - 1.
            var selectedIndex = Random.Range(0, allResponses.Count);
            // If the user was selected, try again, unless theirs is the only response
            if (selectedIndex == userResponseIndex && allResponses.Count > 1)
            {
                // Decrementing i repeats this draw, so exactly numBootstrappedResponses responses
                // are collected.
                i--;
                continue;
            }

            bootstrappedUserIDs.Add(selectedIndex);
            bootstrappedResponses.Add(allResponses[selectedIndex]);
        }
        
        Debug.Log($"Defined {numBootstrappedResponses} users to aggregate for user {userResponseIndex}: {DebugLogUtils.ListToItemizedString(bootstrappedUserIDs)} ");
        var ranking = CalculateRankingFromResponses(bootstrappedResponses, true);
        Debug.Log($"Calculated Bootstrapped Ranking with users: {DebugLogUtils.ListToItemizedString(ranking)}");

        return ranking;
    }

    /// <summary>
    /// Zeroes, in place, each weight below clipping times the sum of the non-negative weights, and
    /// returns the same array. Example: [5, 3, 1, 1] with clipping 0.15 has a total of 10 and a
    /// threshold of 1.5, giving [5, 3, 0, 0].
    /// </summary>
    public float[] ClipCounts(float[] weights)
    {
        float total = 0;
        for (var i = 0; i < weights.Length; i++)
            if (weights[i] >= 0)
                total += weights[i];

        for (var i = 0; i < weights.Length; i++)
            if (weights[i] < sessionSettings.clipping * total)
                weights[i] = 0;

        return weights;
    }

    private void LogWeightSelectionError(float[] weights, User user, List<int> itemIDsChosen)
    {
        Debug.LogWarning($"This is unexpected: {weights}, user: {user.username}, chosen items: {DebugLogUtils.ListToItemizedString(itemIDsChosen)}, ");
    }
    
    /// <summary>
    /// Picks uniformly among indices 0..numItems-1 that are not already chosen; First throws when
    /// every index is chosen.
    /// </summary>
    private int GetRandomUnchosenIndex(int numItems, List<int> itemIDsChosen)
    {
        return Enumerable.Range(0, numItems).Except(itemIDsChosen).OrderBy(o => Random.value).First();
    }

    /// <summary>
    /// Roulette-wheel choice: in the main path, index i is returned with probability weights[i]
    /// divided by the sum of positive weights, and zero or negative weights are never chosen.
    /// </summary>
    public int GetRandomWeightedIndex(float[] weights, User user, List<int> itemIDsChosen)
    {
        // Sum of all the weights
        if (weights == null || weights.Length == 0)
        {
            Debug.LogWarning($"weights not initialized correctly. They are: {weights}");
            LogWeightSelectionError(weights, user, itemIDsChosen);
            return Random.Range(0, weights.Length - 1);
        }

        // All-zero weights fall back to a uniform pick among unchosen items.
        if (weights.Sum() <= 0f)
        {
            Debug.LogWarning("Weights equal 0");
            LogWeightSelectionError(weights, user, itemIDsChosen);
            return GetRandomUnchosenIndex(weights.Length, itemIDsChosen);
        }

        float sumOfWeights = 0;
        for (var i = 0; i < weights.Length; i++)
            if (weights[i] >= 0)
                sumOfWeights += weights[i];

        // Step through all the possibilities
        // One by one, and keep adding the normalized weight
        // Until the total reaches the random value
        var randomValue = Random.value;
        float total = 0;
        for (var i = 0; i < weights.Length; i++)
        {
            if (weights[i] <= 0) continue;

            // Example: weights [0, 3, 1] with random value 0.6; index 1 raises the running total
            // to 0.75, which reaches 0.6, so 1 is returned.
            total += weights[i] / sumOfWeights;
            if (total >= randomValue) return i;
        }

        // Reached only if rounding leaves the running total below the random value; falls back to
        // a uniform unchosen pick.
        Debug.LogWarning("Item not chosen!");
        LogWeightSelectionError(weights, user, itemIDsChosen);
        return GetRandomUnchosenIndex(weights.Length, itemIDsChosen);
    }

    /// <summary>
    /// Chooses which received ranks pool their counts when filling position currentRankIndex of
    /// rankOrder: the prefix up to that position, filtered to entries whose position has the same
    /// parity, or the whole prefix at the last position. With rankOrder [0, 3, 1, 2]: step 0 uses
    /// [0], step 1 [3], step 2 [0, 1], step 3 all four.
    /// </summary>
    public List<int> GetRanksToAggregate(List<int> rankOrder, int currentRankIndex)
    {
        var ranksToAggregate = rankOrder.GetRange(0, currentRankIndex + 1);
        if (currentRankIndex == rankOrder.Count - 1) return ranksToAggregate;

        return ranksToAggregate.Where((o, i) => i % 2 == currentRankIndex % 2).ToList();
    }

    /// <summary>
    /// Returns a new array scaled to sum 1; an all-zero input stays all zero because the divisor is
    /// replaced by 1.
    /// </summary>
    public float[] ArrayToFrequency(float[] a)
    {
        
        var freq = new float[a.Length];
        float sum = 0;
        for (var i = 0; i < a.Length; i++) sum += a[i];
        if (sum == 0) sum = 1;
        for (var i = 0; i < a.Length; i++) freq[i] = a[i] / sum;

        return freq;
    }

    /// <summary>
    /// Clamps negatives to zero and rescales to sum 1 in place, returning the same array.
    /// </summary>
    private float[] NormalizeFloatArray(float[] floatArray)
    {
        var sum = 0f;
        for (var i = 0; i < floatArray.Length; i++)
        {
            floatArray[i] = Mathf.Max(0f, floatArray[i]);
            sum += floatArray[i];
        }

        for (var i = 0; i < floatArray.Length; i++) floatArray[i] = floatArray[i] / sum;

        return floatArray;
    }

    /// <summary>
    /// Produces per-slot selection weights from the earlier instance's counts; without feedback,
    /// they are just its normalized received counts.
    /// </summary>
    private float[] GetSelectionProbabilities(int lastPageOfSameQuestion, int currentPage, float[] submittedFrequency,
        int numResponses)
    {
        var selectionProbabilities = new float[receivedRankCounter[lastPageOfSameQuestion].Length];
        if (!sessionSettings.feedback)
            return ArrayToFrequency(receivedRankCounter[lastPageOfSameQuestion]);

        itemRankFrequency = ArrayToFrequency(receivedRankCounter[lastPageOfSameQuestion]);
        shownRankFrequency = ArrayToFrequency(shownRankCounter[currentPage]);
        // With feedback, each slot keeps what remains of its received frequency after subtracting
        // how often it was already shown on this page and the user's own share, floored at zero,
        // plus 1% of the received frequency. Example: received 0.10, shown 0.04, own 1/20 = 0.05
        // gives 0.01 + 0.001 = 0.011.
        for (var i = 0; i < receivedRankCounter[lastPageOfSameQuestion].Length; i++)
            selectionProbabilities[i] = Mathf.Max(
                                            itemRankFrequency[i] - shownRankFrequency[i] -
                                            submittedFrequency[i] / numResponses, 0f)
                                        + 0.01f * itemRankFrequency[i];
        return selectionProbabilities;
    }

    /// <summary>
    /// Builds a ranking for one user by filling positions in rankOrder. Each step draws one object
    /// not yet chosen, weighted by GetSelectionProbabilities summed over the ranks from
    /// GetRanksToAggregate.
    /// </summary>
    public List<string> GetProbabilisticRanking(int pageID, User user)
    {
        Debug.Log($"Creating probabilistic ranking for: {user.username}, page: {pageID}");
        var lastPageOfSameQuestion = FindLastInstanceOfQuestion(pageID);
        var numItems = pageSettings[lastPageOfSameQuestion].objects.Count;
        // rankOrder is then re-sorted by distance from the middle rank, farthest first; the stable
        // sort followed by Reverse puts ties in reverse index order. For 4 items this gives [0, 3,
        // 1, 2], so the top and bottom positions are filled first.
        var rankOrder = Enumerable.Range(0, numItems).ToList();
        // For example: 2, 1, 3, 0 might mean that we first aggregate ranks 2 and 0 (most cautious), then ranks 1 and 3. 
        // So, at the basic level, the probability of selecting the 2nd ranked item is equal to the count of total adopted of items in rank R1, R2, R3, and R4 - scaled based on frequency
        rankOrder = Enumerable.Range(0, numItems).OrderBy(o => Mathf.Abs(o - rankOrder.Count / 2)).Reverse().ToList();

        var itemIDsChosen = new List<int>();

        // The user's newest response on the earlier instance, or null if none.
        var lastQR = questionResponses.FindLast(o => o.user == user & o.page == lastPageOfSameQuestion);

        float[] lastRoundCounts;
        // Marks each (rank, object) slot the user submitted with a 1; GetSelectionProbabilities
        // divides it by the response count to take out the user's own share.
        var submittedFrequency = new float[receivedRankCounter[pageID].Length];
        var numResponses = 1;
        
        if (lastQR != null)
        {
            for (var i = 0; i < lastQR.finalList.Count; i++)
            {
                var originalIndex = pageSettings[pageID].objects.FindIndex(o => o == lastQR.finalList[i]);
                submittedFrequency[GetCounterIndexFromRank(lastPageOfSameQuestion, i, originalIndex)]+=1;
            }

            // numResponses stays 1 when the user has no earlier response, and submittedFrequency
            // is then all zero.
            numResponses = questionResponses.FindAll(o => o.page == lastPageOfSameQuestion).Count;
        }
        var frequency = GetSelectionProbabilities(lastPageOfSameQuestion, pageID, submittedFrequency, numResponses);
        
        for (int i = 0; i < numItems; i++)
        {
            var ranksToAggregate = GetRanksToAggregate(rankOrder, i);
            // Here the index named receivedRank walks objects; chosen objects keep weight zero, so
            // the weighted draw cannot select them again.
            lastRoundCounts = new float[numItems];
            for (var receivedRank = 0; receivedRank < numItems; receivedRank++)
                if (!itemIDsChosen.Contains(receivedRank))
                    foreach (var currentRank in ranksToAggregate)
                        lastRoundCounts[receivedRank] += frequency[
                            GetCounterIndexFromRank(lastPageOfSameQuestion, currentRank, receivedRank)];

            // Clipping removes objects with small pooled weight before drawing.
            lastRoundCounts = ClipCounts(lastRoundCounts);
            var selectedItemID = GetRandomWeightedIndex(lastRoundCounts, user, itemIDsChosen);
            itemIDsChosen.Add(selectedItemID);
        }

        var tempStringRank = new string[numItems];
        for (var i = 0; i < numItems; i++)
        {
            var selectedItem = pageSettings[lastPageOfSameQuestion].objects[itemIDsChosen[i]];
            // The object drawn at step i goes to rank rankOrder[i]; with 4 items, the first draw
            // lands at rank 0 and the second at rank 3.
            tempStringRank[rankOrder[i]] = selectedItem;
        }

        return tempStringRank.ToList();
    }
    
    /// <summary>
    /// Actually calculates rankings from a list of responses. This method can be used by hyperswarm or bootstrapping. 
    /// </summary>
    private List<string> CalculateRankingFromResponses(List<QuestionResponse> responses, bool printCounts = false)
    {
        Debug.Log("CalculateRankingFromResponses: Calculating Local Group Ranking for userIDs");
        // Sums each item's zero-based positions across responses and sorts ascending, so the
        // lowest total ranks first. Example: [A, B, C] and [C, A, B] give A 1, B 3, C 2, so the
        // order is A, C, B; items missing from some responses get smaller totals.
        var counts = new Dictionary<string, int>();
        foreach (var q in responses)
        {
            for (var i = 0; i < q.finalList.Count; i++)
            {
                if (!counts.ContainsKey(q.finalList[i])) counts.Add(q.finalList[i], 0);

                counts[q.finalList[i]] += i;
            }
        }

        var tempOrder = new List<string>();
        foreach (var key in from key in counts orderby key.Value select key)
            tempOrder.Add(key.Key);

        if (printCounts) Debug.Log(counts);
        return tempOrder;
    }
    
    /// <summary>
    /// The same summed-position ranking, restricted to responses on pageID from the listed unique
    /// IDs.
    /// </summary>
    private List<string> CalculateLocalGroupRanking(int pageID, List<string> userIDs)
    {
        Debug.Log("CalculateLocalGroupRanking: Calculating Local Group Ranking for userIDs");
        var responses = questionResponses.FindAll(o => o.page == pageID && userIDs.Contains(o.user.uniqueID));
        return CalculateRankingFromResponses(responses);
    }

    /// <summary>
    /// Builds an order by repeatedly removing one of the first min(maxMovement, remaining) elements
    /// of a copy. maxMovement 1 keeps the order, 2 picks each next element from the two earliest
    /// left, and the full count gives a uniform shuffle.
    /// </summary>
    public List<string> RandomizeOrder(List<string> elementOrder, int maxMovement)
    {
        var randomizedOrder = new List<string>();
        var tempOrder = new List<string>(elementOrder);
        var total = tempOrder.Count;
        for (var i = 0; i < total; i++)
        {
            var idxToSwap = Random.Range(0, Mathf.Min(maxMovement, total - i));
            randomizedOrder.Add(tempOrder[idxToSwap]);
            tempOrder.RemoveAt(idxToSwap);
        }

        return randomizedOrder;
    }

    /// <summary>
    /// Debug helper that logs each page's stored order, one item per line.
    /// </summary>
    private void PrintRankings()
    {
        for (var i = 0; i < pageRankings.Count; i++)
            Debug.Log(
                $"Page {i} ranking: {pageRankings[i].Count} Items \n {FormatListOfStrings(pageRankings[i])}");
    }

    private string FormatListOfStrings(List<string> listString)
    {
        var finalString = "";
        foreach (var s in listString) finalString += s + "\n";
        return finalString;
    }
    
    /// <summary>
    /// Server only: pads pageRankings with empty lists while it has fewer than page entries, then
    /// replaces the order at page.
    /// </summary>
    private void SetNewOrder(List<string> newOrder, int page)
    {
        if (!isServer)
        {
            Debug.Log("SetNewOrder not called from SERVER!");
            return;
        }
        while (pageRankings.Count < page)
        {
            pageRankings.Add(new List<string>());
        }
        pageRankings[page] = newOrder;
        Debug.Log($"New Order set for round {page}: {newOrder}, numItems: {newOrder.Count}");
    }

    private void MaybeEnableNextPage()
    {
        if (!isServer)
        {
            Debug.Log("EnableNewPage not called from SERVER!");
            return;
        }

        Debug.Log("MaybeEnableNextPage");
        // Never advances past the last page.
        if (IsFinished(activePageID)) return;

        if (IsNextPageReady())
        {
            // Advances one page per call; activePageID is a SyncVar, so clients see the new value.
            activePageID = activePageID + 1;
            Debug.Log($"Page {activePageID} now active!");
        }
    }
    
    /// <summary>
    /// Depends only on the session's mechanism; the page argument does not change the result.
    /// </summary>
    public bool IsHyperswarmEnabled(int page)
    {
        return sessionSettings.aggregationMechanism == AggregationMechanism.hyperswarm;

    }

    /// <summary>
    /// Scans pages before page, newest first, for the same question ID; with IDs [0, 1, 0, 1], page
    /// 3 returns 1 and page 2 returns 0. A page with no earlier instance, including page 0, logs an
    /// error and returns 0.
    /// </summary>
    public int FindLastInstanceOfQuestion(int page)
    {
        var currentQuestionID = pageQuestionIDs[page];
        for (var i = page - 1; i >= 0; i--)
        {
            if (pageQuestionIDs[i] == currentQuestionID) return i;
        }

        Debug.LogError("Question Not Found");
        return 0;
    }

    /// <summary>
    /// Copies the SyncList's elements, in order, into a new List.
    /// </summary>
    public List<string> ConvertSyncListToList(SyncList<string> sList)
    {
        var sL = new List<string>();
        foreach(var s in sList)
        {
            sL.Add(s);
        }

        return sL;
    }

    /// <summary>
    /// Same element-by-element copy for integer SyncLists.
    /// </summary>
    public List<int> ConvertSyncListToList(SyncList<int> iList)
    {
        var sL = new List<int>();
        foreach (var i in iList)
        {
            sL.Add(i);
        }

        return sL;
    }
}

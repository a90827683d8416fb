/*
 * Handles Firebase access for one instance. Once the shared FirebaseAPI singleton reports ready,
 * it loads the question set and, on the server, hands a PageQueue built from it to the
 * GameStateInterface object. After LogUsername records a user, Update rewrites that user's record
 * about once a second, timed by FixedTimeCheckIn. Other methods write the question set, a full
 * session backup and single responses. Responses are appended by a read, modify and write that a
 * static one-slot semaphore serializes.
 */
using Mirror;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Tamarin.Common;
using Tamarin.FirebaseX;
using UI;
using UnityEngine;

public class FixedTimeCheckIn
{
    public DateTime lastCheckIn;
    public float secondsToCheckIn = 1f;

    public FixedTimeCheckIn()
    {
        this.lastCheckIn = DateTime.UtcNow;
    }

    public bool ShouldCheckIn()
    {
        return (DateTime.UtcNow - this.lastCheckIn).TotalSeconds > this.secondsToCheckIn;
    }

    public void Reset()
    {
        this.lastCheckIn = DateTime.UtcNow;
    }
}

/// <summary>
/// Handle user per instance logic 
/// Record the users logged in to the firebase database.
/// generate a unique id for the user across sessions and save it to a position in firebase
/// use the same unique id if the user has already logged in using a new username
/// </summary>
public class DatabaseAccessor : NetworkBehaviour
{
    public User user;

    public bool hasLoggedUsername = false;

    public bool ready = false;
    public FirebaseAPI firebase;

    public List<string> items;

    public List<Question> questions;
    int questionID = 0;
    public Question currentQuestion;

    public SessionSettings qSet = new SessionSettings();

    FixedTimeCheckIn fixedCheckIn = new FixedTimeCheckIn();

    // One read, modify and write of the responses at a time, so that no response overwrites another.
    static readonly SemaphoreSlim responsesLock = new SemaphoreSlim(1, 1);

    [SerializeField]
    private bool isModerator = false;
    public void Init()
    {
        Debug.Log("Starting Database");
        ConnectToFirebase();
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        // Nothing is written until LogUsername has set user and hasLoggedUsername, because
        // UpdateUserInFirebase reads user.username.
        if (this.fixedCheckIn.ShouldCheckIn() && this.hasLoggedUsername)
        {
            this.UpdateUserInFirebase();
            // The timer restarts as soon as the write is started, not when it finishes, because
            // the async void call is not awaited.
            this.fixedCheckIn.Reset();
        }
    }

    async void ConnectToFirebase()
    {
        // firebase is assigned here only after the singleton reports ready.
        await Waiter.Until(() => Singleton<FirebaseAPI>.Instance.ready);
        this.firebase = Singleton<FirebaseAPI>.Instance;
        Debug.Log("FIREBASE INITIALIZED EVENT");
        try
        {
            await this.GetQuestionSet();
        }
        catch
        {
            // Any failure while loading questions, including a parse failure or an empty questions
            // list, is logged and dropped here.
            Debug.LogError("Error Getting Questions");
        }
    }

    /// <summary>
    /// update or create the user's profile on firebase with their username
    /// </summary>
    /// <param name="username"></param>
    public void LogUsername(string username, string uniqueID)
    {
        this.user = new User();
        this.user.uniqueID = uniqueID;
        this.user.username = username;
        this.hasLoggedUsername = true;
        this.UpdateUserInFirebase();
    }

    ///<summary>
    /// Async call the firebase API to update a user's profile. uses the username as a unique ID for the profile. 
    ///</summary>
    public async void UpdateUserInFirebase()
    {
        // The record path is keyed by username, so users who share a username write to the same
        // record whatever their uniqueID.
        await this.firebase.database.SetRawAsync("users/" + this.user.username, this.user);
    }

    public async Task<bool> UploadQuestionSet(SessionSettings questionSet)
    {
        string jsonString = JsonUtility.ToJson(questionSet);

        Debug.Log("Adding question object data: " + jsonString);

        try
        {
            await this.firebase.database.SetRawAsync("questionSet/", questionSet);
        }
        catch (Exception e)
        {
            Debug.LogError("Error Pushing Questions: " + e.Message);
            return false;
        }

        Debug.Log("Pushed");

        return true;
    }

    public async void UploadGameState
    (
        List<QuestionResponse> qResponses, 
        List<ConfidenceResponse> confResponses, 
        List<AggregationLogEntry> aggregationLog,
        string sessionID
    )
    {
        Debug.Log("Adding Game State Backup: " + sessionID);
        // The session settings stored are the qSet field, not a parameter, so they are whatever
        // GetQuestionSet last loaded. The four writes run in order, and if one throws, the later
        // ones are not attempted.
        await this.firebase.database.SetRawAsync("Sessions/" + sessionID + "/Session/", qSet);
        await this.firebase.database.SetRawAsync("Sessions/" + sessionID + "/QuestionResponses/", qResponses);
        await this.firebase.database.SetRawAsync("Sessions/" + sessionID + "/ConfidenceResponses/", confResponses);
        await this.firebase.database.SetRawAsync("Sessions/" + sessionID + "/AggregationLog/", aggregationLog);

        Debug.Log("GameState Save Success!");
    }

    public async void PostResponse(QuestionResponse userResponse, Question question)
    {
        // Every PostResponse call, for any question, waits on this one static semaphore; the
        // finally below releases it even when the query or the write throws.
        await responsesLock.WaitAsync();
        try
        {
            var oldResponseString = await this.firebase.database.QueryAsync("responses/" + question.settings.text);
            Debug.Log(oldResponseString);

            ResponseStruct responses;
            // When the query returns null, a new ResponseStruct is started; otherwise the stored
            // JSON is parsed and the new response is appended to it.
            if (oldResponseString == null) {
                responses = new ResponseStruct();
            } else {
                responses = JsonConvert.DeserializeObject<ResponseStruct>(oldResponseString);
            }
            responses.responses.Add(userResponse);

            Debug.Log(string.Format("Adding question object data: {0}", responses.responses));
            await this.firebase.database.SetRawAsync("responses/" + question.settings.text + "/", responses);
            Debug.Log(string.Format("Adding question object data: {0}", responses));
        }
        finally
        {
            responsesLock.Release();
        }
    }

    public async Task GetQuestionSet()
    {
        var questionString = await this.firebase.database.QueryAsync("questionSet");
        Debug.Log("Received Questions: " + questionString);
        qSet = JsonConvert.DeserializeObject<SessionSettings>(questionString);

        PageQueue pq = new PageQueue(this.qSet);

        this.questionID = 0;
        // Index 0 becomes the current question, which throws if the loaded set has no questions.
        this.currentQuestion = this.qSet.questions[this.questionID];
        Debug.Log(string.Format("Loaded Question: {0}", this.currentQuestion));

        // Only the server passes the queue to the spawned GameStateInterface, which it finds by
        // its clone name.
        if (isServer) {
            Debug.Log("Trying to set question queue");
            GameObject.Find("GameStateInterface(Clone)").GetComponent<GameStateInterface>().SetQuestionQueue(pq);
            Debug.Log("Set Question in GameStateInterface");
        }
    }
}

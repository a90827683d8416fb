/*
 * Drives one player's ranking screen: it loads each page's items into the list, times and submits
 * the player's ranking, and moves between rounds. Pages advance by index in currentPage, while the
 * player's last ranking is kept per question ID so a later round of the same question can start
 * from it. A page ends in SubmitRanking, which logs the sanitized ranking through the Player and
 * either finishes at once or opens a follow-up screen whose submission finishes it. FinishQuestion
 * then shows the end panel or a wait screen, and SetNewPageOrder, the game state's entry point,
 * loads the next page. In later rounds a group cursor animates from the player's old ranking to
 * the group order before editing resumes in GetStartedOnNewRound.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks; //For async/await
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;


public class FlipChartController : MonoBehaviour {

    #region LiveComponents

    /// <summary>
    /// Index of the page being shown; -1 means no page is loaded yet, and LoadNextPage increments
    /// it before reading any page data.
    /// </summary>
    [SerializeField] int currentPage = -1;
    [Header("Object References")] public Question currentQuestion;

    /// <summary>
    /// Player's latest submitted ranking for each question, indexed by question ID rather than by
    /// page, and grown with empty lists on demand in SubmitRanking.
    /// </summary>
    List<List<string>> lastResponsesToQuestions = new List<List<string>>();
    /// <summary>
    /// Ranking this player submitted for the current question in its previous round; refreshed only
    /// when the current page's round is above zero.
    /// </summary>
    List<string> userResponsesToLastRound;
    /// <summary>
    /// Order the next page opens with: a shuffle in round 0, otherwise the order supplied for that
    /// page.
    /// </summary>
    List<string> newPageOrder;

    #endregion LiveComponents & Accessors
    #region ReferencedComponents

    [Header("In Game References")]
    RoundCounterController counterController;
    InstructionController instructionController;
    public GameStateInterface gameState;
    public DatabaseAccessor database;
    public Player player;
    public User user;
    public Color background;
    /// <summary>
    /// Move budget for the current page; taken per page from the game state, then overwritten
    /// during a round transition with the halved cursor result.
    /// </summary>
    int flipsAvailable = 0;

    [Header("Preset References")]
    public bool useFlipsByDefault;
    public List<string> exampleQuestionDesiredOrder;
    public QuestionSettings exampleQuestion;
    public ListController listController;
    public CounterController arrowCounter;
    public TimerController timer;
    public TMP_Text questionFrontText;
    public TMP_Text questionBackText;

    public GameObject endPanel;
    public WaitScreenController waitScreen;
    public Transform scrollViewTransform;
    public ButtonController buttonController;
    public NewRoundScreenController newRoundScreen;
    public GroupCursorController groupCursor;
    public GameObject disableUIScreen;
    public FollowUpScreenController followUpScreen;

    //Illegal Animation Controller
    Animator animator;
    public AudioClip flipSound;
    AudioSource audioSource;

    //Delay Controller
    public GlassPaneController glassPane;
    public ProgressBarController progressBar;

    #endregion ReferencedComponents
    #region Methods

    /// <summary>
    /// Must run before the other methods, since it fetches the child controllers, the game state
    /// and the audio source they all use. The game state is found under the name Unity gives an
    /// instantiated prefab clone.
    /// </summary>
    public void Init(User u)
    {
        user = u;
        counterController = GetComponentInChildren<RoundCounterController>();
        counterController.Init();

        instructionController = GetComponentInChildren<InstructionController>();
        instructionController.Init();

        gameState = GameObject.Find("GameStateInterface(Clone)").GetComponent<GameStateInterface>();
        animator = GetComponent<Animator>();
        waitScreen.gameObject.SetActive(false);

        audioSource = GameObject.Find("Audio Source").GetComponent<AudioSource>();
    }

    void Update()
    {
        // Keeps the Player pointing at this controller's user on every frame.
        if (player.user != user)
            player.user = user;
        // A finished timer submits whatever ranking is currently on screen.
        if (this.timer.IsFinished())
        {
            this.timer.Stop();
            this.SubmitRanking();
        }
    }

    public void SetupPlayerReference(Player p)
    {
        this.player = p;
    }

    /// <summary>
    /// Loads the imaginary starting view of the flipchart. To be used for demonstration purposes.
    /// Sets up the chart, the counters, starting and diagnostic text and more.
    /// </summary>
    public async void LoadStart()
    {
        //Load Chart
        this.listController.Init(this.exampleQuestion.objects, false, this.useFlipsByDefault);

        //Set Defaults
        this.arrowCounter.Init(this.exampleQuestion.flipsPerRound[0], false);
        // Demo mode uses no real page, so the page index goes back to its unloaded value.
        this.currentPage = -1;
        this.timer.Init(1, true);
        this.SetInstructionView();
        // The list is shifted down and, below, scrolling is switched off for the demonstration
        // view.
        this.scrollViewTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -500);

        this.questionFrontText.text = this.exampleQuestion.text;
        this.counterController.backText.text = "Example Question";
        this.counterController.frontText.text = "Example Question";
        this.instructionController.SetOverviewInstructions();
        this.buttonController.DisableAllButtons();
        this.scrollViewTransform.GetComponent<ScrollRect>().enabled = false;
    }


    /// <summary>
    /// Plays the cursor demonstration that moves the example items into
    /// exampleQuestionDesiredOrder, then switches to the second overview text.
    /// </summary>
    public void ShowExampleReorder()
    {
        this.groupCursor.SetMode(CursorMode.cursor);
        this.groupCursor.DemonstrateReorder(this.listController.GetListElements(), this.exampleQuestion.objects,
                                            this.exampleQuestionDesiredOrder, this.buttonController.beginButton, this.animator);
        this.instructionController.SetOverviewInstructions2();
        this.animator.SetTrigger("Animate");
    }

    /// <summary>
    /// Jumps straight to pageID: currentPage is set one below it because LoadNextPage increments
    /// before loading, while the start order is computed for pageID itself. Example: pageID 3 sets
    /// currentPage to 2, and LoadNextPage then shows page 3.
    /// </summary>
    public async void LoadQuestion(int pageID)
    {
        this.animator.SetTrigger("Begin");
        this.scrollViewTransform.GetComponent<ScrollRect>().enabled = true;
        this.listController.Init(gameState.pageRankings[pageID], gameState.showPoints, this.gameState.sessionSettings.useFlips);
        this.arrowCounter.Init(gameState.GetPageFlips(pageID), this.gameState.sessionSettings.useFlips);
        this.currentPage = pageID - 1;
        this.newPageOrder = GetPageOrder(currentPage + 1);
        this.LoadNextPage();
    }

    /// <summary>
    /// Builds a shuffled copy by repeatedly taking a random item from the first maxMovement items
    /// still remaining, so each pick can jump ahead of at most maxMovement - 1 others. Example with
    /// [A, B, C, D] and maxMovement 2: the first pick is A or B, the next comes from the next two
    /// left, and so on. maxMovement 1 returns the order unchanged; maxMovement equal to the count
    /// gives a full shuffle. The input list is not modified.
    /// </summary>
    public List<string> RandomizeOrder(List<string> elementOrder, int maxMovement)
    {
        List<string> newOrder = new List<string>();
        List<string> copyOfElementOrder = new List<string>(elementOrder);
        int orderCount = copyOfElementOrder.Count;
        for (int i = 0; i < orderCount; i++)
        {
            // Unity's integer Random.Range excludes its upper bound, so index stays below both the
            // window size and the remaining count.
            int index = Random.Range(0, Mathf.Min(maxMovement, orderCount - i));
            newOrder.Add(copyOfElementOrder[index]);
            copyOfElementOrder.RemoveAt(index);
        }
        return newOrder;
    }

    /// <summary>
    /// Ends the current page: the end panel if the game state reports the session finished at this
    /// page, otherwise the wait screen until the next order arrives.
    /// </summary>
    void FinishQuestion()
    {
        Debug.Log("Ranking Logged.");
        if (gameState.IsFinished(currentPage))
        {
            LoadEndScreen();
            Debug.Log("End screen");
        }
        else
        {
            EnterWaitScreen();
            Debug.Log("Entering wait screen");
        }
    }


    /// <summary>
    /// Second half of a page that has a follow-up question: logs the follow-up screen's values with
    /// the current page and user, then finishes the page as the no-follow-up path in SubmitRanking
    /// does.
    /// </summary>
    public async void SubmitConfidencePage()
    {
        Debug.Log("Submitted Confidence");
        List<float> confidenceVector = this.followUpScreen.GetResponses();
        ConfidenceResponse confidenceResponse = new ConfidenceResponse(this.currentPage, this.user, confidenceVector);

        this.player.LogConfidenceMessage(confidenceResponse);
        this.animator.SetTrigger("Submit Confidence");

        this.FinishQuestion();
        this.followUpScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// We were seeing duplicate/missing items, so we decided to double-check the submitted list against
    /// our page object list, and fix it if so.
    /// </summary>
    public List<string> SanitizeRanking(List<string> ranking, int page)
    {
        // Keeps the first occurrence of each submitted item that belongs to the page, in submitted
        // order, then appends any page objects still absent, in page-object order. Example:
        // submitted [B, A, B, X] with objects [A, B, C] keeps B and A, drops the second B and X,
        // and appends C, giving [B, A, C].
        List<string> sanitizedRanking = new List<string>();
        List<string> correctObjects = this.gameState.pageSettings[page].objects;

        for (int i = 0; i < ranking.Count; i++)
        {
            if (!sanitizedRanking.Contains(ranking[i]) && correctObjects.Contains(ranking[i]))
            {
                sanitizedRanking.Add(ranking[i]);
            } else
            {
                Debug.LogWarning(string.Format("SANITIZATION: Did not add an item from the submitted list to the sanitized list: {0}. Was it in the sanitized list already? {1}. Was it not in the Server-set objects list? {2}",
                    ranking[i], (!sanitizedRanking.Contains(ranking[i])), (correctObjects.Contains(ranking[i]))
                    ));
                Debug.Log(string.Format("SANITIZATION: Did not add an item from the submitted list to the sanitized list: {0}. Was it in the sanitized list already? {1}. Was it not in the Server-set objects list? {2}",
                    ranking[i], (!sanitizedRanking.Contains(ranking[i])), (correctObjects.Contains(ranking[i]))));
            }
        }

        // The repair pass runs only when the counts differ, so a ranking holding every object
        // exactly once comes back in its submitted order.
        if (sanitizedRanking.Count != correctObjects.Count)
        {
            for (int i = 0; i < correctObjects.Count; i++)
            {
                if (!sanitizedRanking.Contains(correctObjects[i]))
                {
                    sanitizedRanking.Add(correctObjects[i]);
                    Debug.LogWarning("SANITIZATION: Added an item that wasn't there before! "+correctObjects[i]);
                    Debug.Log("SANITIZATION: Added an item that wasn't there before! " + correctObjects[i]);
                }
            }
        }
        
        return sanitizedRanking;
    }

    /// <summary>
    /// Stop any relevant animations and ready ranking for logging.
    /// </summary>
    public void SubmitRanking()
    {
        //Stop any Animations:
        this.timer.Stop();
        // Gives every list element in the chart a chance to end a drag in progress before the
        // ranking is read.
        foreach (ReorderableListElement elem in this.transform.GetComponentsInChildren<ReorderableListElement>())
            elem.MaybeCancelDrag();
        this.listController.LogMoveNextFrame();

        List<string> newUserRanking;
        List<string> prevUserRanking;

        //Log Ranking:
        newUserRanking = this.listController.moveHistory.GetCurrentMove();
        // Checking against the page's objects means the logged ranking and the stored previous
        // ranking hold each object once.
        newUserRanking = this.SanitizeRanking(newUserRanking, this.currentPage);

        // Pads the per-question store with empty lists until the current question ID is a valid
        // index; on a question's first answer the previous ranking is therefore empty.
        while (this.lastResponsesToQuestions.Count <= gameState.pageQuestionIDs[currentPage])
            this.lastResponsesToQuestions.Add(new List<string>());
        Debug.Log(string.Format("Submitting User Ranking: {0}, {1}, {2}", user.username, this.lastResponsesToQuestions.Count, gameState.pageQuestionIDs[currentPage]));
        prevUserRanking = this.lastResponsesToQuestions[gameState.pageQuestionIDs[currentPage]];
        // Replaces the stored ranking for this question; UpdatePageVariables later hands this same
        // list to the question's next round.
        this.lastResponsesToQuestions[gameState.pageQuestionIDs[currentPage]] = newUserRanking;
        // The logged response carries the page, user, new ranking, the first entry of the move
        // history, the previous ranking, the moved items and the move budget.
        QuestionResponse qr = new QuestionResponse(
            this.currentPage, this.user, newUserRanking,
            this.listController.moveHistory.GetMoveHistory()[0], prevUserRanking,
            this.listController.GetMovedItems(), this.flipsAvailable);

        this.player.LogRankingMessage(qr);

        // The animator receives the follow-up type before the submit trigger, so its transitions
        // can branch on it.
        this.animator.SetInteger("Follow Up Question Type", (int)gameState.sessionSettings.followUpQuestion);
        this.animator.SetTrigger("Submit Ranking");

        // No follow-up screen when follow-ups are off, or for a top-item question in round 0; the
        // page then finishes here. Otherwise it finishes later in SubmitConfidencePage.
        if (this.gameState.sessionSettings.followUpQuestion == FollowUpQuestionType.none ||
            (this.gameState.sessionSettings.followUpQuestion == FollowUpQuestionType.top &&
             this.gameState.pageRounds[currentPage] == 0))
        {
            animator.SetBool("Show Confidence Question", false);
            this.FinishQuestion();
            return;
        }
        else
        {
            animator.SetBool("Show Confidence Question", true);
            this.followUpScreen.gameObject.SetActive(true);
            Debug.Log("Played Reset");
            
            if (this.gameState.sessionSettings.followUpQuestion == FollowUpQuestionType.top)
            {
                // Sanitizing made the ranking contain every page object, so index 0, the top item,
                // exists whenever the page has objects.
                followUpScreen.EnableTopQuestion(newUserRanking[0], this.gameState.pageSettings[currentPage].rankingType);
            }
            else if (this.gameState.sessionSettings.followUpQuestion == FollowUpQuestionType.topBot)
            {
                // The top and bottom items are the first and last entries of the sanitized
                // ranking.
                followUpScreen.EnableTopAndBotQuestion(
                    newUserRanking[0], newUserRanking[newUserRanking.Count - 1],
                    this.gameState.pageSettings[currentPage].rankingType);
            }
            else if (this.gameState.sessionSettings.followUpQuestion == FollowUpQuestionType.scaledRanking)
            {
                followUpScreen.EnableScaledRanking(newUserRanking);
            }
        }
    }

    /// <summary>
    /// True once the game state's active page index has moved past the page being shown.
    /// </summary>
    bool NextPageReady()
    {
        return (this.gameState.activePageID > this.currentPage);
    }

    /// <summary>
    /// Reports how many more responses are needed: minResponsesToNextRound minus the responses
    /// counted for the page after the active one. Example: a minimum of 5 with 2 counted passes 3
    /// and 5 to the wait screen.
    /// </summary>
    void EnterWaitScreen()
    {
        this.animator.SetBool("Waiting For Responses", true);
        this.timer.Stop();
        this.waitScreen.SetActive(true, gameState);
        int numResponsesToPage = this.gameState.GetNumResponsesToPage(this.gameState.activePageID + 1);
        waitScreen.UpdateWaitScreenText(this.gameState.minResponsesToNextRound - numResponsesToPage, this.gameState.minResponsesToNextRound);
    }

    /// <summary>
    /// Deactivating this object once the end panel is up also stops its Update loop.
    /// </summary>
    void LoadEndScreen()
    {
        this.endPanel.SetActive(true);
        this.gameObject.SetActive(false);
    }

    IEnumerator AwaitSeconds(float time)
    {
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// Called only for pages after the first, since it reads the previous page's round.
    /// </summary>
    void SetQuestionAndCounterTexts()
    {
        this.buttonController.DisableAllButtons();
        // Question numbers are shown one-based, so question ID 0 appears as Q1.
        this.questionFrontText.text = string.Format("Q{0}: {1}", this.gameState.pageQuestionIDs[currentPage] + 1, this.gameState.pageSettings[currentPage].text);

        //Set Counter Texts
        if (this.gameState.pageRounds[currentPage - 1] != this.gameState.pageRounds[currentPage])
        {
            counterController.SetBackText(this.gameState.pageRounds[currentPage - 1]);
            counterController.SetFrontText(this.gameState.pageRounds[currentPage]);
        }
    }

    /// <summary>
    /// Must run before SetPageContext and SetFlipChartContext, which read userResponsesToLastRound
    /// and flipsAvailable.
    /// </summary>
    void UpdatePageVariables()
    {
        // In round 0 userResponsesToLastRound keeps its earlier value; the code that reads it
        // checks the round first.
        if (this.gameState.pageRounds[currentPage] > 0)
            this.userResponsesToLastRound = lastResponsesToQuestions[gameState.pageQuestionIDs[currentPage]];

        this.animator.SetInteger("Round ID", this.gameState.pageRounds[currentPage]);
        // "Next Question Is Same" compares with the previous page, so it is left unchanged on the
        // first page.
        if (this.currentPage > 0)
            this.animator.SetBool("Next Question Is Same", this.gameState.pageQuestionIDs[currentPage] == this.gameState.pageQuestionIDs[currentPage - 1]);
        this.flipsAvailable = this.gameState.GetPageFlips(this.currentPage);
    }

    void SetPageContext()
    {
        // Later pages trigger the new-round animation when the round changes; page 0 instead sets
        // up the progress bar with the total page count.
        if (this.currentPage > 0)
        {
            if (this.gameState.pageRounds[currentPage] != this.gameState.pageRounds[currentPage - 1])
                this.animator.SetTrigger("Show New Round");
            SetQuestionAndCounterTexts();
        }
        else
        {
            //This should only ever run once
            progressBar.Init(this.gameState.pageSettings.Count);

            questionFrontText.text = string.Format("Q{0}: {1}", this.gameState.pageQuestionIDs[currentPage] + 1, this.gameState.pageSettings[currentPage].text);
            counterController.SetFrontText(this.gameState.pageRounds[currentPage]);
        }

        // Every page updates the progress, resets instructions and a timer of gameState.maxTime,
        // and hides the wait screen.
        this.progressBar.UpdateProgress(currentPage);
        SetInstructionsPage1();
        timer.Init(gameState.maxTime, true);
        this.timer.UpdateDisplay();
        this.waitScreen.gameObject.SetActive(false);
    }

    void SetFlipChartContext()
    {
        this.arrowCounter.Init(gameState.GetPageFlips(currentPage), this.gameState.sessionSettings.useFlips);
        // In later rounds the list opens on the player's own previous ranking; the group order in
        // newPageOrder is applied afterwards by the cursor in AnimateRoundTransition. Round 0
        // opens on the shuffled order.
        if (this.gameState.pageRounds[currentPage] > 0)
            this.listController.LoadNewList(this.userResponsesToLastRound, this.gameState.showPoints);
        else
            this.listController.LoadNewList(this.newPageOrder, this.gameState.showPoints);
    }

    /// <summary>
    /// Only logs errors and never rejects the data: a page other than currentPage + 1, or any item
    /// missing from that page's objects, is reported.
    /// </summary>
    void CheckReceivedOrder(List<string> newOrder, int page)
    {
        if (this.currentPage + 1 != page)
        {
            Debug.LogError(string.Format("Doesn't seem we received the right data. Next page = {0}, while data received is for: {1}", this.currentPage + 1, page));
        }
        foreach (string elem in newOrder)
        {
            if (! gameState.pageSettings[page].objects.Contains(elem))
            {
                Debug.LogError(string.Format("Object not found in list of objects for page {0}: {1}, {2}",
                    page, elem, this.gameState.pageSettings[page].objects ));
            }
        }
    }

    /// <summary>
    /// This function is how the database based GameStateInterface will
    /// communicate with the FlipChartController
    /// Receive a Ranking to be displayed.
    /// </summary>
    /// <param name="newOrder"> A new order from index 0 to size-1</param>
    /// <param name="page">The page on which we are receiving an order</param>
    public void SetNewPageOrder(List<string> newOrder, int page)
    {
        // The order is loaded even when the check has logged an error.
        this.CheckReceivedOrder(newOrder, page);
        this.animator.SetBool("Waiting For Responses", false);
        this.newPageOrder = newOrder;
        this.LoadNextPage();
    }

    /// <summary>
    /// Is NOT simply a LoadUI because future development may want to be dependent on the animation
    /// of the previous page finishing.
    /// </summary>
    async void LoadNextPage()
    {        
        // Pages advance by one, and each step below reads data for this new index.
        this.currentPage++;
        this.listController.SetNoFlipFrames(5);
        this.UpdatePageVariables();
        this.SetPageContext();         //Set Items about the question
        this.SetFlipChartContext();     //Set Items about the new page

        /*Await Finally*/
        await AwaitSeconds(0.001f);
        // After the short await the flip-frame setting is applied again and the labels refreshed,
        // so these run after the list built above.
        this.listController.SetNoFlipFrames(5);
        this.listController.UpdateLabels();
    }

    public void AnimateRoundTransition()
    {
        // Round 0 has no group order to animate to, so nothing happens. Otherwise the timer is
        // paused, and scrolling and the move limit are off while the group cursor reorders the
        // list from the player's old ranking to the group order.
        if (this.gameState.pageRounds[currentPage] == 0)
        {
            return;
        }
        this.timer.Pause(true);
        this.scrollViewTransform.GetComponent<ScrollRect>().enabled = false;
        this.listController.enforceFlipLimit = false;

        this.groupCursor.SetMode(CursorMode.gantry);
        this.flipsAvailable = this.groupCursor.ReorderList(this.listController.GetListElements(),
                                        this.userResponsesToLastRound, this.newPageOrder,
                                        buttonController.getStartedButton, this.animator, 1f);
        // The cursor's result is halved, rounded up and kept at least 1: 5 gives 3, 1 gives 1, 0
        // gives 1.
        this.flipsAvailable = Mathf.Max(Mathf.CeilToInt(this.flipsAvailable * 0.5f), 1);
        this.arrowCounter.Init(this.flipsAvailable, this.gameState.sessionSettings.useFlips);
        this.buttonController.getStartedButton.interactable = false;
    }

    /// <summary>
    /// Callback function to group cursor after applying consensus movement.
    /// Will be called immediatly afterwards
    /// </summary>
    public void ShowGroupRanking()
    {
        this.animator.SetTrigger("Show Group Ranking");
        this.AnimateRoundTransition();
        // With flips, -1 leaves InstructionController's stored move count unchanged; without them,
        // the count is the cursor's trajectory length minus two, divided by the waypoints per move
        // with integer division.
        if (this.gameState.sessionSettings.useFlips)
            instructionController.SetPolledInstructions2(-1, this.flipsAvailable);
        else
            instructionController.SetPolledInstructions2((groupCursor.trajectoryQueue.trajectory.Count - 2) / GroupCursorController.waypointsPerMove, 
                                                         this.flipsAvailable);
    }

    /// <summary>
    /// Callback function to after group ranking is shown
    /// </summary>
    public void GetStartedOnNewRound()
    {
        // Restores the move limit switched off in AnimateRoundTransition and reloads the list from
        // its current, cursor-reordered order.
        this.listController.enforceFlipLimit = true;
        this.listController.LoadNewList(this.listController.GetCurrentOrder(), this.gameState.showPoints);
        this.listController.UpdateFlipCount(false);

        this.timer.transform.parent.gameObject.SetActive(true);
        this.scrollViewTransform.GetComponent<ScrollRect>().enabled = true;
        this.scrollViewTransform.GetComponent<ReorderableList>().IsDraggable = true;

        this.animator.SetTrigger("Expand");
        this.buttonController.EnableControlButtons();

        this.timer.Init(gameState.maxTime, false);

        this.instructionController.ToggleInstructions(false);
        this.disableUIScreen.SetActive(false);
    }

    /// <summary>
    /// Hides the timer's parent panel and shows the instructions; GetStartedOnNewRound reverses
    /// both.
    /// </summary>
    public void SetInstructionView()
    {
        this.timer.transform.parent.gameObject.SetActive(false);
        this.instructionController.ToggleInstructions(true);
    }

    public void SetInstructionsPage1()
    {
        this.SetInstructionView();

        // Later rounds count the moves separating the player's old ranking from the new group
        // order, log both lists and show the round summary; round 0 shows only the move budget.
        if (this.gameState.pageRounds[currentPage] > 0)
        {
            int numMovesRequired = ListController.CalculateFlips(this.userResponsesToLastRound, this.newPageOrder);
            string s = "USER RANKING OLD: ";
            foreach (var item in this.userResponsesToLastRound)
                s += "\n   " + item;
            s += "\n\n New: ";
            foreach (var item in this.newPageOrder)
                s += "\n   " + item;
            s += string.Format("\n\n num Flips total: {0}", numMovesRequired);
            Debug.Log(s);
            instructionController.SetPolledInstructions1(this.gameState.pageRounds[currentPage],
                this.gameState.GetNumResponsesInAggregation(currentPage),
                this.newPageOrder, this.gameState.GetPageFlips(currentPage),
                numMovesRequired);
        } else instructionController.SetDefaultInstructions(this.gameState.GetPageFlips(currentPage));
    }

    /// <summary>
    /// For now, we'll set the startingOrder of the page in here.
    /// </summary>
    /// <param name="pageID"></param>
    List<string> GetPageOrder(int pageID)
    {
        // Round 0 shuffles the page's items fully, since a maxMovement equal to the count lets any
        // item land anywhere. Later rounds reuse the ranking of the last page with the same
        // question, as found by the game state.
        if (this.gameState.pageRounds[pageID] == 0)
            return RandomizeOrder(this.gameState.pageRankings[pageID], this.gameState.pageRankings[pageID].Count);
        
        int lastInstanceOfThisQuestion = gameState.FindLastInstanceOfQuestion(pageID);
        return this.gameState.pageRankings[lastInstanceOfThisQuestion];
    }

    void PlayFlipSound()
    {
        // Uses the audio source located in Init.
        this.audioSource.PlayOneShot(this.flipSound);
    }

    #region accessors

    public int GetFlipsAvailable()
    {
        return this.flipsAvailable;
    }

    #endregion accessors
    #endregion Methods
}

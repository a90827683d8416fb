/*
 * Plays a participant session on a host: login and tutorial, moves against the limit, timed and
 * manual submission, the wait screen, the group cursor, the follow-up confidence question, the end
 * screen and the Firebase backup. StartRanking brings a session to page 0 with editing enabled;
 * ReachSecondRound carries it through submitting page 0 and watching the group cursor to page 1.
 * Tiles reads the current tile order off the scroll view on each call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// A participant's session, driven through the example host's commands.
/// </summary>
public class ParticipantTests : HostTest
{
    static List<string> Tiles => Find<ListController>("FlipChart Scroll View").GetCurrentOrder();

    // Logs in, watches the tutorial, begins and gets started on page 0 (two moves allowed).
    void StartRanking(string questionSet = null)
    {
        StoreQuestionSet(questionSet ?? File.ReadAllText(samplePath));
        // The 120 frames let the tutorial animation finish, which Begin needs before it becomes
        // interactable.
        Run("hud Host (Server + Client)", "load participant", "type Ann", "click Submit", "frames 2",
            "click Show Animation", "frames 120", "click Begin", "frames 2", "click Get Started", "frames 1");
    }

    // Submits page 0 and gets started on page 1, the question's second round.
    void ReachSecondRound()
    {
        StartRanking();
        Run("click Submit Ranking", "frames 1", "click See Group", "frames 200", "click Get Started", "frames 1");
    }

    [Fact]
    public void UploaderStoresTheQuestionSetInFirebase()
    {
        Run("load uploader " + samplePath, "upload");

        Assert.Equal("Rank these cities by population, largest first", (string)Stored("questionSet.questions[0].settings.text"));
        Assert.Equal(2, (int)Stored("questionSet.numRounds"));
    }

    [Fact]
    public void LoginReachesTheServerAndTheTutorialReordersTheExampleIntoTheDesiredOrder()
    {
        StoreQuestionSet(File.ReadAllText(samplePath));
        Run("hud Host (Server + Client)", "load participant", "type Ann", "click Submit", "frames 2");

        Assert.Equal("Ann", (string)Stored("users.Ann.username"));
        // The tutorial example starts in this order and the animation reorders it into the desired
        // one.
        Assert.Equal(new[] { "Cat", "Elephant", "Mouse", "Horse", "Dog" }, Tiles);
        Assert.Equal("Begin is not interactable", Run("click Begin"));
        Run("click Show Animation", "frames 120");
        Assert.Equal(new[] { "Elephant", "Horse", "Dog", "Cat", "Mouse" }, Tiles);
        Assert.Equal("", Run("click Begin"));
    }

    [Fact]
    public void MovesAreCountedAgainstTheLimitAndTheRankingReachesTheServer()
    {
        StartRanking();
        var start = Tiles;

        // Position 1 is the top: from s0 to s4, moving s4 up gives s4 s0 s1 s2 s3, then moving s3,
        // now last, up gives s3 s4 s0 s1 s2; the third move is refused because both moves are
        // used.
        Run($"drag {start[4]} 1", "frames 1");
        var afterOneMove = Tiles;
        Assert.Equal("1 Moves Remaining", Find<TMP_Text>("Moves Remaining").text);
        Run($"drag {start[3]} 1", "frames 1");
        var afterTwoMoves = Tiles;
        Assert.Equal(new[] { start[3], start[4], start[0], start[1], start[2] }, afterTwoMoves);
        Run($"drag {start[2]} 1", "frames 1");
        Assert.Equal(afterTwoMoves, Tiles);
        Run("click Undo");
        // Undo removes the second move and gives one move back.
        Assert.Equal(afterOneMove, Tiles);
        Assert.Equal("1 Moves Remaining", Find<TMP_Text>("Moves Remaining").text);

        Run("click Submit Ranking");
        Assert.Equal(1, GameState.responsesReceivedToPage[0]);
        // The ranking submitted is the one left after undo.
        Assert.Equal(afterOneMove, GameState.pageRankings[0]);
    }

    [Fact]
    public void TheTimerSubmitsTheRankingWhenItRunsOut()
    {
        StartRanking();

        // The timer runs out between 2650 and 2750 frames after Get Started.
        Run("frames 2650");
        Assert.Equal(0, GameState.responsesReceivedToPage[0]);
        Run("frames 100");
        Assert.Equal(1, GameState.responsesReceivedToPage[0]);
    }

    [Fact]
    public void TheNextPageArrivesAfterTheWaitScreen()
    {
        StartRanking();
        var submitted = Tiles;

        Run("click Submit Ranking");
        Assert.NotNull(GameObject.Find("Wait Screen"));
        Run("frames 1");
        Assert.Null(GameObject.Find("Wait Screen"));
        Assert.Equal("Round 2", Find<TMP_Text>("Round Front").text);
        Assert.Equal(submitted, Tiles);
    }

    [Fact]
    public void TheGroupCursorMovesTheLastRankingIntoTheSwarmsOrderAndHalvesTheMovesAllowed()
    {
        StartRanking();
        var reversed = Enumerable.Reverse(Tiles).ToList();
        // Three other responses rank the tiles in reverse, each on its own connection from 100, so
        // the group order can differ from the participant's.
        for (int i = 0; i < 3; i++)
            GameState.AddResponse(new QuestionResponse(0, new User { username = "Other " + i }, reversed, reversed, new List<string>(), new List<string>(), 2), new NetworkConnectionToClient(100 + i));

        Run("click Submit Ranking", "frames 1", "click See Group");
        Assert.Equal("Get Started is not interactable", Run("click Get Started"));
        Run("frames 300");

        var items = GameState.pageSettings[1].objects;
        var shown = GameState.shownRankCounter[1];
        // shownRankCounter[1] is a flattened rank-by-item grid with cell rank * count + item
        // index; for each rank the item whose cell is 1 is taken, so with five items rank 2 reads
        // cells 10 to 14.
        var swarm = items.Select((_, rank) => items[items.FindIndex(item => shown[rank * items.Count + items.IndexOf(item)] == 1)]);
        Assert.Equal(swarm, Tiles);
        // Moves are counted as trajectory points beyond the first two, divided by
        // waypointsPerMove; the moves allowed are half of these rounded up, so 3 moves allow 2.
        int moves = (Find<GroupCursorController>("Group Cursor").trajectoryQueue.trajectory.Count - 2) / GroupCursorController.waypointsPerMove;
        Assert.True(moves >= 2);
        Assert.Equal((moves + 1) / 2, Find<CounterController>("Move Counter").maxFlips);
        Assert.Equal("", Run("click Get Started"));
    }

    [Fact]
    public void TheFollowUpAnswerReachesTheServer()
    {
        ReachSecondRound();

        Run("click Submit Ranking", "frames 100");
        Assert.StartsWith("How confident are you that " + Tiles[0] + " belongs in the highest position?", Find<TMP_Text>("Title").text);
        Run("slide Top Slider 80", "click Submit Confidence", "frames 100");

        // The session key is not known, so a wildcard matches it.
        var confidence = Stored("Sessions.*.ConfidenceResponses[0]");
        Assert.Equal(1, (int)confidence["page"]);
        Assert.Equal(80f, (float)confidence["responses"][0]);
    }

    [Fact]
    public void TheEndScreenFollowsTheLastPage()
    {
        // One question and one round make page 0 the last page.
        StartRanking(@"{ ""responsesPerRound"": 1, ""numRounds"": 1, ""questions"": [
            { ""settings"": { ""text"": ""Rank the rivers"", ""flipsPerRound"": [2], ""objects"": [""Nile"", ""Rhine"", ""Volga""] } } ] }");

        Run("click Submit Ranking");

        Assert.Equal("The session is over. Thank you for taking part!", Find<TMP_Text>("End Text").text);
        Assert.Null(GameObject.Find("QuestionScreen"));
    }

    [Fact]
    public void TheSessionIsBackedUpInFirebase()
    {
        StartRanking();
        var submitted = Tiles;

        Run("click Submit Ranking", "frames 100");

        var response = Stored("Sessions.*.QuestionResponses[0]");
        Assert.Equal("Ann", (string)response["user"]["username"]);
        Assert.Equal(submitted, response["finalList"].ToObject<List<string>>());
        Assert.Equal(1, (int)Stored("Sessions.*.AggregationLog[0].page"));
    }
}

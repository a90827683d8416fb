/*
 * Each test builds its own objects, mostly a game state started through StartGameState from the
 * two-question settings below, and checks one server rule against values worked out by hand.
 * Several tests feed responses through AddResponse or UpdateQuestionResponseCount before reading
 * the counters, the active page or a ranking; the others call a single helper of the game state,
 * the page queue or the request queue directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// The server's rules: the page queue, the counters, the convictions, when a page opens and how rankings are aggregated.
/// </summary>
public class AggregationRuleTests : EngineTest
{
    // Two questions of three and two items over two rounds: pages P0 R0, P1 R0, P0 R1, P1 R1.
    static SessionSettings TwoQuestions(AggregationMechanism mechanism = AggregationMechanism.probabilistic) => new SessionSettings
    {
        responsesPerRound = 2,
        numRounds = 2,
        aggregationMechanism = mechanism,
        questions = { Question("P", "A", "B", "C"), Question("R", "X", "Y") },
    };

    /// <summary>
    /// Builds a response to the given page by a user named U, passing the final list as both of the
    /// first two lists; previous and moved default to empty lists and movesAllotted to 2.
    /// </summary>
    static QuestionResponse Response(int page, List<string> final, List<string> previous = null, List<string> moved = null, int movesAllotted = 2) =>
        new QuestionResponse(page, new User { username = "U" }, final, final, previous ?? new List<string>(), moved ?? new List<string>(), movesAllotted);

    /// <summary>
    /// With serialLoad off the queue takes both questions in each round before the next round; with
    /// it on, one question runs through all its rounds before the other starts.
    /// </summary>
    [Theory]
    [InlineData(false, "P R P R", "0 0 1 1")]
    [InlineData(true, "P P R R", "0 1 0 1")]
    public void PageQueueAsksRoundAfterRoundOrQuestionAfterQuestion(bool serialLoad, string texts, string rounds)
    {
        var settings = TwoQuestions();
        settings.serialLoad = serialLoad;

        var queue = new PageQueue(settings);

        Assert.Equal(Items(texts), queue.questions.Select(q => q.settings.text));
        Assert.Equal(Items(rounds).Select(int.Parse), queue.rounds);
    }

    [Fact]
    public void CountersHoldItemsTimesItemsCellsPerPage()
    {
        // Three items give 3 × 3 = 9 cells per page and two items give 2 × 2 = 4, listed for the
        // pages in queue order P0, R0, P1, R1.
        var gameState = StartGameState(TwoQuestions());

        Assert.Equal(new[] { 9, 4, 9, 4 }, gameState.receivedRankCounter.Select(c => c.Length));
        Assert.Equal(new[] { 9, 4, 9, 4 }, gameState.shownRankCounter.Select(c => c.Length));
    }

    // Cells are rank * 3 + item (A = 0, B = 1, C = 2). In round 1 the previous round's list is A B C and the user moved A.
    [Theory]
    [InlineData(0, 2, new float[] { 0, 1, 0, 0, 0, 1, 1, 0, 0 })]
    [InlineData(2, 1, new float[] { 1f / 3, 1f / 3, 0, 0, 2f / 3, 1f / 3, 2f / 3, 0, 2f / 3 })]
    [InlineData(2, 2, new float[] { 1f / 3, 1f / 2, 0, 0, 1f / 2, 1f / 2, 2f / 3, 0, 1f / 2 })]
    public void ResponseAddsConvictionsByRoundAndByWhatTheUserMoved(int page, int movesAllotted, float[] convictions)
    {
        var gameState = StartGameState(TwoQuestions());
        // B C A puts B at rank 0, C at rank 1 and A at rank 2, so in round 0 (page 0) cells 0*3+1
        // = 1, 1*3+2 = 5 and 2*3+0 = 6 get 1 each; on page 2 the values also change with
        // movesAllotted.
        var response = Response(page, Items("B C A"), Items("A B C"), Items("A"), movesAllotted);

        gameState.UpdateQuestionResponseCount(response);

        // The same values must reach both the response and the page's received counter; the
        // tolerance is needed because thirds are not exact in float.
        Assert.Equal(convictions, response.convictions, (a, b) => System.Math.Abs(a - b) < 1e-6);
        Assert.Equal(convictions, gameState.receivedRankCounter[page], (a, b) => System.Math.Abs(a - b) < 1e-6);
    }

    [Fact]
    public void NextPageOpensAtOnceInRoundZeroAndLaterOnlyWithEnoughResponsesToTheQuestionsPreviousRound()
    {
        var gameState = StartGameState(TwoQuestions());

        // Page 0 is round 0, so its first response opens page 1 at once; page 2 is P's round 1 and
        // opens only once P's round 0 has responsesPerRound = 2 responses.
        gameState.AddResponse(Response(0, Items("A B C")), null);
        Assert.Equal(1, gameState.activePageID);
        gameState.AddResponse(Response(1, Items("X Y")), null);
        Assert.Equal(1, gameState.activePageID);
        gameState.AddResponse(Response(0, Items("C B A")), null);
        Assert.Equal(2, gameState.activePageID);
    }

    // Clipping everything leaves no weight to draw by, so the items are drawn at random from those not yet chosen.
    [Theory]
    [InlineData(0.1f)]
    [InlineData(1f)]
    public void ProbabilisticRankingIsAPermutationOfThePagesItems(float clipping)
    {
        var settings = TwoQuestions();
        settings.clipping = clipping;
        var gameState = StartGameState(settings);
        gameState.AddResponse(Response(0, Items("A B C")), null);
        gameState.AddResponse(Response(0, Items("C A B")), null);

        // Fifty draws for different users check that each ranking holds A, B and C exactly once,
        // whatever the draw.
        for (int i = 0; i < 50; i++)
            Assert.Equal(Items("A B C"), gameState.GetPageRanking(2, new User { username = "V" + i }).OrderBy(o => o));
    }

    [Fact]
    public void BootstrappingFromTheUsersOwnResponseAloneGivesTheirRanking()
    {
        var gameState = StartGameState(TwoQuestions(AggregationMechanism.bootstrapping));
        var response = Response(0, Items("C A B"));
        gameState.AddResponse(response, null);

        List<string> ranking = null;
        // Running on a background thread joined with a five-second limit turns a bootstrap that
        // does not return into a failed assertion instead of a stuck test run.
        var bootstrap = new Thread(() => ranking = gameState.GetBootstrappedRanking(2, response.user)) { IsBackground = true };
        bootstrap.Start();

        Assert.True(bootstrap.Join(5000), "the bootstrap never ends");
        Assert.Equal(Items("C A B"), ranking);
    }

    [Theory]
    [InlineData(AggregationMechanism.probabilistic, 1, true)]
    [InlineData(AggregationMechanism.hyperswarm, 3, false)]
    [InlineData(AggregationMechanism.bootstrapping, 5, false)]
    public void EachMechanismCountsItsResponsesAndOnlyProbabilisticAggregationIsServed(AggregationMechanism mechanism, int counted, bool served)
    {
        var gameState = StartGameState(TwoQuestions(mechanism));
        gameState.AddResponse(Response(0, Items("A B C")), null);
        gameState.AddResponse(Response(0, Items("C A B")), null);

        // After the same two responses to page 0, page 2 counts 1, 3 or 5 responses depending on
        // the mechanism.
        Assert.Equal(counted, gameState.GetNumResponsesInAggregation(2));
        Assert.Equal(served, gameState.GetPageRanking(2, new User()) != null);
        // Page 1 is a round 0 page, so a ranking comes back for it under every mechanism.
        Assert.NotNull(gameState.GetPageRanking(1, new User()));
    }

    [Theory]
    [InlineData(2, 0)]
    [InlineData(3, 1)]
    [InlineData(1, 0)]
    public void LastInstanceOfAQuestionIsItsPreviousPageElseZero(int page, int expected)
    {
        // Page 2 (P, round 1) finds page 0 and page 3 (R, round 1) finds page 1; page 1 is R's
        // first page and gives 0.
        var gameState = StartGameState(TwoQuestions());

        Assert.Equal(expected, gameState.FindLastInstanceOfQuestion(page));
    }

    [Theory]
    [InlineData(0, "2")]
    [InlineData(1, "3")]
    [InlineData(2, "2 1")]
    [InlineData(4, "2 3 1 4 0")]
    public void RanksToAggregateAlternateUntilTheLastRank(int rankIndex, string expected)
    {
        var gameState = StartGameState(TwoQuestions());

        // From the ranks 2 3 1 4 0, index 0 gives 2, index 1 gives 3, index 2 gives 2 then 1, and
        // index 4 gives all five in their given order.
        Assert.Equal(Items(expected).Select(int.Parse), gameState.GetRanksToAggregate(new List<int> { 2, 3, 1, 4, 0 }, rankIndex));
    }

    [Fact]
    public void CountsBelowTheClippingShareAreDroppedAndAZeroSumGivesZeroFrequencies()
    {
        var gameState = StartGameState(TwoQuestions());

        // Of 5, 0.4, 4.6 and -1 only 5 and 4.6 are kept; 1 and 3 out of a sum of 4 give 0.25 and
        // 0.75, and a sum of 0 gives all zeros instead of a division by zero.
        Assert.Equal(new[] { 5f, 0f, 4.6f, 0f }, gameState.ClipCounts(new[] { 5f, 0.4f, 4.6f, -1f }));
        Assert.Equal(new[] { 0.25f, 0.75f }, gameState.ArrayToFrequency(new[] { 1f, 3f }));
        Assert.Equal(new[] { 0f, 0f }, gameState.ArrayToFrequency(new[] { 0f, 0f }));
    }

    [Fact]
    public void RequestQueueServesOnlyRequestsUpToTheActivePage()
    {
        var queue = new AggregationRequestQueue();
        var requests = Enumerable.Range(1, 3).Select(page => new AggregationRequest(new User(), page, null)).ToList();
        requests.ForEach(queue.AddRequestToQueue);

        // Requests for pages 1 to 3 with active page 2: the first two are served, and resolving
        // the first leaves only the second.
        Assert.Equal(requests.Take(2), queue.GetAvailableRequests(2));
        queue.ResolveRequest(requests[0], Items("A B"));
        Assert.Equal(new[] { requests[1] }, queue.GetAvailableRequests(2));
    }
}

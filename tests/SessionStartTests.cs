/*
 * Starts a server from the HUD on a stored set of two questions and two rounds and checks the
 * pages it builds.
 */
using System.Linq;
using Xunit;

public class SessionStartTests : HostTest
{
    [Fact]
    public void ServerStartedFromTheHudBuildsThePagesOfTheStoredQuestionSet()
    {
        StoreQuestionSet(@"{ ""responsesPerRound"": 2, ""numRounds"": 2, ""questions"": [
            { ""settings"": { ""text"": ""Rank the planets"", ""flipsPerRound"": [2, 1], ""objects"": [""Mars"", ""Venus"", ""Earth""] } },
            { ""settings"": { ""text"": ""Rank the rivers"", ""flipsPerRound"": [2, 1], ""objects"": [""Nile"", ""Rhine""] } } ] }");

        Run("hud Server Only", "frames 1");

        Assert.Equal(4, GameState.numPages);
        // Pages run round by round, each round holding every question, so page 3 is round 1 of the
        // second question, the rivers.
        Assert.Equal(new[] { 0, 0, 1, 1 }, GameState.pageRounds.ToArray());
        Assert.Equal(new[] { 0, 1, 0, 1 }, GameState.pageQuestionIDs.ToArray());
        Assert.Equal(new[] { "Nile", "Rhine" }, GameState.pageSettings[3].objects);
        // The minimum comes from responsesPerRound.
        Assert.Equal(2, GameState.minResponsesToNextRound);
    }
}

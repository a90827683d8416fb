/*
 * Runs the moderator and tester scenes on the stored tester question set, checking the moderator's
 * page listing and online count, the bias the aggregation tester logs per trial, and that a second
 * posted response is stored beside the first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class ModeratorAndTesterTests : HostTest
{
    [Fact]
    public void TheModeratorViewListsEveryPageWithItsResponsesAndTheUsersOnline()
    {
        StoreQuestionSet(File.ReadAllText(testerSetPath));

        // The moderator loads first, then the tester, and 400 frames let the tester submit its
        // responses.
        Run("address localhost", "hud Host (Server + Client)", "load moderator", "frames 2", "load tester", "frames 400");

        string screen = Run("show");
        Assert.Equal(3, Regex.Matches(screen, "Question Text: Rank these rivers by length, longest first").Count);
        Assert.Contains("Round ID/Value: 1\nPage/Value: 1\nResponses/Value: 10", screen);
        Assert.Contains("Round ID/Value: 3\nPage/Value: 3\nResponses/Value: 10", screen);
        Assert.Contains("Moderator Interface    |    Users Online: 1", screen);
    }

    [Fact]
    public void TheAggregationTesterLogsABiasForEachTrial()
    {
        StoreQuestionSet(File.ReadAllText(testerSetPath));
        var log = new StringWriter();
        var console = Console.Error;
        // Standard error is swapped for a buffer to capture the log, and restored in finally so
        // later code writes to the real stream even if Run throws.
        Console.SetError(log);
        try
        {
            Run("load tester", "hud Host (Server + Client)", "frames 400");
        }
        finally
        {
            Console.SetError(console);
        }

        var biases = Regex.Matches(log.ToString(), @"Calculated bias: (\S+)").Select(m => float.Parse(m.Groups[1].Value)).ToList();
        Assert.Equal(5, biases.Count);
        // Five trials each log a bias, all between 0 and 2.
        Assert.All(biases, bias => Assert.InRange(bias, 0f, 2f));
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void PostResponseAddsASecondResponseBesideTheFirst()
    {
        StoreQuestionSet(File.ReadAllText(samplePath));
        Run("hud Server Only");
        var database = Find<DatabaseAccessor>("DatabaseAccessor(Clone)");
        var order = database.currentQuestion.settings.objects;

        foreach (var name in new[] { "Ann", "Bob" })
            database.PostResponse(new QuestionResponse(0, new User { username = name }, order, order, new List<string>(), new List<string>(), 2), database.currentQuestion);

        // Responses are stored under the question's text, in posting order.
        var responses = Stored("responses")["Rank these cities by population, largest first"]["responses"];
        Assert.Equal(new[] { "Ann", "Bob" }, responses.Select(r => (string)r["user"]["username"]));
    }
}

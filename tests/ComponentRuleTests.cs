/*
 * Checks single components built directly on fresh GameObjects rather than through a loaded scene:
 * ranking sanitizing, the bounded random start order, move wording in polled instructions,
 * follow-up titles, and flips per round. Only the sanitizing test needs a server-backed game
 * state, which StartGameState builds from a one-question session.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the participant's screen parts: the ranking submitted, the random start order, the texts shown, the moves per round.
/// </summary>
public class ComponentRuleTests : EngineTest
{
    [Fact]
    public void SanitizedRankingDropsDuplicatesAndUnknownItemsAndAppendsMissingOnes()
    {
        var flipChart = new GameObject("QuestionScreen").AddComponent<FlipChartController>();
        flipChart.gameState = StartGameState(new SessionSettings { questions = { Question("P", "A", "B", "C") } });

        // B is repeated and X is not among the question's items, so the first B and A are kept,
        // the second B and X are dropped, and the missing C is appended, giving B A C.
        Assert.Equal(Items("B A C"), flipChart.SanitizeRanking(Items("B B X A"), 0));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(4)]
    public void RandomOrderMovesNoItemUpByMaxMovementOrMore(int maxMovement)
    {
        var flipChart = new GameObject("QuestionScreen").AddComponent<FlipChartController>();
        var items = Items("A B C D E F");

        for (int trial = 0; trial < 50; trial++)
        {
            var order = flipChart.RandomizeOrder(items, maxMovement);
            Assert.Equal(items, order.OrderBy(o => o));
            // An item may rise fewer than maxMovement places: with maxMovement 2, the item at
            // index 4 must land at index 3 or later.
            Assert.All(items, item => Assert.True(order.IndexOf(item) > items.IndexOf(item) - maxMovement));
        }
    }

    [Theory]
    [InlineData(1, "<b>1 move</b>")]
    [InlineData(3, "<b>3 moves</b>")]
    [InlineData(-1, "<b>4 moves</b>")]
    public void PolledInstructionsSayMoveOrMovesKeepingTheLastCountWhenNoneIsGiven(int flipsAvailable, string expected)
    {
        var instructions = new GameObject("Instructions").AddComponent<InstructionController>();
        instructions.topInstructionText = instructions.gameObject.AddComponent<TMP_Text>();
        instructions.SetPolledInstructions1(1, 2, Items("A B"), 4, 1);

        // With -1 no new count is given, so the text keeps the 4 from the set-up call; 1 and 3
        // show the singular and plural wording.
        instructions.SetPolledInstructions2(-1, flipsAvailable);

        Assert.Contains(expected, instructions.topInstructionText.text);
    }

    [Theory]
    [InlineData(RankingType.top, true, "Nile at [position] is the correct answer?")]
    [InlineData(RankingType.ordered, true, "Nile at highest")]
    [InlineData(RankingType.ordered, false, "Nile at lowest")]
    public void FollowUpTitleNamesTheAnswerAndItsPosition(RankingType rankingType, bool isTopChoice, string expected)
    {
        var question = new GameObject("Top Question");
        // Adding the controller while the object is inactive defers Unity's Awake until
        // activation, when the Title and Readout children already exist.
        question.SetActive(false);
        foreach (var name in new[] { "Title", "Readout" })
            new GameObject(name).AddComponent<TMP_Text>().transform.SetParent(question.transform);
        var controller = question.AddComponent<FollowUpQuestionController>();
        question.SetActive(true);

        // For a top ranking the [position] token stays and a question suffix is added; for an
        // ordered ranking it becomes highest or lowest by isTopChoice.
        controller.SetTitle("Nile", "[answer] at [position]", rankingType, isTopChoice);

        Assert.Equal(expected, question.transform.Find("Title").GetComponent<TMP_Text>().text);
    }

    [Theory]
    [InlineData(3, "3 2 1")]
    [InlineData(7, "7 3 1")]
    [InlineData(11, "2 2")]
    public void FlipsPerRoundFollowTheNumberOfItems(int itemCount, string flips)
    {
        var question = Question("P", Enumerable.Range(0, itemCount).Select(i => "I" + i).ToArray());

        question.RecalculateFlipCount();

        // Three items give 3 2 1 and seven give 7 3 1, while eleven keep the 2 2 list the Question
        // helper starts with.
        Assert.Equal(Items(flips).Select(int.Parse), question.settings.flipsPerRound);
    }
}

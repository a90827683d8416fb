/*
 * Exercises the participant list and move counter after a host session has logged Ann in, covering
 * flip counting, the limit in flips mode, undo and the counter's wording. LoadList loads items A
 * to E with a chosen limit before drag commands drive each rule.
 */
using TMPro;
using Xunit;

/// <summary>
/// The moves and flips of the participant's list, on the tiles of the participant scene.
/// </summary>
public class ListRuleTests : HostTest
{
    readonly ListController list;
    readonly CounterController counter;

    public ListRuleTests()
    {
        Run("hud Host (Server + Client)", "load participant", "type Ann", "click Submit", "frames 1");
        list = Find<ListController>("FlipChart Scroll View");
        counter = Find<CounterController>("Move Counter");
    }

    void LoadList(bool useFlips, int limit)
    {
        list.Init(Items("A B C D E"), false, useFlips);
        counter.Init(limit, useFlips);
        list.enforceFlipLimit = true;
        Run("frames 1");
    }

    [Theory]
    [InlineData("A B C D", 0)]
    [InlineData("B C A D", 2)]
    [InlineData("D C B A", 4)]
    public void FlipsCountHowFarEachItemWentDown(string order, int flips)
    {
        // Flips sum how far items moved down: in B C A D, A drops two places; in D C B A, A drops
        // three and B one, giving 4.
        Assert.Equal(flips, ListController.CalculateFlips(Items("A B C D"), Items(order)));
    }

    [Theory]
    [InlineData(false, "B C A D E", "0 Flips Remaining")]
    [InlineData(true, "A B C D E", "2 Flips Remaining")]
    public void InFlipsModeAMovePastTheLimitIsRevertedToTheLimitOrUndone(bool illegalMoveReverts, string order, string counterText)
    {
        LoadList(true, 2);
        list.illegalMoveReverts = illegalMoveReverts;

        // Moving A to position 5, the bottom, would cost four flips against a limit of two; one
        // setting clamps it to index 2, using both flips, and the other undoes it, leaving both.
        Run("drag A 5", "frames 1");

        Assert.Equal(Items(order), list.GetCurrentOrder());
        Assert.Equal(Items(order), list.moveHistory.GetCurrentMove());
        Assert.Equal(counterText, Find<TMP_Text>("Moves Remaining").text);
    }

    [Fact]
    public void UndoGoesBackToTheFirstOrderAndNoFurtherAndEachMovedItemCountsOnce()
    {
        LoadList(false, 5);

        Run("drag B 1", "frames 1", "drag B 3", "frames 1", "drag D 1", "frames 1");
        // B moved twice but is listed once, and in the order of first move.
        Assert.Equal(Items("B D"), list.GetMovedItems());

        Run("click Undo", "click Undo", "click Undo");
        Assert.Equal(Items("A B C D E"), list.GetCurrentOrder());
        Assert.Empty(list.GetMovedItems());
        // Three undos reach the first order, so the button is disabled and a fourth is refused.
        Assert.Equal("Undo is not interactable", Run("click Undo"));
    }

    [Theory]
    [InlineData(false, 1, "1 Moves Remaining")]
    [InlineData(false, 3, "No Moves left")]
    [InlineData(true, 0, "2 Flips Remaining")]
    public void CounterTellsWhatIsLeftUnderTheLimitAndNothingOverIt(bool useFlips, int used, string text)
    {
        counter.Init(2, useFlips);

        // Over the limit, 3 used of 2, the text reads No Moves left rather than a negative count.
        counter.RedrawFlips(used);

        Assert.Equal(text, Find<TMP_Text>("Moves Remaining").text);
    }
}

/*
 * Writes the instruction line above the chart for the demo, first-round and later-round stages.
 * The two polled steps share state: SetPolledInstructions1 stores the move budget and move count,
 * and SetPolledInstructions2 reuses them when called with non-positive arguments, as
 * FlipChartController does with -1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InstructionController : MonoBehaviour
{
    public TMP_Text topInstructionText;
    public ButtonController buttonController;
    public RectTransform flipChartScrollView;

    /// <summary>
    /// Move budget and move count remembered between the two polled instruction steps.
    /// </summary>
    int numFlipsAvailable;
    int numFlipsMadeToUserRanking;

    public void Init()
    {
    }

    public void SetOverviewInstructions()
    {
        string outputString = "When using FlipChart your job is to create the best " +
            "<b>ranking</b> you can by <b>dragging tiles</b> up and down. Click 'Show Animation' to see an example.";
        topInstructionText.text = outputString;
    }

    public void SetOverviewInstructions2()
    {
        string outputString =
            "There's a catch: you're only allowed a <b>limited number of moves</b> (as shown in blue) each round.\nThis means you must choose your moves carefully.";
        topInstructionText.text = outputString;
    }

    public void SetPolledInstructions1(int round, int responsesToLastRound, List<string> items, int numFlips, int flipsMadeToUserRanking)
    {
        this.numFlipsAvailable = numFlips;
        this.numFlipsMadeToUserRanking = flipsMadeToUserRanking;
        string outputString = string.Format(
                    "In <b>Round {0}</b> you created the above ranking.\n" +
                    "We combined your ranking with <b>{1}</b> other random users' rankings to create a Swarm Ranking.", round, responsesToLastRound);
        topInstructionText.text = outputString;
    }

    public void SetPolledInstructions2(int NumMovesMade = -1, int flipsAvailable = -1)
    {
        // Arguments of zero or below keep the stored values.
        if (NumMovesMade > 0)
            this.numFlipsMadeToUserRanking = NumMovesMade;
        if (flipsAvailable > 0)
            this.numFlipsAvailable = flipsAvailable;
        // Singular only for exactly one: 1 gives "1 move", while 0 or 3 give "moves".
        string flipsText = this.numFlipsAvailable.ToString() + " " + (this.numFlipsAvailable != 1 ? "moves" : "move");
        var outputString = "Using no more than " + "<b>" + flipsText + "</b>, optimize the" +
                           "\norder of the Swarm Ranking ranking above.";
        topInstructionText.text = outputString;
    }

    public void SetDefaultInstructions(int numFlips)
    {
        string outputString = string.Format("Using no more than <b>{0} moves</b>, optimize the order of this list.", numFlips);
        topInstructionText.text = outputString;
    }

    public void ToggleInstructions(bool show)
    {
        // Shows or hides the whole instruction object, not just its text.
        this.gameObject.SetActive(show);
    }
}

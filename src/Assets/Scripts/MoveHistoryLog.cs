/*
 * Stack of list orders with undo. moveHistory and elementMoveHistory grow and shrink together, one
 * entry per recorded order, paired with the element dropped to reach it (null for the start order
 * and for flip-mode moves). uneditedMoveHistory only grows, and each undo call adds an "undo"
 * marker to it. The first entry is the start order and is never removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MoveHistoryLog
{
    List<List<string>> moveHistory;
    List<List<string>> uneditedMoveHistory;
    List<ListElement> elementMoveHistory;
    public MoveHistoryLog(List<string> startConfiguration)
    {
        moveHistory = new List<List<string>>();
        elementMoveHistory = new List<ListElement>();
        uneditedMoveHistory = new List<List<string>>();
        AddMove(startConfiguration);
    }

    public void MaybeAddMove(List<string> newConfiguration, ListElement lastDroppedElement = null)
    {
        // Consecutive identical orders are stored once.
        if(!moveHistory[moveHistory.Count-1].SequenceEqual(newConfiguration))
        {
            AddMove(newConfiguration, lastDroppedElement);
        }
    }

    public void AddMove(List<string> newConfiguration, ListElement lastDroppedElement = null)
    {
        // The list reference is stored as given, not copied.
        moveHistory.Add(newConfiguration);
        elementMoveHistory.Add(lastDroppedElement);
        uneditedMoveHistory.Add(newConfiguration);
    }

    public List<string> GetCurrentMove()
    {
        return moveHistory[moveHistory.Count - 1];
    }

    public List<string> GetLastCompleteMove()
    {
        return moveHistory[moveHistory.Count - 1];
    }

    public List<List<string>> GetMoveHistory()
    {
        return moveHistory;
    }

    private bool IsItemInInitialLocation(ListElement item)
    {
        return moveHistory[0].FindIndex(o => o == item.name) == moveHistory[moveHistory.Count - 1].FindIndex(o => o == item.name);
    }

    /// <summary>
    /// An element counts as moved while any remaining history entry names it, so undoing its move
    /// clears the mark.
    /// </summary>
    public bool HasItemBeenMoved(ListElement item)
    {
        if (elementMoveHistory.Contains(item))
        {
            return true;
        }
        return false;
    }

    public bool CanUndo()
    {
        return moveHistory.Count > 1;
    }

    public List<string> Undo()
    {
        uneditedMoveHistory.Add(new List<string>() { "undo" });
        if (moveHistory.Count > 1)
        {
            moveHistory.RemoveAt(moveHistory.Count - 1);
            elementMoveHistory.RemoveAt(elementMoveHistory.Count - 1);
        }

        return moveHistory[moveHistory.Count - 1];

    }


}

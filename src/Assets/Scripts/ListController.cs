/*
 * Keeps a reorderable UI list of ListElement children in step with a MoveHistoryLog and a counter.
 * Init or LoadNewList rebuilds the children from a list of names. Drag handlers call
 * LogMoveNextFrame, and the next Update reads the sibling order, records it, relabels ranks and
 * counts either flips (summed downward displacement from the original order) or moved items. When
 * enforceFlipLimit is set, an over-limit state against counter.maxFlips is undone or the dropped
 * element is pushed back. Undo restores sibling order from the history by name, so item names must
 * be unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class ListController : MonoBehaviour
{
    /// <summary>
    /// Elements in creation order; ranks come from sibling order, so after a drag this list's order
    /// is not the display order.
    /// </summary>
    private List<ListElement> listElements = new List<ListElement>();
    /// <summary>
    /// Order passed to the last Init or LoadNewList; flips are measured against it.
    /// </summary>
    private List<string> originalOrder;
    private List<string> currentOrder;

    /// <summary>
    /// Set by the drag callbacks and consumed once by MaybeLogMove in the next Update.
    /// </summary>
    private bool logMoveNextFrame = false;
    
    public Button undoButton;
    public ListElement listElementPrefab;
    public bool illegalMoveReverts;  //blocks user if move exceed flips allotment 
    private bool useFlips = false;
    public bool enforceFlipLimit = false;
    public CounterController counter;
    /// <summary>
    /// Element from the most recent drop; RevertIllegalMove needs it, and the parameterless
    /// LogMoveNextFrame overload leaves it unchanged.
    /// </summary>
    private ListElement lastDroppedElement;


    public MoveHistoryLog moveHistory;


    public void Init(List<string> objects, bool showPoints, bool useFlipsNotMoves)
    {
        useFlips = useFlipsNotMoves;
        ListElementSettings settings = new ListElementSettings(showPoints, useFlipsNotMoves);
        DestroyAllListElements();
        CreateListElements(objects, settings);
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children still exist while this runs.
    /// Elements under the parent are removed as well, which covers ones that are no longer parented
    /// to this object.
    /// </summary>
    private void DestroyAllListElements()
    {
        foreach (ListElement o in transform.GetComponentsInChildren<ListElement>())
        {
            Destroy(o.gameObject);
        }

        foreach (ListElement l in listElements)
        {
            Destroy(l.gameObject);
        }
        listElements.Clear();

        foreach (ListElement o in transform.parent.GetComponentsInChildren<ListElement>())
        {
            Destroy(o.gameObject);
        }
    }

    private void CreateListElements(List<string> itemNames, ListElementSettings settings)
    {
        listElements = new List<ListElement>();
        for (int i = 0; i < itemNames.Count; i++)
        {
            ListElement newElement = Instantiate(listElementPrefab, transform);
            newElement.Init(itemNames[i], i + 1, settings);
            listElements.Add(newElement);
        }

        // Both fields and the first history entry refer to the caller's list object, not a copy;
        // currentOrder is replaced by a fresh list on the next Update.
        originalOrder = itemNames;
        currentOrder = itemNames;

        moveHistory = new MoveHistoryLog(originalOrder);
    }

    public void LoadNewList(List<string> currentItems, bool showPoints)
    {
        DestroyAllListElements();
        ListElementSettings settings = new ListElementSettings(showPoints, useFlips);
        CreateListElements(currentItems, settings);
    }

    private void MaybeLogMove()
    {
        if (logMoveNextFrame)
        {
            logMoveNextFrame = false;
            UpdateLabels();
            if (useFlips)
            {
                // In flip mode the count is recomputed from the live order, and what happens next
                // depends on illegalMoveReverts and enforceFlipLimit.
                int numFlips = UpdateFlipCount();
                if (!illegalMoveReverts)
                {
                    MaybeRevertFlips(numFlips);
                    moveHistory.MaybeAddMove(currentOrder, null);
                } else
                {
                    moveHistory.MaybeAddMove(currentOrder, null);
                    if(IsIllegalState())
                    {
                        Undo();
                    }
                }

            }
            else
            {
                // Move mode passes the dropped element so HasItemBeenMoved can mark it; an
                // over-limit order is logged first and then undone, which also removes it from the
                // history.
                moveHistory.MaybeAddMove(currentOrder, lastDroppedElement);
                UpdateLabels();
                if (IsIllegalState())
                {
                    Undo();
                }
                UpdateLabels();
                UpdateMoveCount();
            }
            undoButton.interactable = moveHistory.CanUndo();
        }
    }

    public void MaybeRevertFlips(int numFlips)
    {
        if (enforceFlipLimit)
        {
            RevertFlips(numFlips);
        }
    }

    public void LogMoveNextFrame(ReorderableListEventStruct s)
    {
        lastDroppedElement = s.DroppedObject.GetComponent<ListElement>();
        logMoveNextFrame = true;
    }


    public void LogMoveNextFrame(ListElement droppedListElement)
    {
        lastDroppedElement = droppedListElement;
        logMoveNextFrame = true;
    }

    public void LogMoveNextFrame()
    {
        logMoveNextFrame = true;
    }

    /// <summary>
    /// While this is above zero, UpdateLabels changes ranks without the flip animation; Update
    /// lowers it by one each frame.
    /// </summary>
    public int framesToNotAnimate = 0;
    public void SetNoFlipFrames(int n)
    {
        framesToNotAnimate = n;
        Debug.Log("No flip: ");
    }

    public void UpdateLabels()
    {
        // Ranks are 1-based and follow the hierarchy order of the children, which is their sibling
        // order.
        int newRank = 1;
        foreach (ListElement o in GetComponentsInChildren<ListElement>())
        {
            o.UpdateRank(newRank, true, framesToNotAnimate == 0);
            newRank += 1;
        }

        if (!useFlips)
        {
            foreach (ListElement element in listElements)
            {
                element.hasBeenMoved = moveHistory.HasItemBeenMoved(element);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        // The order is read every frame before MaybeLogMove, so a logged move sees the hierarchy
        // after the drop has been applied.
        currentOrder = GetCurrentOrder();
        MaybeLogMove();
        if(framesToNotAnimate > 0)
        {
            framesToNotAnimate--;
        }
    }

    private int CalculateCurrentFlips()
    {
        return CalculateFlips(originalOrder, currentOrder);
    }


    /// <summary>
    /// Sums how far each item of order1 has moved down in order2; upward moves add nothing. For
    /// order1 [A,B,C] and order2 [C,A,B]: A goes 0 to 1 (+1), B goes 1 to 2 (+1), C goes 2 to 0
    /// (0), so the result is 2. An item missing from order2 gets index -1 and adds nothing.
    /// </summary>
    public static int CalculateFlips(List<string> order1, List<string> order2)
    {
        int numFlips = 0;
        for (int i = 0; i < order1.Count; i++)
        {
            int currentItemIndex = order2.FindIndex(o => o == order1[i]);
            if (currentItemIndex > i)
            {
                numFlips += (currentItemIndex - i);
            }
        }
        return numFlips;
    }

    /// <summary>
    /// Update the flip/move counter
    /// </summary>
    public int UpdateFlipCount(bool dragging = false)
    {
        if (useFlips)
        {
            currentOrder = GetCurrentOrder();
            int numFlips = CalculateCurrentFlips();
            counter.RedrawFlips(numFlips);

            return numFlips;
        }
        else
        {
            return UpdateMoveCount(dragging);
        }
    }

    public int UpdateMoveCount(bool dragging = false)
    {
        // While a drag is in progress the pending move is counted early, so 2 moved items show as
        // 3.
        int numMoves = GetMoveCount() + (dragging ? 1 : 0);
        counter.RedrawFlips(numMoves);
        return numMoves;
    }

    public int GetMoveCount()
    {
        int count = 0;
        foreach (ListElement o in listElements)
        {
            if (o.hasBeenMoved)
            {
                count += 1;
            }
        }
        return count;
    }


    public List<string> GetMovedItems()
    {
        List<string> movedItems = new List<string>();
        foreach (ListElement o in listElements)
        {
            // Names already collected are skipped, so each moved name appears once.
            if (o.hasBeenMoved & !movedItems.Contains(o.name))
            {
                movedItems.Add(o.name);
            }
        }
        return movedItems;
    }

    private void RevertFlips(int numFlips)
    {
        // Example: 5 flips with maxFlips 3 gives 2 to take back; at or below the limit nothing
        // changes.
        int exceededFlipsBy = numFlips - counter.maxFlips;
        if (exceededFlipsBy > 0)
        {
            RevertIllegalMove(exceededFlipsBy);
        }
    }

    /// <summary>
    /// Both modes compare against counter.maxFlips: the flip count in flip mode, and the number of
    /// moved items in move mode.
    /// </summary>
    public bool IsIllegalState()
    {
        if (!enforceFlipLimit)
        {
            return false;
        }
        if (useFlips)
        {
            currentOrder = GetCurrentOrder();
            int numFlips = CalculateCurrentFlips();
            return numFlips > counter.maxFlips;
        } else
        {
            return GetMoveCount() > counter.maxFlips;
        }
    }


    private void RevertIllegalMove(int exceededFlipsBy)
    {

        // The element's position before this drop comes from the last logged order.
        int originalLocation = moveHistory.GetCurrentMove().FindIndex(o => o == lastDroppedElement.name);
        int currentLocation = currentOrder.FindIndex(o => o == lastDroppedElement.name);
        Debug.Log(string.Format("Original location: {0}, Current Location: {1}", originalLocation, currentLocation));
        // Steps the element back toward where it was by the excess. Example: moved down from 1 to
        // 4 with an excess of 2 gives index 2; moved up from 4 to 1 gives index 3.
        int newPosition = (currentLocation <= originalLocation) ? currentLocation + exceededFlipsBy : currentLocation - exceededFlipsBy;
        lastDroppedElement.gameObject.transform.SetSiblingIndex(newPosition);
        UpdateLabels();
        UpdateFlipCount();
    }

    public void AnimateNewRound(float baseDelay, float delayPerElement, float delayToEnd, float speed)
    {
        int numNewFlips = 0;
        string lastElementFlipped = "";
        
        foreach (ListElement o in listElements)
        {
            
        }

        ScrollRect scroll = GetComponentInParent<ScrollRect>();
        RectTransform parentRect =  transform.parent.GetComponent<RectTransform>();
        RectTransform childRect = GetComponent<RectTransform>();
        if (numNewFlips > 0)
        {
            if (childRect.rect.height > parentRect.rect.height)
            {
                int indexToView = listElements.FindIndex(o => o.name == lastElementFlipped);

                Debug.Log("todo: animate scrollbar");
            }
        }
    }

    /// <summary>
    /// Counts positions whose name differs from originalOrder, so [A,B,C] against [C,A,B] gives 3;
    /// originalOrder must have at least as many items as the current order.
    /// </summary>
    public int CalculateNumToFlip()
    {
        currentOrder = GetCurrentOrder();
        int numFlips = 0;
        for (int i = 0; i < currentOrder.Count; i++)
        {
            if (currentOrder[i] != originalOrder[i])
            {
                numFlips += 1;
            }
        }
        return numFlips;
    }

    public void Undo()
    {
    
        // The history always keeps its first entry, so an undo with nothing left to undo returns
        // the start order.
        List<string> newOrder = moveHistory.Undo();

        undoButton.interactable = moveHistory.CanUndo();
        // Setting sibling index i in increasing order leaves the children in newOrder's order;
        // every name must match an element in listElements or Find returns null.
        for (int i = 0; i < newOrder.Count; i++)
        {
            listElements.Find(o => o.name == newOrder[i]).transform.SetSiblingIndex(i);
        }
        currentOrder = newOrder;
        UpdateLabels();
        UpdateFlipCount();

    }

    /// <summary>
    /// Names in hierarchy order, built as a new list on each call.
    /// </summary>
    public List<string> GetCurrentOrder()
    {
        return (
            from o in GetComponentsInChildren<ListElement>()
            .ToList()
            select o.name
            ).ToList();
    }

    public List<ListElement> GetListElements()
    {
        return listElements;
    }
}

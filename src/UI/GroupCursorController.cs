using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum CursorMode { cursor, gantry }

[System.Serializable]
public class TrajectoryQueue
{
    public List<Vector3> trajectory = new List<Vector3>();
}

/// <summary>
/// Moves the tiles of a list from one order into another, one item at a time: the cursor runs along
/// the waypoints of each move and puts the tile at its new place as the move ends. At the end the done
/// button becomes interactable.
/// </summary>
public class GroupCursorController : MonoBehaviour
{
    /// <summary>
    /// Move k (from 0) fills trajectory indices 8k+1 to 8k+8, so Update applies it on reaching
    /// 8(k+1), the move's end point.
    /// </summary>
    public const int waypointsPerMove = 8;

    public float waypointsPerSecond = 16f;
    public CursorMode mode;
    public TrajectoryQueue trajectoryQueue = new TrajectoryQueue();

    List<ListElement> movedElements = new List<ListElement>();
    List<int> newIndices = new List<int>();
    Button doneButton;
    float speed;
    float progress;
    int movesDone;

    public void SetMode(CursorMode mode)
    {
        this.mode = mode;
    }

    public void DemonstrateReorder(List<ListElement> elements, List<string> fromOrder, List<string> toOrder, Button doneButton, Animator animator)
    {
        this.ReorderList(elements, fromOrder, toOrder, doneButton, animator, 1f);
    }

    /// <summary>
    /// Plans the moves from fromOrder to toOrder: the items that already stand in toOrder's order stay,
    /// each other item moves behind its predecessor in toOrder. Returns the number of moves.
    /// </summary>
    public int ReorderList(List<ListElement> elements, List<string> fromOrder, List<string> toOrder, Button doneButton, Animator animator, float speed)
    {
        // Slot positions in sibling order, so each index into order also indexes slots; elements
        // must cover every position of fromOrder.
        List<Vector3> slots = elements.OrderBy(o => o.transform.GetSiblingIndex()).Select(o => o.transform.position).ToList();
        List<string> order = new List<string>(fromOrder);
        // Taken from the untouched copy, before any move changes order.
        HashSet<string> staying = LongestRunInOrder(order, toOrder);

        this.doneButton = doneButton;
        this.speed = speed;
        this.progress = 0f;
        this.movesDone = 0;
        this.movedElements.Clear();
        this.newIndices.Clear();
        List<Vector3> trajectory = this.trajectoryQueue.trajectory;
        trajectory.Clear();
        // Index 0 is the cursor's own start, before the first move's waypoints.
        trajectory.Add(this.transform.position);

        for (int i = 0; i < toOrder.Count; i++)
        {
            if (staying.Contains(toOrder[i]))
                continue;
            int oldIndex = order.IndexOf(toOrder[i]);
            order.RemoveAt(oldIndex);
            // Found after the removal, so this is the predecessor's current place. The predecessor
            // already stands in its final relative place, because it stays or moved earlier.
            // Example: order A B C, toOrder B C A: B and C stay, A is removed (B C) and inserted
            // behind C at index 2.
            int newIndex = i == 0 ? 0 : order.IndexOf(toOrder[i - 1]) + 1;
            order.Insert(newIndex, toOrder[i]);

            for (int point = 0; point < waypointsPerMove; point++)
                trajectory.Add(slots[oldIndex] + (slots[newIndex] - slots[oldIndex]) * (point / (waypointsPerMove - 1f)));
            // Elements are matched to items by GameObject name.
            this.movedElements.Add(elements.Find(o => o.name == toOrder[i]));
            this.newIndices.Add(newIndex);
        }

        // The cursor ends where it began, and the last index marks the end of the whole animation.
        trajectory.Add(this.transform.position);
        return this.movedElements.Count;
    }

    /// <summary>
    /// The largest set of items whose order in fromOrder is already their order in toOrder.
    /// </summary>
    static HashSet<string> LongestRunInOrder(List<string> fromOrder, List<string> toOrder)
    {
        // With no items last stays -1, the walk back is skipped and the set is empty.
        int count = fromOrder.Count;
        int[] length = new int[count];
        int[] previous = new int[count];
        int last = -1;
        for (int i = 0; i < count; i++)
        {
            length[i] = 1;
            previous[i] = -1;
            for (int j = 0; j < i; j++)
            {
                // Runs must rise strictly in toOrder position. IndexOf inside the double loop
                // makes the cost grow as count cubed.
                if (toOrder.IndexOf(fromOrder[j]) < toOrder.IndexOf(fromOrder[i]) && length[j] + 1 > length[i])
                {
                    length[i] = length[j] + 1;
                    previous[i] = j;
                }
            }
            // On a tie the earliest ending run is kept.
            if (last < 0 || length[i] > length[last])
                last = i;
        }

        HashSet<string> run = new HashSet<string>();
        for (int i = last; i >= 0; i = previous[i])
            run.Add(fromOrder[i]);
        return run;
    }

    void Update()
    {
        // A null button means no animation is running, including after the last one finished.
        if (this.doneButton == null)
            return;

        List<Vector3> trajectory = this.trajectoryQueue.trajectory;
        this.progress += Time.deltaTime * this.waypointsPerSecond * this.speed;
        // Clamped so that progress past the end holds the cursor on the final waypoint.
        int reached = Mathf.Min((int)this.progress, trajectory.Count - 1);
        this.transform.position = trajectory[reached];

        // A long frame can pass several moves' end points; each is applied in turn so that sibling
        // indices follow the planned order.
        while (this.movesDone < this.movedElements.Count && reached >= waypointsPerMove * (this.movesDone + 1))
        {
            this.movedElements[this.movesDone].transform.SetSiblingIndex(this.newIndices[this.movesDone]);
            this.movesDone++;
        }

        // Clearing the button stops further updates, so the button is made interactable once only.
        if (reached == trajectory.Count - 1)
        {
            this.doneButton.interactable = true;
            this.doneButton = null;
        }
    }
}

/*
 * Shows a row of tick images and a label for how many flips or moves remain out of a fixed budget.
 * Init must run first: it picks the label word and the prefab from the useFlips flag, destroys old
 * ticks, builds one tick per allowed use and then draws the zero-used state. RedrawFlips then
 * recolours the ticks and rewrites the label whenever the used count changes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CounterController : MonoBehaviour
{
    private List<Image> ticks = new List<Image>();
    private Image tickPrefab;
    public Color onColor;
    public Color offColor;
    public Color textNormal;
    public Color textError;
    public GameObject tickParent;
    public int maxFlips;
    private TMP_Text text;


    public bool useFlipsNotMoves = true;

    string type;
    public void Init(int numFlips, bool useFlips)
    {
        useFlipsNotMoves = useFlips;
        this.type = useFlipsNotMoves ? "Flips" : "Moves";
        this.text = GetComponentInChildren<TMP_Text>();
        this.maxFlips = numFlips;
        // LoadTickPrefab reads useFlipsNotMoves, so the flag must be set above before this call.
        this.LoadTickPrefab();
        this.Reset();

        for (int i = 0; i < numFlips; i++)
        {
            Image newTick = Instantiate(this.tickPrefab, this.tickParent.transform);
            newTick.color = this.onColor;
            this.ticks.Add(newTick);
        }

        RedrawFlips(0);
    }

    void LoadTickPrefab() {
        if (this.useFlipsNotMoves) {
            this.tickPrefab = Resources.Load<Image>("Tick");
        } else {
            this.tickPrefab = Resources.Load<Image>("Move Icon");
        }
    }

    /// <summary>
    /// Redraw tick count for number of flips used
    /// </summary>
    /// <param name="flipsUsed"></param>
    public void RedrawFlips(int flipsUsed)
    {
        for (int i = 0; i < this.ticks.Count; i++)
        {
            if (i < flipsUsed) {
                this.ticks[i].color = this.offColor;
            } else {
                this.ticks[i].color = this.onColor;
            }
        }

        // Example: maxFlips 5 and flipsUsed 2 show "3 Flips Remaining", and flipsUsed 5 shows "0
        // Flips Remaining"; only values above 5 show the error text.
        if (flipsUsed <= maxFlips)
        {
            this.text.text = (maxFlips - flipsUsed) + " " + this.type + " Remaining";
            this.text.color = textNormal;
        }
        else
        {
            this.text.text = "No " + this.type + " left";
            this.text.color = textError;
        }
    }

    public void Reset()
    {
        foreach (Image img in this.ticks) {
            Destroy(img.gameObject);
        }
        this.ticks.Clear();
    }
}

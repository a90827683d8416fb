/*
 * Drives one follow-up slider question: it fills in the title from a template and shows the slider
 * value as a percentage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FollowUpQuestionController : MonoBehaviour
{
    Slider slider;
    TMP_Text title;
    TMP_Text readout;
    public string titleText; 

    /// <summary>
    /// References are cached on enable, so the object must be active before SetTitle can use them.
    /// </summary>
    private void OnEnable()
    {
        slider = GetComponentInChildren<Slider>();
        title = transform.Find("Title").GetComponent<TMP_Text>();
        readout = transform.Find("Readout").GetComponent<TMP_Text>();
    }

    /// <summary>
    /// Replaces [answer] with item. Top rankings get a question suffix appended, ordered rankings
    /// get [position] filled with highest or lowest, and other types get only the answer.
    /// </summary>
    public void SetTitle(string item, string baseText, RankingType rankingType, bool isTopChoice)
    {
        titleText = baseText;
        title.text = titleText.Replace("[answer]",item);
        if (rankingType == RankingType.top)
        {
            title.text += " is the correct answer?";
        }
        else if (rankingType == RankingType.ordered)
        {
            title.text = title.text.Replace("[position]", (isTopChoice) ? "highest" : "lowest");
        }
    }

    public void SetReadout(float f)
    {
        // The cast truncates, so 49.9 shows as 49%.
        readout.text = ((int)(f)).ToString() + "%";
    }

    public float GetAnswer()
    {
        return slider.value;
    }

    public void Reset()
    {
        if (slider != null)
        {
            slider.value = 50;
            SetReadout(slider.value);
        }
    }
}

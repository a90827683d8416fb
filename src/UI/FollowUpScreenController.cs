/*
 * Manages the follow-up panel under the flip chart. On enable it records the starting heights of
 * the flip-chart view and the question area. It also takes the follow-up title template from the
 * game-state settings of the parent FlipChartController. The Enable methods then show question or
 * scaled-ranking children and resize or lock the list, and GetResponses reads back whatever is
 * active. Disabling the panel resets and hides all three children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class FollowUpScreenController : MonoBehaviour
{
    public FollowUpQuestionController topQuestion;
    public FollowUpQuestionController botQuestion;
    public ScaledRankingController scaledRanking;
    public RectTransform questionContainer;
    public RectTransform flipchartView;
    public ReorderableList reorderableList;
    public RectTransform initialFlipChartView;
    float initialFlipChartHeight, initialQuestionHeight;

    string followUpText;
    void OnEnable()
    {
        // This holds the same RectTransform reference, not a copy. The two heights below are what
        // ResetView restores.
        initialFlipChartView = flipchartView;
        initialFlipChartHeight = flipchartView.rect.height;
        initialQuestionHeight = questionContainer.rect.height;
        followUpText = transform.parent.GetComponent<FlipChartController>().gameState.sessionSettings.followUpText;
    }

    void OnDisable()
    {
        Reset();
    }

    void Update()
    {

    }
    public void Reset()
    {
        topQuestion.Reset();
        topQuestion.gameObject.SetActive(false);
        botQuestion.Reset();
        botQuestion.gameObject.SetActive(false);
        scaledRanking.Reset();
        scaledRanking.gameObject.SetActive(false);
    }

    void SetTopStretchAnchor(RectTransform rt)
    {
        rt.anchorMin = new Vector2(0, 1);
        rt.anchorMax = new Vector2(1, 1);
    }

    void SetFullStretchAnchor(RectTransform rt)
    {
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
    } 

    public void ResetView()
    {
        // Restores the heights recorded in OnEnable and makes the list draggable again.
        flipchartView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialFlipChartHeight);
        questionContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, initialQuestionHeight);
        reorderableList.IsDraggable=true;
    }

    public void SetSmallView()
    {
        // Shrinks the flip chart to 655 and gives the question area the remaining 145 of an
        // 800-unit total. Dragging is locked while questions are shown.
        flipchartView.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 655);
        questionContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 800 - 655);
        reorderableList.IsDraggable = false;
    }

    public void SetMediumView()
    {
    }

    public void EnableQuestion(FollowUpQuestionController question, string topAnswer, RankingType rankingType, bool isTopChoice = true)
    {
        // Activating first lets the question's OnEnable cache its title text before SetTitle
        // writes to it.
        question.gameObject.SetActive(true);
        question.SetTitle(topAnswer, followUpText, rankingType, isTopChoice);
    }

    public void EnableTopQuestion(string topAnswer, RankingType rankingType)
    {
        SetSmallView();
        EnableQuestion(topQuestion, topAnswer, rankingType, isTopChoice: true);
    }

    public void EnableTopAndBotQuestion(string topAnswer, string botAnswer, RankingType rankingType)
    {
        SetMediumView();
        EnableQuestion(topQuestion, topAnswer, rankingType, isTopChoice: true);
        EnableQuestion(botQuestion, botAnswer, rankingType, isTopChoice: false);
    }

    public void EnableScaledRanking(List<string> elements)
    {
        scaledRanking.gameObject.SetActive(true);
        scaledRanking.Init(elements);
        reorderableList.IsDraggable = false;
    }

    /// <summary>
    /// Collects slider answers first, then scaled-ranking answers, from active children in
    /// hierarchy order. For example, top at 70 and bottom at 30 give [70, 30]. Inactive children
    /// are skipped.
    /// </summary>
    public List<float> GetResponses()
    {
        var results = new List<float>();
        foreach (var comp in GetComponentsInChildren<FollowUpQuestionController>())
        {
            if (comp.isActiveAndEnabled)
            {
                results.Add(comp.GetAnswer());
            }
        }

        foreach (var comp in GetComponentsInChildren<ScaledRankingController>())
        {
            if (comp.isActiveAndEnabled)
            {
                foreach (float i in comp.GetAnswers())
                {
                    results.Add(i);
                }
            }
        }

        return results;
    }
}

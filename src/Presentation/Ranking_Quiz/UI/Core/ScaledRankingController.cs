/*
 * Shows the answers in a fixed, non-draggable list beside a column of slider knobs, one per
 * answer, so each answer can be placed on a continuous scale. Init fills the list and spaces the
 * knobs evenly down the slide area. Each frame, the knobs' ranks are read back from their
 * positions, and each knob gets bounds a gap of minRankingDifference from its neighbours.
 * GetAnswers returns the ranks in list order, with 0 at the top of the area and 1 at the bottom.
 */
using System.Collections.Generic;
using UI;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class ScaledRankingController : MonoBehaviour
{
    public float minRankingDifference;

    public RectTransform slideArea;
    public Transform sliderParent;
    

    ListController listController;
    List<GameObject> sliders = new List<GameObject>();
    public int numItems;

    GameObject knobPrefab;

    void OnEnable()
    {
        this.listController = GetComponentInChildren<ListController>();

        this.knobPrefab = (GameObject) Resources.Load("Confidence Slider");
    }

    /// <summary>
    /// Initialize scaled ranking controller with a list of answers, setting orderable to false
    /// </summary>
    public void Init(List<string> answerStrings)
    {
        this.numItems = answerStrings.Count;
        this.listController.Init(answerStrings, false, false);
        this.GetComponentInChildren<ReorderableList>().IsDraggable = false;

        this.CreateSliders();
    }

    /// <summary>
    /// Manage drawing sclaed ranking UI
    /// </summary>
    void CreateSliders()
    {
        // variables for drawing the speed controllers.
        var listElements = this.listController.GetListElements();
        for (int i = 0; i < listElements.Count; i++)
        {
            // With 5 elements, indices 0, 2 and 4 are frozen and 1 and 3 move. With 4 elements, 0
            // and 3 are frozen, while 2, as second-to-last, moves along with 1.
            bool freeze = ((i == 0) // freeze the first element
                    || (i == listElements.Count - 1) // freeze the last element
                    || ((i % 2 == 0) && (i != listElements.Count -2))); // freeze every other element

            // Starting ranks spread evenly: with 5 elements they are 0, 0.25, 0.5, 0.75 and 1.
            var fracRank = (float)i / (listElements.Count - 1);
            GameObject newSlider = CreateSlider(freeze, listElements[i].gameObject, fracRank);
            this.sliders.Add(newSlider);
        }
    }

    GameObject CreateSlider(bool freeze, GameObject linkedObject, float fracRank)
    {
        GameObject knob = Instantiate(this.knobPrefab, this.sliderParent);
        Knob knobscript = knob.GetComponent<Knob>();
        knobscript.Init(freeze, linkedObject, this);

        Vector3 newPosition = this.GetLocationFromRank(fracRank);

        // Only the y of the computed point is used; x is pinned to the slide area's world x, so
        // the knobs stay in one column.
        knob.transform.position = new Vector3(this.slideArea.position.x, newPosition.y);

        return knob;
    }

    public Vector3 GetLocationFromRank(float rank)
    {
        return this.slideArea.TransformPoint(
                        0,
                        (1-rank) * (this.slideArea.rect.yMax - this.slideArea.rect.yMin) + this.slideArea.rect.yMin,
                        0);
    }

    public float GetScaledRank(GameObject g)
    {
        return this.GetScaledRank(g.transform.position);
    }

    public float GetScaledRank(Vector3 location)
    {
        
        return 1- ((this.slideArea.InverseTransformPoint(location).y - this.slideArea.rect.yMin)
                / (this.slideArea.rect.yMax - this.slideArea.rect.yMin));
    }

    public List<float> GetAnswers()
    {
        List<float> result = new List<float>();
        foreach (var slider in this.sliders) {
            result.Add(this.GetScaledRank(slider));
        }

        Debug.Log("Creatd Scaled Rankings: " + DebugLogUtils.ListToItemizedString(result));
        return result;
    }

    public void Reset()
    {
        foreach (var slider in this.sliders) {
            Destroy(slider);
        }
        this.sliders.Clear();
    }

    void Update()
    {
        this.UpdateMinMaxValues();
    }

    void UpdateMinMaxValues()
    {
        foreach (GameObject obj in this.sliders) {
            var knobscript = obj.GetComponent<Knob>();
            knobscript.rank = this.GetScaledRank(obj);
        }
        for (int i = 0; i < this.sliders.Count; i++) {
            var knobscript = this.sliders[i].GetComponent<Knob>();
            // The bounds passed on are the upper neighbour's rank plus the gap and the lower
            // neighbour's rank minus the gap, with 0 and 1 at the ends. Example: with a gap of
            // 0.05 and neighbours at 0.2 and 0.6, the bounds are 0.25 and 0.55.
            var maxrank = i > 0 ? this.sliders[i-1].GetComponent<Knob>().rank + minRankingDifference : 0f;
            var minrank = i < this.sliders.Count-1 ? this.sliders[i+1].GetComponent<Knob>().rank - minRankingDifference : 1f;
            knobscript.SetMinMaxRank(maxrank, minrank);
        }
    }
}

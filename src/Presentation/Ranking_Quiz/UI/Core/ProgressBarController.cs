/*
 * Draws a line with one point per page and a filled bar that stretches to the current page's
 * point, colouring earlier points as complete. Init must run before UpdateProgress, which indexes
 * the point list by page.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour
{
    public Color completeColor;
    public RectTransform completedProgress;
    public Image finalProgressPoint;
    public RectTransform progressLine;

    private GameObject progressPoint;
    private List<GameObject> progressPointList = new List<GameObject>();

    void Start()
    {
    }

    public void Init(int numPages)
    {
        gameObject.SetActive(true);

        this.progressPoint = Resources.Load<GameObject>("Progress Point");
        this.completedProgress.GetComponent<Image>().color = this.completeColor;
        for (int i = 0; i < numPages; i++)
        {
            GameObject newPoint = Instantiate(this.progressPoint, this.progressLine);
            this.progressPointList.Add(newPoint);
            newPoint.transform.localPosition = new Vector3((i + 0.5f) / (numPages + 1) * this.progressLine.rect.width, 0, 0);
        }
        this.UpdateProgress(0);
    }

    public void UpdateProgress(int currentPage)
    {
        this.completedProgress.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.progressPointList[currentPage].transform.localPosition.x);

        for (int i = 0; i < currentPage; i++) {
            progressPointList[i].GetComponent<Image>().color = this.completeColor;
        }
         
    }
}

/*
 * Writes a zero-based round ID as a one-based label on the front or back text, so 0 shows as Round
 * 1.
 */
using TMPro;
using UnityEngine;

public class RoundCounterController : MonoBehaviour
{
    public TMP_Text frontText;
    public TMP_Text backText;

    public void Init()
    {
    }

    public void SetBackText(int roundID)
    {
        backText.text = "Round " + (roundID + 1);
    }

    public void SetFrontText(int roundID)
    {
        frontText.text = "Round " + (roundID + 1);
    }
}

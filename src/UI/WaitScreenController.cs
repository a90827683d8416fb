using TMPro;
using UnityEngine;

/// <summary>
/// Shown while the next page is not ready: how many of the responses needed for the next round are missing.
/// </summary>
public class WaitScreenController : MonoBehaviour
{
    public TMP_Text waitText;

    GameStateInterface gameState;

    public void SetActive(bool active, GameStateInterface gameState)
    {
        this.gameState = gameState;
        this.gameObject.SetActive(active);
    }

    void Update()
    {
        int numResponsesToPage = this.gameState.GetNumResponsesToPage(this.gameState.activePageID + 1);
        this.UpdateWaitScreenText(this.gameState.minResponsesToNextRound - numResponsesToPage, this.gameState.minResponsesToNextRound);
    }

    public void UpdateWaitScreenText(int remaining, int total)
    {
        this.waitText.text = string.Format("Waiting for {0} of {1} responses to start the next round...", remaining, total);
    }
}

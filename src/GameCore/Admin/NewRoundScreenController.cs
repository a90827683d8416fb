/*
 * Shows the new-round screen by activating its own game object.
 */
using UnityEngine;

public class NewRoundScreenController : MonoBehaviour
{
    public void ShowNewRound() {
        this.gameObject.SetActive(true);
    }
}

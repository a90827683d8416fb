using Mirror;
using TMPro;
using UnityEngine;

/// <summary>
/// The profile canvas: the participant types a name and submits it to start.
/// </summary>
public class ProfileScreenController : MonoBehaviour
{
    public TMP_InputField usernameField;
    public FlipChartController flipChart;

    public void SubmitUsername()
    {
        User user = new User();
        user.AssignUniqueID();
        user.username = this.usernameField.text;

        this.flipChart.gameObject.SetActive(true);
        this.flipChart.Init(user);
        NetworkClient.localPlayer.GetComponent<Player>().LoginUser(user);
        this.flipChart.LoadStart();
    }
}

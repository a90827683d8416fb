/*
 * Shows a connection-status panel for the Mirror client. Each frame it compares
 * NetworkClient.isConnected with the cached connected flag and plays the appear or disappear
 * animation on each change. While disconnected it counts down a timer before calling Reconnect,
 * which here only logs. The status text is rebuilt every frame from the same state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using Mirror;
using Tamarin.Common.Timing;

public class ConnectionStatusController : MonoBehaviour
{
    Animation animation;

    TMP_Text statusText;

    [SerializeField]
    Timer timeToReconnect;

    [SerializeField]
    bool connected;

    public float secondsBetweenConnectionAttempts;
    // Start is called before the first frame update
    void Start()
    {
        animation = GetComponent<Animation>();
        statusText = GetComponentInChildren<TMP_Text>();
        timeToReconnect = new Timer(5);
    }

    // Update is called once per frame
    void Update()
    {
        UpdateConnectionStatus();

        if (!connected && timeToReconnect != null)    // can try to deal with this using callbacks
        {
            MaybeReconnect();
        }
        UpdateStatusText();
    }

    bool IsConnectedToServer()
    {
        return NetworkClient.isConnected;
    }

    bool IsConnectingToServer()
    {
        return NetworkClient.isConnecting;
    }

    void UpdateConnectionStatus()
    {
        // Acting only when the live state differs from connected makes OnConnect and OnDisconnect
        // run once per transition.
        if (IsConnectedToServer() && !connected)
        {
            OnConnect();
        }
        else if (!IsConnectedToServer() && connected)
        {
            OnDisconnect();
        }
    }

    void OnConnect()
    {
        Debug.Log("Spawning Scene Objects in Connection Status Controller");
        connected = true;
        animation.Play("Connection Status Disappear");
    }

    void OnDisconnect()
    {
        connected = false;
        animation.Play("Connection Status Appear");
        // A short timer makes the first reconnect attempt come soon after the drop. Later attempts
        // wait secondsBetweenConnectionAttempts.
        timeToReconnect = new Timer(0.25f);
    }

    void MaybeReconnect()
    {
        if (timeToReconnect.IsFinished() && !IsConnectingToServer())
        {
            timeToReconnect = new Timer(secondsBetweenConnectionAttempts);
            Reconnect();
        }
    }

    void Reconnect()
    {
        Debug.Log("Is server; NOT RECONNECTING");
    }

    void UpdateStatusText()
    {
        if (connected)
        {
            statusText.text = "Reconnected Successsfully!";

        }
        else if (IsConnectingToServer())
        {
            statusText.text = "Reconnecting...";
        }
        else if (timeToReconnect != null)
        {
            // Remaining seconds are truncated to an int. For example, 10 seconds between attempts
            // at 0.35 complete gives 6.
            statusText.text = "You've been disconnected!\nTrying to reconnect in " + ((int)((1f - timeToReconnect.GetPercentComplete()) * secondsBetweenConnectionAttempts)).ToString() + " seconds...";
        }
    }
}

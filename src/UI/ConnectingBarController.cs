/*
 * Hides the connecting bar as soon as a GameStateInterface(Clone) object exists. Once the bar is
 * inactive its Update stops running, so the check ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class ConnectingBarController : MonoBehaviour
{
    public NewNetworkManager network;
    void Start()
    {
        network = GameObject.Find("New NetworkManager").GetComponent<NewNetworkManager>();
    }

    public Timer timer;

    void Update()
    {
        GameObject gameStateInterface = GameObject.Find("GameStateInterface(Clone)");
        if (gameStateInterface != null)
        {
            gameObject.SetActive(false);
        }
    }
}

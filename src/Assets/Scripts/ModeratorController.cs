/*
 * Moderator view that joins the session as a network client under a fixed username and lists every
 * page of the running session. Update keeps searching for the spawned GameStateInterface clone by
 * name until it is found. After that, it refreshes the list every frame from the parallel per-page
 * lists on that object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ModeratorController : MonoBehaviour
{
    [Header("Object References")]
    public List<Question> questions;

    [Header("In Game References")]
    public GameStateInterface gameState;
    public DatabaseAccessor database;
    public Player player;
    [SerializeField]
    private User user;
    public NewNetworkManager network;

    public Transform listContentParent;
    public GameObject questionDetailViewPrefab;
    [SerializeField]
    private List<QuestionDetailViewController> listElements;
    public TMP_Text subheader;
    private void Start()
    {
        network.StartClient();
        listElements = new List<QuestionDetailViewController>();
        user = new User();
        user.AssignUniqueID();
        user.username = "moderator-observer";
    }

    // Update is called once per frame
    void Update()
    {
        if(gameState == null)
        {
            TryFindGameState();
        } else
        {
            MaybeUpdateDisplay();
        }
    }

    public void TryFindGameState()
    {
        GameObject session = GameObject.Find("GameStateInterface(Clone)");
        if(session != null)
        {
            gameState = session.GetComponent<GameStateInterface>();
        }
    }

    private void MaybeUpdateDisplay()
    {
        for (int i = 0; i < gameState.pageSettings.Count; i++)
        {
            // Views are created lazily, one per page, and are never removed.
            if (listElements.Count <= i)
            {
                QuestionDetailViewController element = Instantiate(questionDetailViewPrefab, listContentParent).GetComponent<QuestionDetailViewController>();
                listElements.Add(element);
            }

            // Question ID, round and page number are shown 1-based.
            listElements[i].SetQuestionDetails(gameState.pageSettings[i].text, gameState.pageQuestionIDs[i] + 1, gameState.pageRounds[i] + 1, i + 1, gameState.responsesReceivedToPage[i]);
        }

        
        subheader.text = string.Format("Moderator Interface    |    Users Online: {0}", gameState.numUsers - 1);
    }
}

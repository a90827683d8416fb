/*
 * A networked player that sends this client's rankings, confidence, shown lists and login through
 * a Messager on the same object. It applies aggregated rankings from the server to the local flip
 * chart. Only the local player looks up that chart, by the QuestionScreen object name, and it
 * registers itself with the chart once found.
 */
using Mirror;
using System.Collections.Generic;
using UI;
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.LowLevel;


public class Player : NetworkBehaviour
{
    public FlipChartController flipChart;
    [SyncVar]
    public User user;
    private Messager messager;

    public bool inactive = false;

    [TargetRpc]
    public void TargetHandleAggregatedRanking(List<string> newRanking, int page)
    {
        Debug.Log(string.Format("New ranking received for page {0}: {1}", page, newRanking));
        // An inactive player ignores incoming rankings and keeps its page order.
        if (!this.inactive) {
            this.flipChart.SetNewPageOrder(newRanking, page);
        }
    }

    private void Start()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        SetupMessager();
    }

    private void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }

        if (this.flipChart == null)
        {
            // Failures are swallowed, so while flipChart stays null the lookup is tried again on
            // the next frame.
            try
            {
                this.flipChart = GameObject.Find("QuestionScreen").GetComponent<FlipChartController>();
                this.flipChart.SetupPlayerReference(this);
            } catch
            {

            }
        }
    }

    void SetupMessager()
    {
        this.messager = GetComponent<Messager>();
    }

    public void LogRankingMessage(QuestionResponse response) {
        // Each sender fetches the Messager when it is missing, because Start sets it only for the
        // local player.
        if (this.messager == null) {
            SetupMessager();
        }
         messager.SendRanking(response);
    }

    public void LoginUser(User user) {
        if (this.messager == null) {
            SetupMessager();
        }
        messager.SendUserLogin(user);
    }

    public void LogShownRanking(List<string> ranking, int page, User user) {
        if (this.messager == null) {
            SetupMessager();
        }
        messager.SendShownList(ranking, page, user);
    }

    public void LogConfidenceMessage(ConfidenceResponse response)
    {
        if (this.messager == null) {
            SetupMessager();
        }
        messager.SendConfidence(response.responses, response.user, response.page);
    }

}

using System.Collections.Generic;
using Mirror;

public class AggregationRequest
{
    /// <summary>
    /// Page and user are fixed at construction. result and con stay writable.
    /// </summary>
    public int page { get; private set; }
    public User user { get; private set; }
    public List<string> result;
    public NetworkConnection con;

    public AggregationRequest(User _user, int _page, NetworkConnection _con)
    {
        this.page = _page;
        this.user = _user;
        this.con = _con;
    }
}

/// <summary>
/// A data structure to manage results from player input to send to the server
/// </summary>
public class AggregationRequestQueue
{
    List<AggregationRequest> requests = new List<AggregationRequest>();
    List<AggregationRequest> completedRequests = new List<AggregationRequest>();
    /// <summary>
    /// Set whenever a request is added. Nothing in this class clears it.
    /// </summary>
    public bool hasNewUpdates = false;

    /// <summary>
    /// Add a new request to the queue
    /// </summary>
    public void AddRequestToQueue(AggregationRequest r)
    {
        this.requests.Add(r);
        this.hasNewUpdates = true;
    }

    /// <summary>
    /// Get the requests that are able to be resolved (upto the active page)
    /// </summary>
    public List<AggregationRequest> GetAvailableRequests(int activePageID)
    {
        // Includes requests from every earlier page too. Matching requests stay pending until
        // resolved.
        return this.requests.FindAll(o => o.page <= activePageID);
    }

    /// <summary>
    /// Resolve a request, setting its result and moving it to a completed queue.
    /// </summary>
    public void ResolveRequest(AggregationRequest r, List<string> aggregation)
    {
        try
        {
            // Removing the request from the pending list stops GetAvailableRequests returning it
            // again.
            this.requests.Remove(r);
            r.result = aggregation;
            this.completedRequests.Add(r);
        }
        catch
        {
            UnityEngine.Debug.LogError("Request was not in open requests!");
        }
    }
}

/*
 * Runs each player command against the server's spawned objects, found by name: rankings, shown
 * lists and confidence go to the game state, and logins go to the database.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// The player's messages to the server, each a command run on the server.
/// </summary>
public class Messager : NetworkBehaviour
{
    [Command]
    public void SendRanking(QuestionResponse response)
    {
        GetGameState().AddResponse(response, connectionToClient);
    }

    [Command]
    public void SendShownList(List<string> ranking, int page, User user)
    {
        GetGameState().AddShownRanking(ranking, page, user);
    }

    [Command]
    public void SendConfidence(List<float> responses, User user, int page)
    {
        GetGameState().AddConfidence(new ConfidenceResponse(page, user, responses));
    }

    [Command]
    public void SendUserLogin(User user)
    {
        GameObject.Find("DatabaseAccessor(Clone)").GetComponent<DatabaseAccessor>().LogUsername(user.username, user.uniqueID);
    }

    GameStateInterface GetGameState()
    {
        // The "(Clone)" name is the one Instantiate gives the copy that NewNetworkManager spawns;
        // without that object, Find returns null and the call throws.
        return GameObject.Find("GameStateInterface(Clone)").GetComponent<GameStateInterface>();
    }
}

using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionStartTests : EngineTest
{
    [Fact]
    public void ServerStartedByTheNetworkManagerBuildsThePagesOfTheStoredQuestionSet()
    {
        File.WriteAllText(databaseFile, @"{ ""questionSet"": { ""responsesPerRound"": 2, ""numRounds"": 2, ""questions"": [
            { ""settings"": { ""text"": ""Rank the planets"", ""flipsPerRound"": [2, 1], ""objects"": [""Mars"", ""Venus"", ""Earth""] } },
            { ""settings"": { ""text"": ""Rank the rivers"", ""flipsPerRound"": [2, 1], ""objects"": [""Nile"", ""Rhine""] } } ] } }");
        var resources = new GameObject("Resources");
        resources.SetActive(false);
        var database = new GameObject("DatabaseAccessor");
        database.transform.SetParent(resources.transform);
        database.AddComponent<Mirror.NetworkIdentity>();
        database.AddComponent<DatabaseAccessor>();
        var gameState = new GameObject("GameStateInterface");
        gameState.transform.SetParent(resources.transform);
        gameState.AddComponent<Mirror.NetworkIdentity>();
        gameState.AddComponent<GameStateInterface>();
        var manager = new GameObject("New NetworkManager").AddComponent<NewNetworkManager>();
        manager.databaseAccessorPrefab = database;
        manager.gameStateInterfacePrefab = gameState;

        manager.StartServer();
        RunFrames(2);

        var pages = GameObject.Find("GameStateInterface(Clone)").GetComponent<GameStateInterface>();
        Assert.Equal(4, pages.numPages);
        Assert.Equal(new[] { 0, 0, 1, 1 }, pages.pageRounds.ToArray());
        Assert.Equal(new[] { 0, 1, 0, 1 }, pages.pageQuestionIDs.ToArray());
        Assert.Equal(new[] { "Nile", "Rhine" }, pages.pageSettings[3].objects);
        Assert.Equal(2, pages.minResponsesToNextRound);
    }
}

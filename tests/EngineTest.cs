using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mirror;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.LowLevel;
using Xunit;

// The stand-in engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, no network and a Firebase file of its own.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// A fresh file per test instance, so no test sees another's data.
    /// </summary>
    protected readonly string databaseFile = Path.Combine(Path.GetTempPath(), "flipchart-test-" + Guid.NewGuid() + ".json");

    protected EngineTest()
    {
        // Set before anything creates FirebaseAPI, whose Awake reads this variable.
        Environment.SetEnvironmentVariable("FLIPCHART_DB", databaseFile);
        // Engine state is static, so network state left by an earlier test is shut down first.
        NetworkClient.Shutdown();
        NetworkServer.Shutdown();
        PlayerLoop.Reset();
    }

    /// <summary>
    /// File.Delete does not throw when the file was never written.
    /// </summary>
    public void Dispose() => File.Delete(databaseFile);

    /// <summary>
    /// The set is stored under the questionSet key at the root.
    /// </summary>
    protected void StoreQuestionSet(string json) => File.WriteAllText(databaseFile, "{ \"questionSet\": " + json + " }");

    protected JToken Stored(string path) => JObject.Parse(File.ReadAllText(databaseFile)).SelectToken(path);

    /// <summary>
    /// Splits on single spaces; "A B" gives two items.
    /// </summary>
    protected static List<string> Items(string items) => items.Split(' ').ToList();

    protected static Question Question(string text, params string[] items) =>
        new Question { settings = new QuestionSettings { text = text, flipsPerRound = new List<int> { 2, 2 }, objects = items.ToList() } };

    // A game state on a running server, its pages built from the settings.
    protected static GameStateInterface StartGameState(SessionSettings settings)
    {
        // The server runs before the game state exists.
        new GameObject("Network Manager").AddComponent<NetworkManager>().StartServer();
        var gameState = new GameObject("GameStateInterface").AddComponent<GameStateInterface>();
        gameState.SetQuestionQueue(new PageQueue(settings));
        return gameState;
    }
}

/// <summary>
/// Tests that drive the example host's commands.
/// </summary>
public abstract class HostTest : EngineTest
{
    protected static readonly string samplePath = Path.Combine(AppContext.BaseDirectory, "sample-questions.json");
    protected static readonly string testerSetPath = Path.Combine(AppContext.BaseDirectory, "tester-questions.json");
    readonly Host host;

    protected HostTest()
    {
        host = new Host();
    }

    /// <summary>
    /// Commands with empty output are left out of the joined result.
    /// </summary>
    protected string Run(params string[] commands) => string.Join("\n", commands.Select(host.Run).Where(o => o != ""));

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Unity names an instantiated copy with the suffix (Clone).
    /// </summary>
    protected static GameStateInterface GameState => Find<GameStateInterface>("GameStateInterface(Clone)");
}

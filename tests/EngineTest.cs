using System;
using System.IO;
using Mirror;
using UnityEngine.LowLevel;
using Xunit;

// The stand-in engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, no network and a Firebase file of its own.
/// </summary>
public abstract class EngineTest
{
    protected readonly string databaseFile = Path.Combine(Path.GetTempPath(), "flipchart-test-" + Guid.NewGuid() + ".json");

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("FLIPCHART_DB", databaseFile);
        NetworkClient.Shutdown();
        NetworkServer.Shutdown();
        PlayerLoop.Reset();
    }

    protected static void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
            PlayerLoop.RunFrame();
    }
}

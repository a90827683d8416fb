/*
 * Drives the network HUD buttons and the mute button through host commands, reading results from
 * the shown screen and from scene objects.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class NetworkHudTests : HostTest
{
    /// <summary>
    /// The gui line is the last line of the show output.
    /// </summary>
    string Gui => Run("show").Split('\n')[^1];

    static string Status => Find<TMP_Text>("Status Text").text;

    [Fact]
    public void ConnectionStatusAndConnectingBarFollowTheHudButtons()
    {
        // No server is running, so the client stays connecting with the bar shown.
        Run("address localhost", "hud Client", "frames 1");
        Assert.Equal("gui: Connecting to localhost.. [Cancel Connection Attempt]", Gui);
        Assert.Equal("Reconnecting...", Status);
        Assert.NotNull(GameObject.Find("Connecting Bar"));

        Run("hud Cancel Connection Attempt", "hud Server Only", "frames 1");
        Assert.Equal("gui: <b>Server</b>: running via in-process transport [Stop Server]", Gui);
        Assert.Null(GameObject.Find("Connecting Bar"));

        Run("hud Stop Server", "frames 1");
        // Stopping the server removes the spawned game state.
        Assert.Null(GameObject.Find("GameStateInterface(Clone)"));
        Assert.Equal("gui: [Host (Server + Client)] [Client] <localhost> [Server Only]", Gui);

        Run("hud Host (Server + Client)", "frames 1");
        Assert.Equal("Reconnected Successsfully!", Status);
        Run("hud Stop Host", "frames 1");
        Assert.StartsWith("You've been disconnected!", Status);
    }

    [Fact]
    public void TheMuteButtonMutesAndUnmutesTheAudio()
    {
        // One frame first lets the scene come up before the button is clicked.
        Run("frames 1", "click Mute Button");
        Assert.Contains("\nsound: muted\n", Run("show"));
        Assert.NotNull(GameObject.Find("Cross"));

        Run("click Mute Button");
        Assert.Contains("\nsound: on\n", Run("show"));
        Assert.Null(GameObject.Find("Cross"));
    }
}

/*
 * Checks start-up against a fresh GameServer: a new device registers, reaches the main menu after
 * calling each listed route, and a restart logs the same single user back in without registering
 * again. The second test changes the config through StartWith and checks that rereading client
 * settings does not grant the extra start hints twice.
 */
using System;
using System.Linq;
using Fenlera;
using UnityEngine;
using Xunit;

/// <summary>Start-up through the real classes: the splash, scene "Main", sign-in, the main menu.</summary>
public class StartupTests : GameTest
{
    [Fact]
    public void NewPlayerReachesMainMenuSignedInAndIsSignedInAgainAfterRestart()
    {
        GameServer server = StartServer();
        StartGame();

        Assert.True(Singleton<NavigationManager>.Instance.IsActiveView(MainScene.MainMenu.GetComponent<ViewController>()));
        Assert.True(MainScene.MainMenu.gameObject.activeInHierarchy);
        // Assert.Single checks that exactly one user exists and returns its id.
        long userId = Assert.Single(server.Users.Keys);
        foreach (string route in new[] { "user/deviceLogin", "user/autoRegister", "user/login", "application/settings", "commerce/details", "commerce/getMultipleBalances", "game/genius/state2" })
        {
            Assert.Contains(route, server.Received);
        }
        Assert.Empty(Errors);

        server.Received.Clear();
        RestartGame();

        // The same id after the restart, and still only one user.
        Assert.Equal(userId, Assert.Single(server.Users.Keys));
        Assert.Contains("user/login", server.Received);
        Assert.DoesNotContain("user/autoRegister", server.Received);
        Assert.Empty(Errors);

        // Escape on the main menu asks the player to quit.
        Input.PressKey(KeyCode.Escape);
        Player.Step();
        Assert.True(Player.QuitRequested);
    }

    [Fact]
    public void ANewDevicesExtraStartHintsAreGivenOnceNotOnEachSettingsReread()
    {
        StartWith("\"ExtraStartHintsAmount\": 0", "\"ExtraStartHintsAmount\": 5");
        // The configured extra 5 are already included right after start.
        Assert.Equal(15, UserProperties.Instance.playerProgress.hints);

        Program.Run("call Common.ReadClientSettings");
        Player.Advance(2f);
        Assert.Equal(15, UserProperties.Instance.playerProgress.hints);
        // The server's wallet 7 matches, so the reread made no second deposit.
        Assert.Equal(15, Server.Users.Values.Single().Wallet[7]);
    }
}

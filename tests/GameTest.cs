using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh, with its own data folder, and collects the log's errors.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Errors = new List<string>();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected GameServer Server;

    protected GameTest()
    {
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
        Player.Reset();
        ForgetUserProperties();
        Application.logMessageReceivedThreaded += OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
    }

    /// <summary>Starts the game-server stand-in and points the game at it, as the host does.</summary>
    protected GameServer StartServer()
    {
        Server = GameServer.Start();
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", new Uri(Server.Url).GetLeftPart(UriPartial.Authority));
        return Server;
    }

    /// <summary>
    /// Starts the program as the host does, and runs its first five seconds; the saved properties
    /// are read from this test's data folder, as by a new program.
    /// </summary>
    protected void StartGame()
    {
        ForgetUserProperties();
        if (Server == null) StartServer();
        Scenes.Start();
        Player.Advance(5f);
    }

    /// <summary>Starts the program as StartGame does (or by start), the server serving the client properties with texts replaced (pairs of old, new).</summary>
    protected void StartWith(params string[] replacements) => StartWith(StartGame, replacements);

    protected void StartWith(Action start, params string[] replacements)
    {
        string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "properties.json"));
        for (int i = 0; i < replacements.Length; i += 2) text = text.Replace(replacements[i], replacements[i + 1]);
        Directory.CreateDirectory(DataPath);
        File.WriteAllText(Path.Combine(DataPath, "properties.json"), text);
        System.Environment.SetEnvironmentVariable("GAME_SERVER_PROPERTIES", Path.Combine(DataPath, "properties.json"));
        try { start(); } finally { System.Environment.SetEnvironmentVariable("GAME_SERVER_PROPERTIES", null); }
    }

    // The saved properties are kept in a static, as in one run of the program; a new program reads them again.
    private static void ForgetUserProperties()
    {
        typeof(Fenlera.UserPropertiesBase<UserProperties>).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Quits and starts the program again on the same data and server.</summary>
    protected void RestartGame()
    {
        PlayerPrefs.Save();
        Player.Reset();
        StartGame();
    }

    public void Dispose()
    {
        Server?.Stop();
        Application.logMessageReceivedThreaded -= OnLog;
        Player.Reset();
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh, with its own data folder, and collects the log's errors.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Errors = new List<string>();
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Player.Reset();
        Application.logMessageReceivedThreaded += OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Error) Errors.Add(condition + "\n" + stackTrace);
    }

    public void Dispose()
    {
        Application.logMessageReceivedThreaded -= OnLog;
        Player.Reset();
    }
}

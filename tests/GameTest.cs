// Base of the tests: each test plays the game the way the Player does (same scene table and frame loop), with
// its own temporary persistentDataPath, so saves, settings and key bindings never leak between tests.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly PlayerSession Player = new PlayerSession();
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
    }

    /// <summary>Runs Player commands in order and returns all that they printed.</summary>
    protected string Run(params string[] commands)
    {
        return string.Join("\n", commands.Select(c => Player.Run(c)).Where(o => o.Length > 0));
    }

    /// <summary>Boots from the splash scene to the main menu.</summary>
    protected void Boot()
    {
        Player.Start();
        Run("key Escape", "wait 120");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}

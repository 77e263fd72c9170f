// Base of the tests: each test plays the game the way the Player does (same scene table and frame loop), with
// its own temporary persistentDataPath, so saves, settings and key bindings never leak between tests.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

    /// <summary>Runs Player commands in order and returns all that they printed; an "error: ..." reply fails the test.</summary>
    protected string Run(params string[] commands)
    {
        string[] replies = commands.Select(c => Player.Run(c)).ToArray();
        Assert.DoesNotContain(replies, r => r.StartsWith("error: "));
        return string.Join("\n", replies.Where(o => o.Length > 0));
    }

    /// <summary>The active UI, as the Player's screen command prints it.</summary>
    protected string Screen()
    {
        return Run("screen");
    }

    /// <summary>Opens the debug console (Ctrl+`), types each command with Return and closes it.</summary>
    protected void Console(params string[] commands)
    {
        Run("key LeftControl+BackQuote");
        foreach (string command in commands)
        {
            Run("type commandInput " + command);
        }
        Run("key LeftControl+BackQuote");
    }

    /// <summary>The count of the item in the stock.</summary>
    protected static long Count(string itemId)
    {
        return GameState.Instance.inventory.GetItemCount(itemId);
    }

    /// <summary>Boots from the splash scene to the main menu.</summary>
    protected void Boot()
    {
        Player.Start();
        Run("key Escape", "wait 120");
    }

    /// <summary>Boots (unless already on the main menu) and starts a new game at normal difficulty with the seed, tutorials off.</summary>
    protected void StartNewGame(string seed, bool boot = true)
    {
        if (boot)
        {
            Boot();
        }
        Run("click newButton", "type seed " + seed, "click enableTutorials", "click startButton", "wait 10");
    }

    /// <summary>
    /// Quits and starts the program again on the same persistentDataPath (saves and PlayerPrefs stay), as a new run:
    /// the game's statics that a new process would not have are cleared too.
    /// </summary>
    protected void Restart()
    {
        EngineHost.Reset();
        MainMenuScript.loadGame = null;
        typeof(KeyBindingUtils).GetField("_keyBindings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Boot();
    }

    /// <summary>
    /// Runs <paramref name="body"/> with tests/ModData/<paramref name="name"/> as the working folder, where the game
    /// looks for Data/ModConfig.txt and Mods/ (the shipped data stays as it is). The parsed config files are dropped
    /// before and after, so they are read again with and without the mods.
    /// </summary>
    protected static void WithDataFolder(string name, Action body)
    {
        string previous = Directory.GetCurrentDirectory();
        ClearConfigCaches();
        Directory.SetCurrentDirectory(Path.Combine(TestsFolder(), "ModData", name));
        try
        {
            body();
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
            ClearConfigCaches();
        }
    }

    private static void ClearConfigCaches()
    {
        ((System.Collections.IDictionary)typeof(ConfigParser).GetField("_instances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        ((System.Collections.IDictionary)typeof(ConfigUtils).GetField("cachedValues", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
    }

    private static string TestsFolder()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            if (Directory.Exists(Path.Combine(d.FullName, "tests", "ModData")))
            {
                return Path.Combine(d.FullName, "tests");
            }
        }
        throw new DirectoryNotFoundException("tests/ModData");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}

// The jobs beside play: the debug console and debug keys, achievements, analytics, mods
// and the cellular automata test scene, each played through the Player's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Apocalypse.CellularAutomata;
using Player;
using Steamworks;
using UnityEngine;
using Xunit;

public class SideJobsTests : GameTest, IDisposable
{
    private readonly List<string> logs = new List<string>();

    public SideJobsTests()
    {
        EngineHost.Logged += OnLogged;
    }

    private void OnLogged(LogType type, string message)
    {
        logs.Add(message);
    }

    void IDisposable.Dispose()
    {
        EngineHost.Logged -= OnLogged;
        Dispose();
    }

    private void NewGame()
    {
        StartNewGame("1234");
        Run("wait 110");
    }

    /// <summary>Analytics are set up once per run of the game; a test that checks them starts from a fresh run.</summary>
    private static void ResetAnalytics()
    {
        typeof(AnalyticsManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    private static Color[] CellColors()
    {
        return UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "cellPrefab(Clone)")
            .OrderBy(r => r.transform.position.x).ThenBy(r => r.transform.position.y).Select(r => r.color).ToArray();
    }

    [Fact]
    public void DebugConsoleCommandsChangeTheGame()
    {
        NewGame();
        Inventory inventory = GameState.Instance.inventory;
        long wood = inventory.GetItemCount("wood");
        long stone = inventory.GetItemCount("stone");
        int survivors = GameManager.Instance.DisplayedRegion.survivors.Count;

        // A line that no command takes leaves the console taking input.
        Console("no such command", "add item wood 7", "add item all 3", "spawn survivor man 10 10", "set time 600", "set hud");

        Assert.Equal(wood + 10, inventory.GetItemCount("wood"));
        Assert.Equal(stone + 3, inventory.GetItemCount("stone"));
        Assert.Equal(survivors + 1, GameManager.Instance.DisplayedRegion.survivors.Count);
        Assert.InRange(GameManager.Instance.TimeManager.GameTime, 600f, 610f);
        Assert.DoesNotContain("Canvas/", Run("screen"));

        // In a fight (HUD back on, the popup closed): the one selected combatant's health, and a status effect on the
        // selected units.
        Console("set hud", "spawn creature werewolf 2 2");
        Run("click notificationDisplayPanel/closeButton");
        Survivor survivor = GameManager.Instance.DisplayedRegion.survivors.AllSurvivors.First();
        Vector2 at = GameManager.Instance.CombatManager.GetCombatUnit(survivor).WorldPosition;
        Run("mouse " + (at.x + 0.3f) + " " + (at.y + 0.3f));
        Assert.Equal(new ICombatant[] { survivor }, GameManager.Instance.SelectionManager.SelectedCombatants);
        Console("set combatant health 33", "add statuseffect bleeding 30");
        Assert.Equal(33f, survivor.Health);
        Assert.True(GameManager.Instance.CombatManager.GetCombatUnit(survivor).StatusEffects.Contains("bleeding"));
    }

    [Fact]
    public void DebugConsoleRunsTheFirstMatchingPatternAndSkipsWithoutASelectedSurvivor()
    {
        NewGame();
        SurvivorManager survivors = GameManager.Instance.DisplayedRegion.survivors;
        int count = survivors.Count;
        List<float> health = survivors.AllSurvivors.Select(s => s.Health).ToList();

        // "spawn preset survivor doctor" is not taken for "spawn survivor": the preset is made.
        Console("spawn preset survivor doctor 11 11", "set survivor health 5");

        Assert.Equal(count + 1, survivors.Count);
        // Nothing was selected, so no survivor's health changed.
        Assert.Equal(health, survivors.AllSurvivors.Take(count).Select(s => s.Health).ToList());
        Assert.DoesNotContain(survivors.AllSurvivors, s => s.Health == 5f);
    }

    [Fact]
    public void DebugKeysWorkOnlyWithDebugInBuild()
    {
        NewGame();
        Run("key F8", "wait 5");
        Assert.DoesNotContain(logs, l => l.Contains("Launching event: basedefense"));

        WithDataFolder("Game", () =>
        {
            NewGame();
            Run("key F8", "wait 5");
            Assert.Contains(logs, l => l.Contains("Launching event: basedefense"));
        });
    }

    [Fact]
    public void DaysSurvivedUnlockAndStoreTheSteamAchievement()
    {
        List<string> stored = new List<string>();
        Callback<UserAchievementStored_t>.Create(a => stored.Add(a.m_rgchAchievementName));
        NewGame();
        Console("reset steam stats");

        // One game minute before day 8: seven days survived (agoodstart needs 7, weshallnotfall 30).
        Console("set time 10079");
        Run("wait 90");

        bool achieved;
        SteamUserStats.GetAchievement(AchievementsManager.AchievementIdSurvive1, out achieved);
        Assert.True(achieved);
        Assert.Contains(AchievementsManager.AchievementIdSurvive1, stored);
        Assert.Contains("Steam achievement stored: " + AchievementsManager.AchievementIdSurvive1, logs);
        SteamUserStats.GetAchievement(AchievementsManager.AchievementIdSurvive2, out achieved);
        Assert.False(achieved);

        // Reset, then the change to day 7: six days survived are one short.
        Console("reset steam stats", "set time 8639");
        Run("wait 90");
        SteamUserStats.GetAchievement(AchievementsManager.AchievementIdSurvive1, out achieved);
        Assert.False(achieved);
    }

    [Fact]
    public void CraftedItemsAddUpToTheRequiredProgress()
    {
        Player.Start();
        // Managers of earlier games let go of the game events, as before a load.
        EventDispatch.TriggerCleanupBeforeLoad();
        new AchievementsManager();
        Run("wait 5");
        SteamUserStats.ResetAllStats(true);
        CraftingType knife = EntityTypeGetter<CraftingType>.GetEntityType("knife");
        bool achieved;

        // The knife's blueprint counts toward craftmanship (5 required).
        for (int i = 0; i < 4; i++)
        {
            EventDispatch.TriggerItemCrafted(null, knife);
        }
        SteamUserStats.GetAchievement("craftmanship", out achieved);
        Assert.False(achieved);

        EventDispatch.TriggerItemCrafted(null, knife);
        SteamUserStats.GetAchievement("craftmanship", out achieved);
        Assert.True(achieved);
    }

    [Fact]
    public void ScreensAndGameEventsAreSentToAnalytics()
    {
        ResetAnalytics();
        NewGame();

        Assert.Contains("Google Analytics screen view: screen 'Main Menu', dimension 1 'release'", logs);
        Assert.Contains(logs, l => l.StartsWith("Google Analytics event: category 'New Game', action 'Needs', label 'normal'"));
        Assert.Contains("Google Analytics screen view: screen 'base', dimension 1 'release'", logs);

        Console("perform research tools");
        Assert.Contains(logs, l => l.StartsWith("Google Analytics event:") && l.Contains("'tools'"));

        // Into days 2, 3 and 5 (a minute before each): only day 1 is a completed milestone.
        foreach (int minute in new[] { 1439, 2879, 5759 })
        {
            Console("set time " + minute);
            Run("wait 30");
        }
        Assert.Contains("label 'Day 1'", Assert.Single(logs, l => l.Contains("'Game Day Complete'")));
    }

    [Fact]
    public void AnalyticsSendNothingWithTheDevSerial()
    {
        ResetAnalytics();
        WithDataFolder("Game", Boot);
        Assert.True(AnalyticsManager.Instance.Initialized);
        Assert.DoesNotContain(logs, l => l.StartsWith("Google Analytics"));
        ResetAnalytics();
    }

    [Fact]
    public void ModsAddToTheConfigAndBringTheirSprites()
    {
        WithDataFolder("Game", () =>
        {
            NewGame();
            Assert.Contains("mod file found: Mods" + Path.DirectorySeparatorChar + "devmod" + Path.DirectorySeparatorChar + "Config.txt", logs);

            // Both mods set the version; the later one (artmod) wins. devmod's debuginbuild gives 1000 of every item.
            Assert.Contains("Canvas/Version/versionLabel: text \"Version 1.0.1-artmod\"", Run("screen"));
            Assert.True(GameState.Instance.inventory.GetItemCount("scraps") >= 1000);
            Sprite sprite = UnityEngine.Object.FindObjectOfType<SpriteManagerScript>().GetSprite("Items/modicon");
            Assert.NotNull(sprite);
            Assert.Equal(2, sprite.texture.width);
            Assert.Equal(3, sprite.texture.height);
        });
    }

    [Fact]
    public void AnOverrideFileReplacesTheBuiltInFile()
    {
        WithDataFolder("Automata", () =>
        {
            Player.Start(Scenes.CellularAutomataTestScene);
            Assert.All(CellColors(), c => Assert.Equal(Color.green, c));
            Run("wait 60");
            Assert.All(CellColors(), c => Assert.Equal(Color.black, c));
        });
    }

    [Fact]
    public void CellularAutomataSceneRunsTheGeneratorRulesAndPausesOnSpace()
    {
        Player.Start(Scenes.CellularAutomataTestScene);
        Color[] start = CellColors();
        Assert.Equal(50 * 50, start.Length);
        Assert.Contains(Color.green, start);
        Assert.All(start, c => Assert.Contains(c, new[] { Color.black, Color.green, Color.white }));

        Run("wait 60");
        Color[] first = CellColors();
        Assert.NotEqual(start, first);

        Run("key Space", "wait 130");
        Assert.Equal(first, CellColors());

        // Unpaused, the remaining steps run: the scene ends on what the generator's runs make of the start grid.
        Run("key Space", "wait 250");
        Color[] palette = { Color.black, Color.green, Color.white };
        CellularAutomata expected = new CellularAutomata(50, 50, new Dictionary<int, float>());
        for (int i = 0; i < start.Length; i++)
        {
            expected.Map[i / 50, i % 50] = Array.IndexOf(palette, start[i]);
        }
        ConfigEntity runs = ConfigParser.GetInstance("Generator").GetConfig("automata.runs");
        expected.Simulate(runs.GetChild("1"));
        expected.Simulate(runs.GetChild("2"));
        Assert.Equal(expected.Map.Cast<int>().Select(c => palette[c]), CellColors());
    }
}

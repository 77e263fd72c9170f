// Jobs 29-32 (shared/JOBS.md): the world map and scouting, missions and taskforces, tactical combat, and the defense
// and rescue events, played through the game's own scripts as the Player drives them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldJobsTests : GameTest
{
    private readonly Xunit.Abstractions.ITestOutputHelper output;

    public WorldJobsTests(Xunit.Abstractions.ITestOutputHelper output)
    {
        this.output = output;
    }

    // With this seed the base is at world tile (10,10), tiles within 2 of it are seen, and a farmhouse stands at (8,10).
    private const string Seed = "1234";

    private static Region World { get { return GameState.Instance.regions.WorldRegion; } }
    private static Region Base { get { return GameState.Instance.regions.BaseRegion; } }
    private static List<Survivor> BaseSurvivors { get { return Base.survivors.AllSurvivors.ToList(); } }

    private void Console(string command)
    {
        Run("key LeftControl+BackQuote", "type commandInput " + command, "key LeftControl+BackQuote");
    }

    private string Screen()
    {
        return Run("screen");
    }

    private void WaitUntil(Func<bool> done, int maxFrames, int step = 30)
    {
        for (int frames = 0; frames < maxFrames && !done(); frames += step)
        {
            Run("wait " + step);
        }
    }

    // A left click inside the tile (its position is its bottom left corner).
    private void ClickTile(float x, float y)
    {
        Run("mouse " + (x + 0.3f) + " " + (y + 0.3f));
    }

    private void RightClickAt(Vector2 worldPosition)
    {
        Run("rmouse " + (worldPosition.x + 0.5f) + " " + (worldPosition.y + 0.5f));
    }

    // Picks an item for one slot (weaponSlab, armorSlab, usableSlab) of a survivor's slab in the team or defense list.
    private void Equip(Survivor survivor, string slot, string item)
    {
        Run("click \"MissionLaunchSlabPrefab (" + survivor.Uid + ")/" + slot + "\"", "click \"ItemSlabPrefab (" + item + ")\"");
    }

    private void ToggleInTeam(Survivor survivor)
    {
        Run("click \"MissionLaunchSlabPrefab (" + survivor.Uid + ")/selectionToggle\"");
    }

    private string ErrorText()
    {
        return Screen().Split('\n').FirstOrDefault(l => l.Contains("missionLaunchPanel/errorText")) ?? "";
    }

    // World map (M) -> a tile -> its mission command -> the Team Selection panel.
    private void OpenMission(int x, int y, string missionId)
    {
        Run("key M", "wait 60");
        ClickTile(x, y);
        Run("click \"SpriteAndHoverSlabPrefab (" + missionId + ")\"");
    }

    private void StartFast()
    {
        StartNewGame(Seed);
        Run("wait 50");
    }

    [Fact]
    public void WorldMapShowsLegendAndScoutingRevealsTiles()
    {
        StartFast();
        Console("add item pistol 1");

        Run("key M", "wait 60");
        string world = Screen();
        Assert.Same(World, GameManager.Instance.DisplayedRegion);
        Assert.Contains("MapLegendSlabPrefab (hellgate)/nameLabel: text \"Hellgate\"", world);
        Assert.Contains("MapLegendSlabPrefab (randomevent)/nameLabel: text \"Random event\"", world);
        Assert.Contains("MainButtonSlabPrefab (Base)", world);

        // (12,10) is seen from the base but not scouted; scouting it reveals 2 tiles around it.
        Assert.False(World.GetTile(12, 10).Scouted);
        Assert.False(World.GetTile(14, 10).Visible);
        ClickTile(12, 10);
        Assert.Contains("SpriteAndHoverSlabPrefab (scout)", Screen());
        Run("click \"SpriteAndHoverSlabPrefab (scout)\"");
        Survivor scout = BaseSurvivors[0];
        ToggleInTeam(scout);
        Equip(scout, "weaponSlab", "pistol");
        Run("click doneButton", "click Speed8");
        Assert.Equal(2, BaseSurvivors.Count);

        WaitUntil(() => BaseSurvivors.Count == 3, 3000);
        Assert.True(World.GetTile(12, 10).Scouted);
        Assert.True(World.GetTile(14, 10).Visible);
        Assert.Contains("Taskforce 1 completed Scout", Screen());
        Assert.Contains("Taskforce 1 returned", Screen());

        // Back to the base view: the legend goes with the world map frame.
        Run("key M", "wait 30");
        Assert.Same(Base, GameManager.Instance.DisplayedRegion);
        Assert.DoesNotContain("MapLegendSlabPrefab", Screen());
    }

    [Fact]
    public void MissionFromWorldTileChecksTeamPaysFoodFightsAndBringsLootHome()
    {
        StartFast();
        Console("add item pistol 2");
        Console("add item kevlarvest 2");
        OpenMission(8, 10, "scavenge");
        Assert.Contains("titleLabel: text \"Team Selection\"", Screen());
        Assert.Contains("No survivors selected", ErrorText());

        List<Survivor> team = BaseSurvivors;
        foreach (Survivor survivor in team)
        {
            ToggleInTeam(survivor);
        }
        Assert.Contains("At least one survivor must stay at the base", ErrorText());
        ToggleInTeam(team[2]);
        Assert.Contains("Every survivor on a mission needs a weapon", ErrorText());
        Equip(team[0], "weaponSlab", "pistol");
        Equip(team[1], "weaponSlab", "pistol");
        Equip(team[0], "armorSlab", "kevlarvest");
        Equip(team[1], "armorSlab", "kevlarvest");
        Assert.Contains("missionLaunchPanel/doneButton", Screen());
        Assert.Contains("missionLaunchPanel/foodCostsList/items/ItemSlabPrefab (cannedfood)", Screen());

        float food = GameState.Instance.inventory.SumProperty("nutrition");
        long scraps = GameState.Instance.inventory.GetItemCount("scraps");
        Run("click doneButton", "wait 5");
        Assert.True(GameState.Instance.inventory.SumProperty("nutrition") < food);
        Assert.Single(BaseSurvivors);
        Taskforce taskforce = World.taskforces.Contents.Single();
        Assert.Equal(new[] { team[0], team[1] }, taskforce.Members);
        Assert.Contains("Taskforce 1 sent on Scavenge", Screen());

        // The farmhouse has enemies: the taskforce fights on a combat map when it gets there.
        WaitUntil(() => GameManager.Instance.IsCombatMode, 2000);
        Assert.Contains("titleLabel: text \"Combat Mission\"", Screen());
        Run("click notificationDisplayPanel/closeButton");
        CombatManager combat = GameManager.Instance.CombatManager;
        Assert.Same(combat.Region, GameManager.Instance.DisplayedRegion);
        CombatUnit enemy = combat.AllEnemies.First();
        // A weakened enemy keeps the outcome from hanging on the dice.
        enemy.Combatant.Health = 15;
        ClickTile(combat.Survivors[0].WorldPosition.x, combat.Survivors[0].WorldPosition.y);
        RightClickAt(enemy.WorldPosition);
        WaitUntil(() => !GameManager.Instance.IsCombatMode, 3000);
        output.WriteLine(string.Join("\n", Screen().Split('\n').Where(l => l.Contains("LogMessage"))));

        Assert.True(combat.DidWin);
        string summary = Screen();
        Assert.Contains("missionSummaryPanel/titleLabel: text \"Mission Summary\"", summary);
        Assert.Contains("EnemySlabPrefab (" + ((Enemy)enemy.Combatant).Type.Id + ")", summary);
        long loot = combat.Loot.GetItemCount("scraps");
        Assert.True(loot > 0);
        Assert.Same(World, GameManager.Instance.DisplayedRegion);
        Run("click missionSummaryPanel/closeButton", "click Speed8");

        WaitUntil(() => !World.taskforces.Contents.Any(), 3000);
        Assert.Contains("Taskforce 1 returned", Screen());
        Assert.True(BaseSurvivors.Count > 1);
        Assert.True(GameState.Instance.inventory.GetItemCount("scraps") >= scraps + loot);
    }

    [Fact]
    public void RecalledTaskforceTurnsBackWithoutDoingItsMission()
    {
        StartFast();
        Console("add item pistol 1");
        OpenMission(12, 10, "scout");
        Survivor scout = BaseSurvivors[0];
        ToggleInTeam(scout);
        Equip(scout, "weaponSlab", "pistol");
        Run("click doneButton", "wait 60");

        // The taskforce's marker on the world map opens its panel with the Recall button.
        Taskforce taskforce = World.taskforces.Contents.Single();
        Vector3 marker = taskforce.WorldPosition;
        Run("mouse " + marker.x + " " + marker.y);
        Assert.Contains("TaskforceInfo", Screen());
        Run("click recallButton");
        Assert.True(taskforce.IsReturning);

        Run("click Speed8");
        WaitUntil(() => BaseSurvivors.Count == 3, 3000);
        Assert.Contains(scout, BaseSurvivors);
        Assert.False(World.GetTile(12, 10).Scouted);
        Assert.Contains("Taskforce 1 recalled", Screen());
    }

    [Fact]
    public void NotEnoughFoodKeepsTheTeamHome()
    {
        StartFast();
        Console("add item pistol 1");
        Console("remove item all 1000");
        Console("add item pistol 1");
        OpenMission(12, 10, "scout");
        Survivor scout = BaseSurvivors[0];
        ToggleInTeam(scout);
        Equip(scout, "weaponSlab", "pistol");
        output.WriteLine(Run("screen").Split('\n').Where(l => l.Contains("missionLaunchPanel/errorText") || l.Contains("foodSlab/count")).Aggregate("", (a, b) => a + b + "\n"));
        Assert.Contains("Not enough food for the journey", ErrorText());
        Assert.DoesNotContain("missionLaunchPanel/doneButton", Screen());
    }
}

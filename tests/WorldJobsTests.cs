// The world jobs: the world map and scouting, missions and taskforces, tactical combat, and the defense
// and rescue events, played through the game's own scripts as the Player drives them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldJobsTests : GameTest
{

    // With this seed the base is at world tile (10,10), tiles within 2 of it are seen, and a farmhouse stands at (8,10).
    private const string Seed = "1234";

    private static Region World { get { return GameState.Instance.regions.WorldRegion; } }
    private static Region Base { get { return GameState.Instance.regions.BaseRegion; } }
    private static List<Survivor> BaseSurvivors { get { return Base.survivors.AllSurvivors.ToList(); } }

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

    // After the camera's slide to the team at the start of combat, so each click lands on the unit's tile.
    private void SelectUnits(IEnumerable<CombatUnit> units)
    {
        Run("wait 60", "hold LeftShift");
        foreach (CombatUnit unit in units)
        {
            ClickTile(unit.WorldPosition.x, unit.WorldPosition.y);
        }
        Run("release LeftShift");
    }

    // Right-clicks the seen passable tile nearest to the closest enemy (a move order for the selected survivors).
    private void AdvanceToward(CombatManager combat)
    {
        if (!combat.Survivors.Any() || !combat.AllEnemies.Any())
        {
            return;
        }
        Vector2 from = combat.Survivors[0].WorldPosition;
        Vector2 enemy = combat.AllEnemies.OrderBy(e => (e.WorldPosition - from).sqrMagnitude).First().WorldPosition;
        RegionTile best = null;
        combat.Region.IterateTiles((x, y, tile) =>
        {
            if (tile.VisibleOrSeen && tile.IsPassable && (best == null
                || (new Vector2(x, y) - enemy).sqrMagnitude < (new Vector2(best.position.x, best.position.y) - enemy).sqrMagnitude))
            {
                best = tile;
            }
        });
        RightClickAt(new Vector2(best.position.x, best.position.y));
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
        // A detour to the pistol's info: Done still undoes the panel's pause.
        Run("rclick \"MissionLaunchSlabPrefab (" + team[0].Uid + ")/weaponSlab\"", "click itemInfoPanel/closeButton");
        Assert.Contains("missionLaunchPanel/doneButton", Screen());
        Assert.Contains("missionLaunchPanel/foodCostsList/items/ItemSlabPrefab (cannedfood)", Screen());

        float food = GameState.Instance.inventory.SumProperty("nutrition");
        long scraps = GameState.Instance.inventory.GetItemCount("scraps");
        Run("click doneButton", "wait 5");
        Assert.False(GameManager.Instance.TimeManager.IsPaused);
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
        // The minimap's camera takes in the whole combat map, wider than high.
        Assert.Equal(combat.Region.SizeX / 2f, GameObject.Find("MinimapCamera").GetComponent<Camera>().orthographicSize);
        List<CombatUnit> enemies = combat.AllEnemies.ToList();
        // Weakened enemies keep the outcome from hanging on the dice.
        foreach (CombatUnit enemy in enemies)
        {
            enemy.Combatant.Health = 15;
        }
        // Both fighters selected (Shift adds), then sent toward the enemies through the fog until the fight is over.
        SelectUnits(combat.Survivors);
        for (int i = 0; i < 20 && GameManager.Instance.IsCombatMode; i++)
        {
            AdvanceToward(combat);
            Run("wait 150");
        }

        Assert.True(combat.DidWin);
        string summary = Screen();
        Assert.Contains("missionSummaryPanel/titleLabel: text \"Mission Summary\"", summary);
        Assert.Contains("EnemySlabPrefab (" + ((Enemy)enemies[0].Combatant).Type.Id + ")", summary);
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
        Assert.Contains("Taskforce 1 recalled", Screen());

        Run("click Speed8");
        WaitUntil(() => BaseSurvivors.Count == 3, 3000);
        Assert.Contains(scout, BaseSurvivors);
        Assert.False(World.GetTile(12, 10).Scouted);
        Assert.DoesNotContain("TaskforceInfo/listGameObject/items/SurvivorPanelSlabPrefab", Screen());
    }

    [Fact]
    public void NotEnoughFoodKeepsTheTeamHome()
    {
        StartFast();
        Console("add item pistol 1");
        // All the food goes (the console removes a stack when given its exact count).
        foreach (InventoryItemStack stack in GameState.Instance.inventory.Contents.Where(s => s.Item.Properties.ContainsKey("nutrition")).ToList())
        {
            Console("remove item " + stack.Item.Id + " " + stack.Count);
        }
        Assert.Equal(0f, GameState.Instance.inventory.SumProperty("nutrition"));
        OpenMission(12, 10, "scout");
        Survivor scout = BaseSurvivors[0];
        ToggleInTeam(scout);
        Equip(scout, "weaponSlab", "pistol");
        Assert.Contains("Not enough food for the journey", ErrorText());
        Assert.DoesNotContain("missionLaunchPanel/doneButton", Screen());
    }

    private static ItemType Item(string id)
    {
        return EntityTypeGetter<ItemType>.GetEntityType(id);
    }

    private static EquipmentSlotType Slot(string id)
    {
        return EntityTypeGetter<EquipmentSlotType>.GetEntityType(id);
    }

    [Fact]
    public void TacticalCombatSelectMoveAttackAbilitiesAndWin()
    {
        StartFast();
        Console("add item pistol 2");
        Console("add item grenade 1");
        Console("add item medkit 1");
        Console("add item kevlarvest 1");
        List<Survivor> survivors = BaseSurvivors;
        survivors[0].EquipItem(Slot("weapon"), Item("pistol"));
        survivors[0].EquipItem(Slot("usable"), Item("grenade"));
        survivors[0].EquipItem(Slot("armor"), Item("kevlarvest"));
        survivors[1].EquipItem(Slot("weapon"), Item("pistol"));
        survivors[1].EquipItem(Slot("usable"), Item("medkit"));

        Console("spawn creature werewolf 2 2");
        Assert.True(GameManager.Instance.IsCombatMode);
        Run("click notificationDisplayPanel/closeButton");
        CombatManager combat = GameManager.Instance.CombatManager;
        CombatUnit thrower = combat.GetCombatUnit(survivors[0]);
        CombatUnit medic = combat.GetCombatUnit(survivors[1]);
        CombatUnit wolf = combat.AllEnemies.Single();

        // Select: the hit chance over the enemy and the survivor's ability on the toolbar.
        ClickTile(thrower.WorldPosition.x, thrower.WorldPosition.y);
        Assert.Equal(new ICombatant[] { survivors[0] }, GameManager.Instance.SelectionManager.SelectedCombatants);
        string selected = Screen();
        Assert.Matches("Combatant Werewolf/hitChanceLabel: text \"\\d+%\"", selected);
        Assert.Contains("MainButtonSlabPrefab (ability_grenade)/shortcutLabel: text \"F1\"", selected);
        // Targeting begun with the pointer off the map: a click there picks nothing, and a right click still cancels.
        Run("rmouse -3 -3", "key F1", "wait 2", "mouse -3 -3", "rmouse -3 -3");
        Assert.False(UnityEngine.Object.FindObjectOfType<TargetSelectionManagerScript>().SelectionActive);
        // Over many shots the hits keep to the shown chance.
        float chance = thrower.GetHitChance(wolf);
        Assert.InRange(Enumerable.Range(0, 1000).Count(i => thrower.DoesHitTarget(wolf)) / 1000f, chance - 0.01f, chance + 0.01f);
        // Out of energy the medic aims at 40% of its rested chance.
        float rested = medic.GetHitChance(wolf);
        survivors[1].Energy = 0;
        Assert.Equal(rested * 0.4f, medic.GetHitChance(wolf), 4);

        // Move: a right-clicked tile.
        Vector2 start = RegionMapScript.ToWorldPosition(thrower.Combatant.MapPosition);
        Vector2 destination = new Vector2(start.x - 2, start.y);
        RightClickAt(destination);
        WaitUntil(() => thrower.WorldPosition == destination, 600, 10);
        Assert.Equal(destination, thrower.WorldPosition);

        // Attack: a right-clicked enemy becomes the target.
        RightClickAt(wolf.WorldPosition);
        Assert.Same(wolf, thrower.CurrentTarget);
        // The vest's defense comes off the wolf's damage (even a hit from the flank stays below the bare damage).
        Assert.True(Formulas.GetDamage(wolf, thrower) < wolf.Damage);

        // Grenade (F1, then the target tile) once the enemy stands fighting: it hurts and stuns what is around the tile,
        // and the grenade is used up.
        WaitUntil(() => wolf.StateMachine.ActiveState is CombatUnitStateAttackChase && !wolf.IsMoving, 1500, 10);
        float wolfHealth = wolf.Combatant.Health;
        MapPosition wolfTile = wolf.Combatant.MapPosition;
        Run("key F1", "wait 2");
        ClickTile(wolfTile.x, wolfTile.y);
        AbilityType grenade = survivors[0].Abilities.Single();
        WaitUntil(() => !thrower.IsAbilityAvailable(grenade), 600, 10);
        Assert.False(thrower.IsAbilityAvailable(grenade));
        Assert.True(wolf.Combatant.Health <= wolfHealth - 20);
        Assert.True(wolf.StatusEffects.Contains("stunned"));

        // A second stun (as a second grenade gives it) refreshes the first: it lasts its full time from then on.
        Run("wait 30");
        float refreshed = combat.CombatTime;
        wolf.StatusEffects.AddEffect(new StatusEffect("stunned", 5));
        WaitUntil(() => !wolf.StatusEffects.Contains("stunned"), 900, 5);
        Assert.True(combat.CombatTime >= refreshed + 5);

        // First aid on a wounded ally.
        CombatUnit patient = combat.GetCombatUnit(survivors[2]);
        patient.Combatant.Health = 20;
        // The pointer left at the screen's edge scrolled the view away: look at the patient again.
        Camera.main.transform.position = new Vector3(patient.WorldPosition.x, patient.WorldPosition.y, ZPositions.Camera);
        ClickTile(medic.WorldPosition.x, medic.WorldPosition.y);
        Assert.Contains("MainButtonSlabPrefab (ability_firstaid)", Screen());
        Run("key F1", "wait 2");
        ClickTile(patient.WorldPosition.x, patient.WorldPosition.y);
        AbilityType firstAid = survivors[1].Abilities.Single();
        WaitUntil(() => !medic.IsAbilityAvailable(firstAid), 900, 10);
        Assert.InRange(patient.Combatant.Health, 50f, 60f);
        // With the thrower shift-clicked in too (on its survivor slab), an attack order shows no target marker.
        Run("hold LeftShift", "click \"SurvivorPanelSlabPrefab (" + survivors[0].Uid + ")\"", "release LeftShift");
        RightClickAt(wolf.WorldPosition);
        Assert.False(SelectedCombatUnitTargetDisplay.Instance.gameObject.activeSelf);

        wolf.Combatant.Health = 1;
        WaitUntil(() => !GameManager.Instance.IsCombatMode, 3000);
        Assert.Contains("missionSummaryPanel/titleLabel: text \"Mission Summary\"", Screen());
        // The used grenade and medkit are gone from the stock.
        Assert.Equal(0, GameState.Instance.inventory.GetItemCount("grenade"));
        Assert.Equal(0, GameState.Instance.inventory.GetItemCount("medkit"));
    }

    [Fact]
    public void WatchtowerTakesOnlyARangedSurvivorAndGivesItsBonuses()
    {
        StartFast();
        Console("add item pistol 1");
        List<Survivor> survivors = BaseSurvivors;
        survivors[0].EquipItem(Slot("weapon"), Item("pistol"));
        Console("spawn object watchtower 14 16");
        Console("spawn creature werewolf 2 2");
        Run("click notificationDisplayPanel/closeButton");
        CombatManager combat = GameManager.Instance.CombatManager;
        TowerRegionObject tower = (TowerRegionObject)Base.GetTile(MapPosition.Position(14, 16)).RegionObject;
        CombatUnit guard = combat.GetCombatUnit(survivors[0]);
        CombatUnit unarmed = combat.GetCombatUnit(survivors[1]);

        // Without a ranged weapon the order to the tower is refused with a log line.
        Vector2 unarmedAt = unarmed.WorldPosition;
        ClickTile(unarmedAt.x, unarmedAt.y);
        RightClickAt(new Vector2(14, 16));
        Run("wait 30");
        Assert.Contains("No ranged weapon equiped.", Screen());
        Assert.Null(tower.Occupant);
        Assert.Equal(unarmedAt, unarmed.WorldPosition);

        // With a pistol the survivor climbs in: hidden, on the tower, its range and cover raised by the tower's bonus.
        float range = survivors[0].Range;
        ClickTile(guard.WorldPosition.x, guard.WorldPosition.y);
        RightClickAt(new Vector2(14, 16));
        WaitUntil(() => tower.Occupant != null, 600, 10);
        Assert.Same(survivors[0], tower.Occupant);
        Assert.Same(tower, survivors[0].OccupyingTower);
        Assert.False(survivors[0].IsVisible);
        Assert.Equal(MapPosition.Position(14, 16), survivors[0].MapPosition);
        Assert.Equal(range + tower.TowerType.BonusRange, survivors[0].Range);
        // Selected up there, its hit chance over the werewolf counts the tower's cover (19% without it).
        Assert.Contains("Combatant Werewolf/hitChanceLabel: text \"20%\"", Screen());
    }

    // The event's popup closed, then the Defense Preparations list (no close button, Escape does not close it; Done does).
    private void PrepareDefense()
    {
        Run("click randomEventPanel/closeButton");
        Assert.Contains("defenseLaunchPanel/titleLabel: text \"Defense Preparations\"", Screen());
        Assert.DoesNotContain("defenseLaunchPanel/closeButton", Screen());
        Run("key Escape");
        Assert.Contains("defenseLaunchPanel/titleLabel: text \"Defense Preparations\"", Screen());
    }

    [Fact]
    public void BaseDefenseEventWarnsPreparesFightsOnTheBaseAndSummarizes()
    {
        StartFast();
        Console("add item pistol 1");
        Console("start event basedefense");
        Assert.Contains("titleLabel: text \"Attack Incoming\"", Screen());
        Run("click randomEventPanel/closeButton");
        WaitUntil(() => Screen().Contains("Attacked!"), 6000, 300);
        string attacked = Screen();
        Assert.Contains("randomEventPanel/titleLabel: text \"Attacked!\"", attacked);
        Assert.Contains("randomEventPanel/image: image event_baseattack", attacked);
        Assert.True(GameManager.Instance.TimeManager.IsPaused);

        PrepareDefense();
        Survivor guard = BaseSurvivors[0];
        Equip(guard, "weaponSlab", "pistol");
        Assert.Same(Item("pistol"), guard.Weapon);
        Run("click defenseLaunchPanel/doneButton");
        Assert.True(GameManager.Instance.IsCombatMode);
        Assert.False(GameManager.Instance.TimeManager.IsPaused);
        CombatManager combat = GameManager.Instance.CombatManager;
        Assert.Same(Base, combat.Region);
        Assert.Equal(3, combat.Survivors.Count);
        Assert.NotEmpty(combat.AllEnemies);
        Run("click notificationDisplayPanel/closeButton");

        List<CombatUnit> enemies = combat.AllEnemies.ToList();
        long scraps = GameState.Instance.inventory.GetItemCount("scraps");
        foreach (CombatUnit enemy in enemies)
        {
            enemy.Combatant.Health = 1;
        }
        WaitUntil(() => !GameManager.Instance.IsCombatMode, 6000);
        Assert.True(combat.DidWin);
        string summary = Screen();
        Assert.Contains("missionSummaryPanel/titleLabel: text \"Mission Summary\"", summary);
        Assert.Contains("EnemySlabPrefab (" + ((Enemy)enemies[0].Combatant).Type.Id + ")/countLabel", summary);
        Assert.Equal(scraps + combat.Loot.GetItemCount("scraps"), GameState.Instance.inventory.GetItemCount("scraps"));
    }

    [Fact]
    public void RescueDefenseBringsANewSurvivor()
    {
        StartFast();
        Console("start event rescuedefense");
        PrepareDefense();
        Run("click defenseLaunchPanel/doneButton", "click notificationDisplayPanel/closeButton");
        Assert.Equal(4, BaseSurvivors.Count);
        CombatManager combat = GameManager.Instance.CombatManager;
        foreach (CombatUnit enemy in combat.AllEnemies)
        {
            enemy.Combatant.Health = 1;
        }
        WaitUntil(() => !GameManager.Instance.IsCombatMode, 6000);
        Survivor rescued = BaseSurvivors.Last();
        Assert.Contains("InfoSlabPrefab (0)/image: image info_survivorrescued", Screen());
        Assert.Contains("survivorName: text \"" + rescued.Name + "\"", Screen());
    }

    [Fact]
    public void LostDefenseEndsTheGame()
    {
        StartFast();
        Console("spawn creature demon 2 2");
        Run("click notificationDisplayPanel/closeButton");
        foreach (Survivor survivor in BaseSurvivors)
        {
            survivor.Health = 1;
        }
        // Combat mode stays on (time stops); the game-over screen goes back to the title after a few seconds.
        WaitUntil(() => GameObject.Find("GameOverPrefab(Clone)") != null, 6000);
        // The HUD goes, time stops and the game-over screen is made.
        Assert.True(GameManager.Instance.TimeManager.IsPaused);
        Assert.DoesNotContain("Canvas/", Screen());
        Assert.NotNull(GameObject.Find("GameOverPrefab(Clone)"));
    }

    [Fact]
    public void RetreatTakesTheTeamOutOfMissionCombat()
    {
        StartFast();
        Console("add item pistol 2");
        OpenMission(8, 10, "scavenge");
        List<Survivor> team = BaseSurvivors.Take(2).ToList();
        foreach (Survivor survivor in team)
        {
            ToggleInTeam(survivor);
            Equip(survivor, "weaponSlab", "pistol");
        }
        Run("click doneButton");
        WaitUntil(() => GameManager.Instance.IsCombatMode, 2000);
        Run("click notificationDisplayPanel/closeButton");
        CombatManager combat = GameManager.Instance.CombatManager;

        // With several survivors selected the toolbar offers only Retreat.
        SelectUnits(combat.Survivors);
        Assert.Contains("MainButtonSlabPrefab (ability_retreat)", Screen());
        Run("click \"MainButtonSlabPrefab (ability_retreat)\"");
        WaitUntil(() => !GameManager.Instance.IsCombatMode, 3000);
        Assert.False(combat.DidWin);
        Assert.DoesNotContain("missionSummaryPanel", Screen());

        Taskforce taskforce = World.taskforces.Contents.Single();
        Assert.Equal(team, taskforce.Members);
        Run("click Speed8");
        WaitUntil(() => BaseSurvivors.Count == 3, 3000);
        Assert.Equal(3, BaseSurvivors.Count);
    }
}

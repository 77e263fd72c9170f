// Rules the jobs rest on, below what the Player shows: path finding and path smoothing, whether blocked tiles split
// the base, the stock (Inventory) and costs checked against it, skill levels, map generation (clusters and the
// minimums a base map must meet), the cellular automata rules, and the config tree. Classes that need game state run
// in a started game; the rest stand alone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Apocalypse.CellularAutomata;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
    private static MapPosition P(int x, int y)
    {
        return MapPosition.Position(x, y);
    }

    private static RegionObjectType ObjectType(string id)
    {
        return EntityTypeGetter<RegionObjectType>.GetEntityType(id);
    }

    // A started game and an empty 9x9 region of its own (the ids differ per test: regions listen to static events).
    private Region NewRegion(string id)
    {
        StartNewGame("4242");
        return RegionGenerator.CreateEmptyRegion(id, 9, 9);
    }

    // A wall along x = 4 from y = 0 up to y = top.
    private static List<RegionObject> WallColumn(Region region, int top)
    {
        return Enumerable.Range(0, top + 1).Select(y => region.objects.AddRegionGenerationObject(ObjectType("wall"), P(4, y))).ToList();
    }

    // ------------------------------------------------------------------ path finding

    [Fact]
    public void Astar_GoesAroundAWallTheShortestWay_AndFindsNoPathOnceWalledOff()
    {
        Region region = NewRegion("rules-astar");
        IPathCalculator astar = region.NonCachedPathCalculator;
        Assert.Equal(800, astar.GetDistance(P(0, 4), P(8, 4)));

        // Wall from y 0 to 7: the only way is the gap at y 8, with no diagonal step past a wall corner:
        // (0,4) to (3,8) is 3 diagonals and 1 straight (523), through (4,8) to (5,8) is 200, then 523 again.
        Assert.All(WallColumn(region, 7), Assert.NotNull);
        AstarPathCalculator.AstarResult result = astar.GetPath(P(0, 4), P(8, 4), 0);
        Assert.Equal(P(8, 4), result.path.Last());
        Assert.Contains(P(4, 8), result.path);
        MapPosition previous = P(0, 4);
        foreach (MapPosition step in result.path)
        {
            Assert.True(region.GetTile(step).IsPassable);
            Assert.True(Math.Abs(step.x - previous.x) <= 1 && Math.Abs(step.y - previous.y) <= 1);
            if (step.x != previous.x && step.y != previous.y)
            {
                Assert.True(region.GetTile(step.x, previous.y).IsPassable && region.GetTile(previous.x, step.y).IsPassable);
            }
            previous = step;
        }
        Assert.Equal(1246, astar.GetDistance(P(0, 4), P(8, 4)));

        // A distance of 1 stops next to the target. Of several targets the nearest by the path is chosen: (5,4) lies
        // nearer as the crow flies but behind the wall (1123), (3,8) is 523 away.
        result = astar.GetPath(P(0, 4), P(3, 4), 1);
        Assert.Equal(P(2, 4), result.path.Last());
        result = astar.GetPath(P(0, 4), new[] { P(5, 4), P(3, 8) }, 0);
        Assert.Equal(P(3, 8), result.chosenTarget);
        Assert.Equal(P(3, 8), result.path.Last());

        // The gap closed (the calculator follows added objects): no path, an endless distance; opened again, the
        // path is back.
        RegionObject plug = region.objects.AddRegionGenerationObject(ObjectType("wall"), P(4, 8));
        Assert.Null(astar.GetPath(P(0, 4), P(8, 4), 0));
        Assert.Equal(int.MaxValue, astar.GetDistance(P(0, 4), P(8, 4)));
        Assert.Equal(P(0, 0), astar.GetPath(P(0, 4), new[] { P(8, 4), P(0, 0) }, 0).chosenTarget);
        plug.DestroyObject();
        Assert.Equal(1246, astar.GetDistance(P(0, 4), P(8, 4)));
    }

    [Fact]
    public void Dijkstra_GivesEachTileItsDistanceToTheNearestSource_AndNoneBehindAWall()
    {
        Region region = NewRegion("rules-dijkstra");
        WallColumn(region, 8);
        DijkstraPathCalculator dijkstra = new DijkstraPathCalculator(region, new List<MapPosition> { P(0, 0), P(0, 8) });

        Assert.Equal(0f, dijkstra.GetDistance(P(0, 8)));
        Assert.Equal(4f, dijkstra.GetDistance(P(0, 4)), 3);
        Assert.Equal(1.41f, dijkstra.GetDistance(P(1, 7)), 3);
        // (3,2) is nearer the first source: 2 diagonals and 1 straight.
        Assert.Equal(3.82f, dijkstra.GetDistance(P(3, 2)), 3);
        Assert.Equal(-1f, dijkstra.GetDistance(P(4, 4)));
        Assert.Equal(-1f, dijkstra.GetDistance(P(6, 4)));

        // The path leaves its source out and ends at the tile, one step a tile (3.82: 2 diagonals and 1 straight from
        // the second source); a source has none.
        Assert.Equal(3.82f, dijkstra.GetDistance(P(3, 6)), 3);
        List<MapPosition> path = dijkstra.GetPath(P(3, 6));
        Assert.Equal(3, path.Count);
        Assert.Equal(P(3, 6), path.Last());
        MapPosition previous = P(0, 8);
        foreach (MapPosition step in path)
        {
            Assert.Equal(1, Math.Max(Math.Abs(step.x - previous.x), Math.Abs(step.y - previous.y)));
            previous = step;
        }
        Assert.Null(dijkstra.GetPath(P(0, 0)));
    }

    [Fact]
    public void SmoothPath_DropsPointsWalkableInAStraightLine_ButKeepsTheCornerAroundAWall()
    {
        Region region = NewRegion("rules-smooth");
        List<MapPosition> open = region.NonCachedPathCalculator.GetPath(P(0, 0), P(8, 2), 0).path;
        open.Insert(0, P(0, 0));
        Assert.Equal(new[] { P(0, 0), P(8, 2) }, open.SmoothPath(region.CanWalkBetween));

        WallColumn(region, 7);
        Assert.False(region.CanWalkBetween(P(0, 4), P(8, 4)));
        Assert.True(region.CanWalkBetween(P(0, 8), P(8, 8)));
        List<MapPosition> around = region.NonCachedPathCalculator.GetPath(P(0, 4), P(8, 4), 0).path;
        around.Insert(0, P(0, 4));
        List<MapPosition> smooth = around.SmoothPath(region.CanWalkBetween);
        Assert.True(smooth.Count > 2 && smooth.Count < around.Count);
        Assert.Equal(P(0, 4), smooth.First());
        Assert.Equal(P(8, 4), smooth.Last());
        for (int i = 1; i < smooth.Count; i++)
        {
            Assert.True(region.CanWalkBetween(smooth[i - 1], smooth[i]));
        }
    }

    [Fact]
    public void Connectivity_StartsInTheNextColumnWhenTheFirstIsAllWall()
    {
        Region region = NewRegion("rules-connectivity");
        for (int y = 0; y < 9; y++)
        {
            region.objects.AddRegionGenerationObject(ObjectType("wall"), P(0, y));
        }
        Assert.True(new ConnectivityTester(region).IsGraphConnectedWithout(new List<RegionTile>()));
    }

    // ------------------------------------------------------------------ the stock and costs

    [Fact]
    public void Inventory_RemovesAllOrNothingOrWhatIsThere_AndTellsSetChangesFromCountChanges()
    {
        Inventory stock = new Inventory();
        int changed = 0, refreshed = 0;
        long woodDelta = 0;
        stock.onChanged += () => changed++;
        stock.onRefreshed += () => refreshed++;
        stock.onItemCountChange += (item, amount) => woodDelta += item.Id == "wood" ? amount : 0;

        stock.AddItems("wood", 5);
        stock.AddItems("wood", 1);
        stock.AddItems("metal", 2);
        Assert.Equal(2, changed);
        Assert.Equal(1, refreshed);
        Assert.Equal(6, woodDelta);

        Inventory cost = new Inventory();
        cost.AddItems("wood", 3);
        cost.AddItems("metal", 4);
        Assert.False(stock.CheckHasItems(cost));
        Assert.False(stock.RemoveItems(cost, false));
        Assert.Equal(6, stock.GetItemCount("wood"));
        Assert.Equal(2, stock.GetItemCount("metal"));
        // Partial: what is there goes; metal runs out, so the item set changes.
        Assert.False(stock.RemoveItems(cost, true));
        Assert.Equal(3, stock.GetItemCount("wood"));
        Assert.Equal(0, stock.GetItemCount("metal"));
        Assert.Equal(new[] { "wood" }, stock.Contents.Select(s => s.Id));
        Assert.Equal(3, changed);

        Assert.Equal(0, stock.RemoveItems("wood", 4L, false));
        Assert.Equal(3, stock.RemoveItems("wood", 4L));
        Assert.True(stock.IsEmpty);
        Assert.Equal(0, woodDelta);

        // Food by nutrition: 50 needs 2 canned food (40 each); 200 is more than there is.
        Inventory food = new Inventory();
        food.AddItems("cannedfood", 3);
        Assert.Equal(2, food.GetItemsWithProperty("nutrition", 50f, true).GetItemCount("cannedfood"));
        Assert.Null(food.GetItemsWithProperty("nutrition", 200f, true));
        Assert.Equal(3, food.GetItemsWithProperty("nutrition", 200f, false).GetItemCount("cannedfood"));
        Assert.Equal(120f, food.SumProperty("nutrition"));
    }

    [Fact]
    public void Costs_AreCheckedLiveAgainstTheStock_UntilClosed()
    {
        Inventory stock = new Inventory();
        stock.AddItems("wood", 2);
        Inventory costs = new Inventory();
        costs.AddItems("wood", 4);
        costs.AddItems("metal", 1);
        CostsContainer container = new CostsContainer(costs, stock);
        int refreshed = 0;
        container.onRefreshed += () => refreshed++;

        CostsItem wood = container.Contents.Single(c => c.Id == "wood");
        CostsItem metal = container.Contents.Single(c => c.Id == "metal");
        Assert.False(wood.IsAvailable);
        Assert.Equal(4, wood.AmountRequired);
        Assert.Equal(2, wood.InventoryItemStack.Count);

        stock.AddItems("wood", 2);
        stock.AddItems("metal", 1);
        Assert.True(wood.IsAvailable);
        Assert.True(metal.IsAvailable);
        Assert.Equal(4, wood.InventoryItemStack.Count);
        Assert.Equal(2, refreshed);

        container.Closed();
        stock.RemoveItems("wood", 1L);
        Assert.False(wood.IsAvailable);
        Assert.Equal(2, refreshed);
    }

    // ------------------------------------------------------------------ skills

    [Fact]
    public void Skills_RiseByTheConfiguredCostsCarryingTheRestOver_UpToTheMaximum_AndScaleWork()
    {
        StartNewGame("4242");
        Survivor survivor = GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.First();
        survivor.Skillset.ReplaceTraits(new string[0]);
        SurvivorSkill skill = survivor.Skillset.AllSkills.OrderBy(s => s.SkillLevel).First();
        int level = skill.SkillLevel;
        // config.skilllevelcost: 10 a level from level 0, 25 from 3, 50 from 6.
        Func<int, float> cost = l => l >= 6 ? 50f : l >= 3 ? 25f : 10f;
        skill.GainExperience(cost(level) + cost(level + 1) + 3f - skill.Experience, survivor);
        Assert.Equal(level + 2, skill.SkillLevel);
        Assert.Equal(3f, skill.Experience, 3);

        skill.GainExperience(10000f, survivor);
        Assert.Equal(SurvivorSkill.maxLevel, skill.SkillLevel);
        Assert.Equal(0f, skill.Experience);
        skill.GainExperience(100f, survivor);
        Assert.Equal(SurvivorSkill.maxLevel, survivor.Skillset.GetSkillLevel(skill.Id));
        Assert.Equal(0f, skill.Experience);

        // Work by skill level: half at 0, as it is at 3, three times at the maximum.
        Assert.Equal(5f, Formulas.ModifyWorkBySkill(10f, 0), 3);
        Assert.Equal(10f, Formulas.ModifyWorkBySkill(10f, 3), 3);
        Assert.Equal(30f, Formulas.ModifyWorkBySkill(10f, SurvivorSkill.maxLevel), 3);
    }

    // ------------------------------------------------------------------ map generation

    [Fact]
    public void Generation_ClustersKeepTheirCountsAndEdgeDistance_AndAMapShortOfAMinimumIsRejected()
    {
        StartNewGame("4242");
        Region region = RegionGenerator.CreateEmptyRegion("rules-generation", 30, 30);
        Assert.False(RegionGenerator.ValidateMinimums(region, "Generator"));

        // From Generator: 2 rock clusters of 3-4 minerals each, centres at least 3 tiles in from the edge and 6 apart;
        // scrap 5-6 metals shared out between 2 clusters.
        ClusterDistributor rocks = new ClusterDistributor(region, ConfigParser.GetInstance("Generator").GetConfig("clusters.rocks"));
        ClusterData[] centres = rocks.Clusters.ToArray();
        Assert.Equal(2, centres.Length);
        Assert.All(centres, c => Assert.InRange(c.objectCount, 3, 4));
        Assert.All(centres, c => Assert.True(c.centerPosition.x >= 3 && c.centerPosition.x <= 26 && c.centerPosition.y >= 3 && c.centerPosition.y <= 26));
        Assert.True(Math.Max(Math.Abs(centres[0].centerPosition.x - centres[1].centerPosition.x), Math.Abs(centres[0].centerPosition.y - centres[1].centerPosition.y)) >= 6);
        ClusterDistributor scrap = new ClusterDistributor(region, ConfigParser.GetInstance("Generator").GetConfig("clusters.scrap"));
        ClusterData[] shares = scrap.Clusters.ToArray();
        Assert.InRange(shares.Sum(c => c.objectCount), 5, 6);
        Assert.InRange(shares[0].objectCount - shares[1].objectCount, 0, 1);

        RegionGenerator.GenerateObjectsFromClusters(region, ObjectType("minerals"), rocks);
        RegionGenerator.GenerateObjectsFromClusters(region, ObjectType("metals"), scrap);
        Assert.Equal(centres.Sum(c => c.objectCount), region.objects.GetObjectsOfType("minerals").Count);
        Assert.Equal(shares.Sum(c => c.objectCount), region.objects.GetObjectsOfType("metals").Count);
        // Still short of trees (10 needed): rejected until there are ten.
        Assert.False(RegionGenerator.ValidateMinimums(region, "Generator"));
        List<RegionTile> free = region.AllTiles.Where(t => t.Objects.Count == 0).ToList();
        for (int i = 0; i < 9; i++)
        {
            region.objects.AddRegionGenerationObject(ObjectType("tree"), free[i].position);
        }
        Assert.False(RegionGenerator.ValidateMinimums(region, "Generator"));
        region.objects.AddRegionGenerationObject(ObjectType("tree"), free[9].position);
        Assert.True(RegionGenerator.ValidateMinimums(region, "Generator"));
        // The started base met them too.
        Assert.True(RegionGenerator.ValidateMinimums(GameState.Instance.regions.BaseRegion, "Generator"));
    }

    // GameManager.CreateEnemies asks each combat map for enemy groups 8 tiles apart: every map has room for two.
    [Fact]
    public void CombatMaps_HaveEnemyStartsForTwoGroupsEightTilesApart()
    {
        IEnumerable<string> maps = Enumerable.Range(1, GameManager.combatMapsCount).Select(i => "CombatMap" + i).Concat(new[] { "HellgateMap" });
        Assert.All(maps, map =>
        {
            MapParser parser = MapParser.GetInstance(map);
            MapPosition[] first = parser.GetEnemyPositions(4, 4, new List<MapPosition>(), 8f);
            MapPosition[] second = parser.GetEnemyPositions(4, 4, first.ToList(), 8f);
            Assert.True(first.All(a => second.All(b => Utils.GetDistanceMultiplied(a, b) >= 800)), map);
            // More starts than a map has: they are drawn again, and no slot is left empty.
            Task<MapPosition[]> many = Task.Run(() => parser.GetPlayerPositions(40));
            Assert.True(many.Wait(5000), map);
            Assert.DoesNotContain(null, many.Result);
        });
    }

    [Fact]
    public void AutomataRules_ParseEachConditionAndChance_AndCountOnlyNeighboursInsideTheMap()
    {
        Dictionary<int, int> counts = new Dictionary<int, int> { { 1, 3 } };
        Assert.True(new Rule("0,1:>2,1,1").DoesMatch(0, counts));
        Assert.False(new Rule("0,1:>3,1,1").DoesMatch(0, counts));
        Assert.True(new Rule("0,1:>e3,1").DoesMatch(0, counts));
        Assert.True(new Rule("0,1:<e3,1").DoesMatch(0, counts));
        Assert.False(new Rule("0,1:<3,1").DoesMatch(0, counts));
        Assert.True(new Rule("0,1:3,1").DoesMatch(0, counts));
        Assert.False(new Rule("0,1:2,1").DoesMatch(0, counts));
        // Another cell type, a chance of 0, and a neighbour type not counted at all (0 of them).
        Assert.False(new Rule("2,1:>2,1,1").DoesMatch(0, counts));
        Assert.False(new Rule("0,1:>2,1,0").DoesMatch(0, counts));
        Assert.True(new Rule("0,2:0,5").DoesMatch(0, counts));
        Assert.Equal(5, new Rule(" 0 , 2 : <1 , 5 ").resultType);

        // A 3x3 map all of type 1: corners see 3 neighbours, edges 5, the centre 8. The first matching rule wins.
        CellularAutomata automata = new CellularAutomata(3, 3, new Dictionary<int, float> { { 1, 1f } });
        automata.Simulate(1, new List<Rule> { new Rule("1,1:<e3,0"), new Rule("1,1:<e5,2"), new Rule("1,1:>e0,3") }, false);
        Assert.Equal(new[] { 0, 2, 0, 2, 3, 2, 0, 2, 0 }, automata.Map.Cast<int>());
        // Each step reads the previous one: the centre now has 4 type-2 neighbours.
        automata.Simulate(1, new List<Rule> { new Rule("3,2:4,7") }, false);
        Assert.Equal(7, automata.Map[1, 1]);
        Assert.Equal(2, automata.Map[0, 1]);
    }

    // ------------------------------------------------------------------ the config tree

    [Fact]
    public void ConfigEntity_InheritsFromParents_NullRemovesAChild_AndAMissingKeyIsLoggedAsAnError()
    {
        ConfigEntity root = new ConfigEntity(null, string.Empty, new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("animals.base.speed", "2"),
            new KeyValuePair<string, string>("animals.base.color", "red"),
            new KeyValuePair<string, string>("animals.base.loot.scraps", "3"),
            new KeyValuePair<string, string>("animals.wolf.parents", "animals.none"),
            new KeyValuePair<string, string>("animals.wolf.parents", "animals.base"),
            new KeyValuePair<string, string>("animals.wolf.speed", "5"),
            new KeyValuePair<string, string>("animals.wolf.loot", "~null~"),
            new KeyValuePair<string, string>("animals.wolf.loot.wood", "1"),
            new KeyValuePair<string, string>("animals.wolf.names", "pack~1-3,lone"),
        });
        ConfigEntity wolf = root.GetChild("animals.wolf");
        Assert.Equal("5", wolf.GetValue("speed"));
        Assert.Equal("red", wolf.GetValue("color"));
        Assert.Equal("2", root.GetValue("animals.base.speed"));
        Inventory loot = ConfigUtils.ParseInventory(wolf, "loot");
        Assert.Equal(1, loot.GetItemCount("wood"));
        Assert.Equal(0, loot.GetItemCount("scraps"));
        Assert.Equal(new[] { "pack1", "pack2", "pack3", "lone" }, wolf.GetValue("names").GetStringArray());
        Assert.Equal(new[] { "base", "wolf" }, root.GetChild("animals").ChildNames.OrderBy(n => n));
        Assert.True(root.HasPath("animals.wolf.loot.wood"));
        Assert.False(root.HasPath("animals.wolf.loot.scraps"));

        List<string> errors = new List<string>();
        Action<LogType, string> listen = (type, message) => { if (type == LogType.Error) errors.Add(message); };
        EngineHost.Logged += listen;
        try
        {
            Assert.Equal("9", wolf.GetValueOrDefault("size", "9"));
            Assert.Empty(errors);
            Assert.Null(wolf.GetValue("size"));
            Assert.Null(wolf.GetChild("speed"));
        }
        finally
        {
            EngineHost.Logged -= listen;
        }
        Assert.Equal(new[] { "Value not found: size at animals.wolf", "Child ConfigEntity not found: speed at animals.wolf" }, errors);

        // Conditions as the data writes them.
        Assert.True(ConfigUtils.CheckCondition(3f, ">e3"));
        Assert.False(ConfigUtils.CheckCondition(3f, ">3"));
        Assert.True(ConfigUtils.CheckCondition(3f, "<e3"));
        Assert.True(ConfigUtils.CheckCondition(3f, "3"));
        Assert.All(Enumerable.Range(0, 50), i => Assert.InRange(ConfigUtils.GetRandomFromRangeInt("2-4"), 2, 4));
    }

    // tests/ModData/Game sets the combat walk speed to 1.5; the enemy AI's frame count (a whole number) has its own key.
    [Fact]
    public void Config_EnemyAiFrameFrequencyIsReadUnderItsOwnKey()
    {
        WithDataFolder("Game", () => Assert.Equal(1, ConfigUtils.EnemyAiFrameFrequency));
    }
}

// The base jobs: camera and map display, selecting, tile commands and
// tasks, area actions, the task list, priorities, needs, moving survivors, building and destroying, each played
// through the Player's start.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts with StartNewGame("1234") and then drives the game through Run commands (keys,
/// mouse moves, clicks, drags, waits). The checks read GameState and GameManager directly, and also
/// read the text that Run returns for "screen" or "at".
/// </summary>
public class BaseJobsTests : GameTest
{
    private static Region Base
    {
        // This is read again on each use, so it follows the game that the current test started.
        get { return GameState.Instance.regions.BaseRegion; }
    }

    private static Survivor[] Survivors
    {
        // A new array is made on each read. A survivor who has died is missing from later reads,
        // and the starvation test relies on that.
        get { return Base.survivors.AllSurvivors.ToArray(); }
    }

    private static string Selected
    {
        // The selected combatants' names are joined with commas in the selection manager's order,
        // so checks compare against strings such as "a,b". An empty selection gives "".
        get { return string.Join(",", GameManager.Instance.SelectionManager.SelectedCombatants.Select(c => c.Name)); }
    }

    // The tile nearest to the survivors' start (the middle of the view) that holds an object of the type.
    private static RegionTile NearestWith(string objectId, RegionTile excluding = null)
    {
        // Tiles are ranked by Manhattan distance |dx|+|dy| from the first survivor. From (10,10),
        // a tree at (12,9) scores 3 and beats one at (10,14), which scores 4. OrderBy is stable,
        // so ties keep AllTiles order. First throws if no tile matches. Passing the first result
        // as excluding gives the next-nearest tile.
        MapPosition centre = Survivors[0].MapPosition;
        return Base.AllTiles
            .Where(t => t != excluding && t.RegionObject != null && t.RegionObject.Type.Id == objectId)
            .OrderBy(t => Math.Abs(t.position.x - centre.x) + Math.Abs(t.position.y - centre.y))
            .First();
    }

    // A free passable tile near the start, with free tiles around it.
    private static RegionTile FreeTile(int dx, int dy)
    {
        // A tile qualifies only if it has no objects, is passable and has no survivor on it. It is
        // ranked by Manhattan distance to the first survivor's position shifted by (dx, dy). For a
        // survivor at (10,10), FreeTile(-2,-2) prefers (8,8).
        MapPosition centre = Survivors[0].MapPosition;
        return Base.AllTiles
            .Where(t => t.Objects.Count == 0 && t.IsPassable && Survivors.All(s => !s.MapPosition.Equals(t.position)))
            .OrderBy(t => Math.Abs(t.position.x - centre.x - dx) + Math.Abs(t.position.y - centre.y - dy))
            .First();
    }

    private static string At(RegionTile tile)
    {
        // This gives the tile's centre as "x.5 y.5", so tile (3,7) becomes "3.5 7.5". The
        // invariant culture keeps a decimal comma out of the command text.
        return (tile.position.x + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture) + " "
            + (tile.position.y + 0.5f).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private string Log
    {
        // Only the screen lines under Canvas/LogPanel/ are kept, so Contains checks match log
        // messages and not other widgets.
        get { return string.Join("\n", Run("screen").Split('\n').Where(l => l.StartsWith("Canvas/LogPanel/"))); }
    }

    // ------------------------------------------------------------------ one test a job

    [Fact]
    public void CameraPansZoomsAndShowsTheWorldAndBaseMaps()
    {
        StartNewGame("1234");
        Camera camera = Camera.main;
        Vector3 start = camera.transform.position;
        float zoom = camera.orthographicSize;

        // Holding W and D pans up and to the right. LeftBracket zooms out, which means a larger
        // orthographicSize, and RightBracket zooms back in.
        Run("hold W+D", "wait 30", "release W+D");
        Assert.True(camera.transform.position.y > start.y && camera.transform.position.x > start.x);
        Run("hold LeftBracket", "wait 30", "release LeftBracket");
        Assert.True(camera.orthographicSize > zoom);
        zoom = camera.orthographicSize;
        Run("hold RightBracket", "wait 10", "release RightBracket");
        Assert.True(camera.orthographicSize < zoom);
        Vector3 panned = camera.transform.position;

        // M switches to the world map and back to the base. Returning leaves the camera within 1
        // unit of where the panning had left it.
        Run("key M");
        Assert.Equal("world", GameManager.Instance.DisplayedRegion.Id);
        Assert.Contains("RegionMap/", Run("at 0.5 0.5"));
        Run("key M");
        Assert.Equal(Base.Id, GameManager.Instance.DisplayedRegion.Id);
        Assert.Contains("Tile (", Run("at " + At(Base.GetTile(Survivors[0].MapPosition))));
        Assert.True((panned - camera.transform.position).magnitude < 1f);

        // Wherever the pointer was, a click on the middle of the minimap shows the middle of the base.
        Run("mouse " + At(Base.GetTile(Survivors[0].MapPosition)), "click minimapImage", "wait 60");
        // This is the midpoint between the world origin and the last tile's world position. After
        // the minimap click and 60 waits, the camera must be within 0.1 of it.
        Vector2 middle = (Vector2)RegionMapScript.ToWorldPosition(Base.SizeX - 1, Base.SizeY - 1) / 2f;
        Assert.True((middle - (Vector2)camera.transform.position).magnitude < 0.1f);
    }

    [Fact]
    public void SelectingSurvivorsWithClicksShiftDragKeysAndGroups()
    {
        StartNewGame("1234");
        Survivor[] s = Survivors;
        // These are the tile-centre strings of the first two survivors. Moving the mouse onto one
        // selects that survivor alone, and with LeftShift held it adds the survivor to the
        // selection.
        string first = At(Base.GetTile(s[0].MapPosition)), second = At(Base.GetTile(s[1].MapPosition));

        Run("mouse " + first);
        Assert.Equal(s[0].Name, Selected);
        Run("hold LeftShift", "mouse " + second, "release LeftShift");
        Assert.Equal(s[0].Name + "," + s[1].Name, Selected);

        // Q selects all three survivors. Ctrl+5 stores them as group 5. Pointing at the second
        // survivor narrows the selection to one, and pressing 5 brings the three back. Alpha1 then
        // gives the first survivor alone.
        Run("key Q");
        Assert.Equal(3, GameManager.Instance.SelectionManager.SelectedCombatants.Count);
        Run("key LeftControl+Alpha5", "mouse " + second);
        Assert.Equal(s[1].Name, Selected);
        Run("key Alpha5");
        Assert.Equal(3, GameManager.Instance.SelectionManager.SelectedCombatants.Count);
        Run("key Alpha1");
        Assert.Equal(s[0].Name, Selected);

        // A drag over the first two survivors' tiles selects them only.
        Run("drag " + (s[0].MapPosition.x - 0.5f) + " " + (s[0].MapPosition.y - 0.5f) + " " + (s[1].MapPosition.x + 1.5f) + " " + (s[1].MapPosition.y + 1.5f));
        Assert.Equal(s[0].Name + "," + s[1].Name, Selected);

        // A tile click selects the tile and shows its commands.
        Run("mouse " + At(NearestWith("tree")));
        // The context panel names each command as SpriteAndHoverSlabPrefab (command id). Seeing
        // chop shows that the tree tile was picked rather than a survivor.
        Assert.Contains("contextCommandsPanel/listGameObject/items/SpriteAndHoverSlabPrefab (chop)", Run("screen"));
    }

    [Fact]
    public void TileCommandIsWorkedByASurvivorAndCancelRemovesIt()
    {
        StartNewGame("1234");
        RegionTile tree = NearestWith("tree");
        RegionTile bush = NearestWith("berrybush");
        long wood = Count("wood");

        // Two tasks are queued through the context commands: chop on the nearest tree and gather
        // on the nearest berry bush.
        Run("mouse " + At(tree), "click SpriteAndHoverSlabPrefab (chop)");
        Run("mouse " + At(bush), "click SpriteAndHoverSlabPrefab (gather)");
        Assert.Equal(2, GameState.Instance.tasks.Contents.Count());

        // Cancel: the busy tile offers only the cancel command.
        Run("mouse " + At(bush));
        // A tile with a task offers no gather command. Cancel-task clears its TileTask and leaves
        // chop as the only task.
        Assert.DoesNotContain("(gather)", Run("screen"));
        Run("click SpriteAndHoverSlabPrefab (cancel-task)");
        Assert.Null(bush.TileTask);
        Assert.Equal("chop", GameState.Instance.tasks.Contents.Single().GroupId);

        // At Speed8, after 240 waits the chopper stands on or next to the tree (at most 1 away on
        // each axis) and has already added wood.
        Run("click Speed8", "wait 240");
        // Single throws if no survivor, or more than one, holds a task, so this also checks that
        // exactly one survivor took the job.
        Survivor chopper = Survivors.Single(x => x.Task != null);
        Assert.True(Math.Abs(chopper.MapPosition.x - tree.position.x) <= 1 && Math.Abs(chopper.MapPosition.y - tree.position.y) <= 1);
        Assert.True(Count("wood") > wood);

        // After 900 more waits the tree is felled, which removes both the object and its task.
        Run("wait 900");
        Assert.Null(tree.RegionObject);
        Assert.Empty(GameState.Instance.tasks.Contents);
    }

    [Fact]
    public void AreaActionQueuesATaskOnEveryFittingTileAndTheCancelGroupRemovesThem()
    {
        StartNewGame("1234");
        RegionTile first = NearestWith("tree");
        RegionTile second = NearestWith("tree", first);
        // These are the corners of the rectangle spanned by the two nearest trees, whichever order
        // they come in. trees counts every tree inside it, including those two, as the expected
        // number of chop tasks.
        int x1 = Math.Min(first.position.x, second.position.x), y1 = Math.Min(first.position.y, second.position.y);
        int x2 = Math.Max(first.position.x, second.position.x), y2 = Math.Max(first.position.y, second.position.y);
        int trees = Base.AllTiles.Count(t => t.position.x >= x1 && t.position.x <= x2 && t.position.y >= y1 && t.position.y <= y2
            && t.RegionObject != null && t.RegionObject.Type.Id == "tree");
        string rectangle = (x1 + 0.5f) + " " + (y1 + 0.5f) + " " + (x2 + 0.5f) + " " + (y2 + 0.5f);

        // T opens the area actions. Choosing chop and dragging puts one chop task on each fitting
        // tile.
        Run("key T", "click SpriteAndHoverSlabPrefab (chop)", "drag " + rectangle);
        Assert.Equal(trees, GameState.Instance.tasks.Contents.Count(t => t.GroupId == "chop"));
        Assert.NotNull(first.TileTask);
        Assert.NotNull(second.TileTask);

        // The cancel area action over the same rectangle removes those tasks. Since only chop
        // tasks existed, the list ends empty.
        Run("key T", "click SpriteAndHoverSlabPrefab (cancel)", "drag " + rectangle);
        Assert.Empty(GameState.Instance.tasks.Contents);
    }

    [Fact]
    public void TaskListShowsTasksAndRemovesOne()
    {
        StartNewGame("1234");
        Run("mouse " + At(NearestWith("tree")), "click SpriteAndHoverSlabPrefab (chop)");
        Run("mouse " + At(NearestWith("berrybush")), "click SpriteAndHoverSlabPrefab (gather)");

        // K opens the task list, whose rows show the group names. A row's cancel button is clicked
        // under that row (TaskSlabPrefab (task id)/cancelButton), after hovering it.
        Run("key K");
        string screen = Run("screen");
        Assert.Contains("taskName: text \"Chop\"", screen);
        Assert.Contains("taskName: text \"Gather\"", screen);

        TaskBase gather = GameState.Instance.tasks.Contents.Single(t => t.GroupId == "gather");
        Run("hover TaskSlabPrefab (" + gather.Id + ")", "click TaskSlabPrefab (" + gather.Id + ")/cancelButton");
        Assert.DoesNotContain("taskName: text \"Gather\"", Run("screen"));
        Assert.Equal("chop", GameState.Instance.tasks.Contents.Single().GroupId);
    }

    [Fact]
    public void PrioritiesPanelTogglesAndReordersGroupsThatSteerAssignment()
    {
        StartNewGame("1234");
        Survivor[] s = Survivors;
        // With the first survivor selected, this opens the priorities panel, which has one row of
        // group buttons per survivor, keyed by Uid.
        Run("mouse " + At(Base.GetTile(s[0].MapPosition)), "click prioritiesButton");

        // Chop off for everyone but the last survivor.
        foreach (Survivor survivor in s.Take(2))
        {
            // Clicking chop's button in a row takes chop out of that survivor's
            // TaskGroupIdsByPriority.
            Run("click \"SurvivorPrioritiesSlabPrefab (" + survivor.Uid + ")/items/TaskPrioritySlabPrefab (chop)/button\"");
            Assert.DoesNotContain("chop", survivor.TaskGroupIdsByPriority);
        }
        // Dragging gather along the list puts it after groups it was ahead of.
        int gather = s[2].AllTaskGroupIdsByPriority.IndexOf("gather");
        // This drags gather 100 units to the right along the third survivor's row. Its index in
        // AllTaskGroupIdsByPriority must grow.
        Run("uidrag \"SurvivorPrioritiesSlabPrefab (" + s[2].Uid + ")/items/TaskPrioritySlabPrefab (gather)\" 100 0");
        Assert.True(s[2].AllTaskGroupIdsByPriority.IndexOf("gather") > gather);
        Run("key Escape");

        // Chop is now enabled only for s[2], so the new chop task must be assigned to s[2] within
        // 30 waits.
        Run("mouse " + At(NearestWith("tree")), "click SpriteAndHoverSlabPrefab (chop)", "wait 30");
        Assert.Equal(s[2], GameState.Instance.tasks.Contents.Single().AssignedTo);
    }

    [Fact]
    public void SurvivorsEatWhenHungryAndSleepInBeds()
    {
        StartNewGame("1234");
        // A bed is built first (600 waits at Speed8) so that a tired survivor has somewhere to
        // sleep.
        Run("key B", "click BuildSlabPrefab (bed)", "mouse " + At(FreeTile(-2, -2)), "click Speed8", "wait 600");
        RegionObject bed = Base.objects.ObjectsInRegion.Single(o => o.Type.Id == "bed");
        Survivor[] s = Survivors;
        long food = Count("berries") + Count("cannedfood");

        // s[0] is made hungry and s[1] tired. The food stock counts berries plus canned food, so
        // it drops whichever of them is eaten.
        s[0].Nutrition = 25f;
        s[1].Energy = 15f;
        // Just after the meal: fed up to the maximum, not past it.
        Run("wait 30");
        Assert.InRange(s[0].Nutrition, 90f, s[0].MaxNutrition);
        Run("wait 270");
        Assert.True(s[0].Nutrition > 25f);
        Assert.True(Count("berries") + Count("cannedfood") < food);
        // Sleeping puts s[1] on the bed's BasePosition, and energy rises above the 15 it was set
        // to.
        Assert.Equal(bed.BasePosition, s[1].MapPosition);
        Assert.True(s[1].Energy > 15f);
    }

    [Fact]
    public void RightClickMovesTheSelectedSurvivors()
    {
        StartNewGame("1234");
        Survivor[] s = Survivors;
        RegionTile target = FreeTile(-3, 3);

        // With only s[0] selected, the right-click sends it to the target. After 180 waits it
        // stands exactly on that tile.
        Run("mouse " + At(Base.GetTile(s[0].MapPosition)), "rmouse " + At(target), "wait 180");
        Assert.Equal(target.position, s[0].MapPosition);

        // Several survivors go to distinct free tiles at and next to the target.
        target = FreeTile(3, 3);
        // Q selects all three survivors. Their positions end pairwise distinct, each within 2
        // tiles of the target on both axes.
        Run("key Q", "rmouse " + At(target), "wait 240");
        Assert.Equal(3, s.Select(x => x.MapPosition).Distinct().Count());
        Assert.All(s, x => Assert.True(Math.Abs(x.MapPosition.x - target.position.x) <= 2 && Math.Abs(x.MapPosition.y - target.position.y) <= 2));

        // One survivor right-clicking a tile with a task gets the choice to move there or take the task.
        RegionTile tree = NearestWith("tree");
        // The 5 waits let one survivor take the chop task, so First finds a survivor without a
        // task.
        Run("mouse " + At(tree), "click SpriteAndHoverSlabPrefab (chop)", "wait 5");
        Survivor other = s.First(x => x.Task == null);
        Run("mouse " + At(Base.GetTile(other.MapPosition)), "rmouse " + At(tree));
        Assert.Contains("SpriteAndHoverSlabPrefab (move-to-dest)", Run("screen"));
        // Assign-task gives the tree's task to the survivor who right-clicked it and marks it
        // manuallyAssigned.
        Run("click SpriteAndHoverSlabPrefab (assign-task)");
        Assert.Equal(other, tree.TileTask.AssignedTo);
        Assert.True(tree.TileTask.manuallyAssigned);
    }

    [Fact]
    public void BuildPlacesASiteThatSurvivorsBuild()
    {
        StartNewGame("1234");
        RegionTile tile = FreeTile(-2, -2);
        long wood = Count("wood");

        Run("key B", "click BuildSlabPrefab (bed)", "mouse " + At(tile));
        // Placing a bed takes its 4 wood at once and leaves a ConstructionObject drawn with the
        // 1x1 construction sprite. Only after the survivors build it does the tile hold a bed.
        Assert.Equal(wood - 4, Count("wood"));
        Assert.IsType<ConstructionObject>(tile.RegionObject);
        Assert.Contains("sprite object_construction_1x1", Run("at " + At(tile)));

        Run("click Speed8", "wait 600");
        Assert.Equal("bed", tile.RegionObject.Type.Id);
        Assert.Contains("sprite object_bed", Run("at " + At(tile)));
        Assert.Contains("Bed built", Log);

        // A wall on the first passable tile of the map blocks nothing.
        Run("key B", "click BuildSlabPrefab (wall)", "mouse 0.5 0.5");
        Assert.IsType<ConstructionObject>(Base.GetTile(0, 0).RegionObject);
    }

    [Fact]
    public void DestroyRemovesABuilding()
    {
        StartNewGame("1234");
        RegionTile tile = FreeTile(-2, -2);
        Run("key B", "click BuildSlabPrefab (bed)", "mouse " + At(tile), "click Speed8", "wait 600");
        Assert.Equal("bed", tile.RegionObject.Type.Id);

        // Destroy removes the object at once, without waiting for a task, and the bed sprite goes
        // from the tile.
        Run("mouse " + At(tile), "click SpriteAndHoverSlabPrefab (destroy)");
        Assert.Null(tile.RegionObject);
        Assert.DoesNotContain("object_bed", Run("at " + At(tile)));
    }

    // ------------------------------------------------------------------ rules and error paths

    [Fact]
    public void BuildRefusesBlockedTilesSplittingWallsAndMissingResources()
    {
        StartNewGame("1234");
        long wood = Count("wood");

        // A tree stands in the way.
        Run("key B", "click BuildSlabPrefab (bed)", "mouse " + At(NearestWith("tree")));
        // A refused placement takes no wood.
        Assert.Contains("Can't build here", Log);
        Assert.Equal(wood, Count("wood"));
        Run("rmouse " + At(FreeTile(0, 0)));

        // A wall across the whole base (on a row of free or impassable tiles) would cut it in two; zoomed out, the
        // whole row is on screen.
        int y = Enumerable.Range(2, Base.SizeY - 4).First(row => Enumerable.Range(0, Base.SizeX).All(x =>
            Base.GetTile(x, row).Objects.Count == 0 || !Base.GetTile(x, row).IsPassable) && Survivors.All(v => v.MapPosition.y != row));
        // y is the first row from 2 to SizeY-3 whose tiles are all empty or impassable and that no
        // survivor stands on; First throws if there is none. LeftBracket for 120 waits zooms out
        // so the drag from x 0.5 to SizeX-0.5 fits.
        Run("hold LeftBracket", "wait 120", "release LeftBracket");
        Run("key B", "click BuildSlabPrefab (wall)", "drag 0.5 " + (y + 0.5f) + " " + (Base.SizeX - 0.5f) + " " + (y + 0.5f));
        Assert.Contains("Building here will block areas of the base", Log);
        Assert.Equal(wood, Count("wood"));
        Run("rmouse " + At(FreeTile(0, 0)));

        // With Shift held the bed is placed again and again: two beds use up the wood, a third can't be paid for.
        Run("key B", "hold LeftShift", "click BuildSlabPrefab (bed)", "mouse " + At(FreeTile(-2, -2)), "mouse " + At(FreeTile(2, -2)));
        // While Shift is held the bed stays in hand: two sites at 4 wood each take 8. The third
        // one is refused for cost, which is logged, and the bed button turns not interactable. One
        // task remains per site.
        Assert.Equal(wood - 8, Count("wood"));
        Run("mouse " + At(FreeTile(0, 2)), "release LeftShift", "rmouse " + At(FreeTile(0, 0)));
        Assert.Contains("Not enough resources to Build Bed", Log);
        Run("key B");
        Assert.Contains("BuildSlabPrefab (bed)/button: button (not interactable)", Run("screen"));
        Assert.Equal(2, GameState.Instance.tasks.Contents.Count());
    }

    [Fact]
    public void StarvingSurvivorsLoseHealthAndDie()
    {
        StartNewGame("1234");
        Survivor[] s = Survivors;
        foreach (string food in new[] { "berries", "cannedfood" })
        {
            // Every berry and canned food is removed, so no survivor can eat.
            GameState.Instance.inventory.RemoveItems(food, Count(food), true);
        }
        s[0].Nutrition = 0f;
        s[0].Health = 1f;
        s[1].Nutrition = 0f;
        float health = s[1].Health;

        // With nutrition at 0, s[0] at health 1 starves within 300 waits, while s[1] only loses
        // health.
        Run("click Speed8", "wait 300");
        string log = Log;
        Assert.Contains(s[0].Name + " is hungry but found nothing to eat", log);
        Assert.Contains(s[0].Name + " starved to death.", log);
        Assert.True(s[1].Health < health);
        // Survivors is read again here: the dead s[0] is gone and the others keep their order.
        Assert.Equal(new[] { s[1], s[2] }, Survivors);
        // The step a survivor dies in heals it no more.
        s[1].Health = 0.045f;
        // s[1] still has no food and nutrition 0, so one simulated second from 0.045 must leave
        // health at 0 or below.
        s[1].Simulate(1f);
        Assert.True(s[1].Health <= 0f);
    }
}

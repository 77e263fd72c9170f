using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BaseJobsTests : GameTest
{
    private readonly ITestOutputHelper output;

    public BaseJobsTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    private void StartGame(string seed = "1234")
    {
        Boot();
        Run("click newButton", "type seed " + seed, "click startButton", "wait 60");
    }

    private void Dump(Transform t, int depth)
    {
        if (depth > 3) return;
        output.WriteLine(new string(' ', depth * 2) + t.gameObject.name + " active=" + t.gameObject.activeInHierarchy + " pos=" + t.position + " comps=" + string.Join(",", t.gameObject.GetComponents<Component>().Select(c => c.GetType().Name)));
        for (int i = 0; i < t.childCount && i < 4; i++) Dump(t.GetChild(i), depth + 1);
    }

    [Fact]
    public void Explore2()
    {
        StartGame();
        Region region = GameState.Instance.regions.BaseRegion;
        RegionTile tile = region.GetTile(14, 9);
        foreach (IContextCommand c in tile.Commands) output.WriteLine("cmd " + c.Id + " " + c.DisplayName + " avail=" + c.IsAvailable(tile));
        IContextCommand chop = tile.Commands.First(c => c.Id == "chop");
        chop.ContextCommandSelected(tile);
        output.WriteLine("tasks " + GameState.Instance.tasks.Contents.Count());
        for (int i = 0; i < 40; i++)
        {
            Run("wait 60");
            foreach (Survivor s in region.survivors.AllSurvivors) output.WriteLine(i + " " + s.Name + " " + s.MapPosition + " task=" + (s.Task == null ? "-" : s.Task.Label + " " + s.Task.WorkLeft) + " state=" + s.StateMachine.ActiveState.StateStr);
            output.WriteLine("wood " + GameState.Instance.inventory.GetItemCount("wood") + " tree=" + (tile.RegionObject == null ? "gone" : tile.RegionObject.Type.Id));
        }
    }

    [Fact]
    public void Explore()
    {
        StartGame();
        Region region = GameState.Instance.regions.BaseRegion;
        StringBuilder sb = new StringBuilder();
        for (int y = region.SizeY - 1; y >= 0; y--)
        {
            for (int x = 0; x < region.SizeX; x++)
            {
                RegionTile t = region.GetTile(x, y);
                char c = '.';
                if (!t.IsPassable) c = '#';
                if (t.RegionObject != null) c = t.RegionObject.Type.Id[0];
                else if (t.Resource != null) c = char.ToUpper(t.Resource.Type.Id[0]);
                else if (t.Building != null) c = 'B';
                if (region.survivors.AllSurvivors.Any(s => s.MapPosition.x == x && s.MapPosition.y == y)) c = '@';
                sb.Append(c);
            }
            sb.Append('\n');
        }
        output.WriteLine(sb.ToString());
        foreach (Survivor s in region.survivors.AllSurvivors) output.WriteLine(s.Name + " " + s.MapPosition + " " + s.Task);
        GameObject map = GameObject.Find("RegionMap");
        output.WriteLine("map " + (map != null));
        Dump(map.transform, 0);
        output.WriteLine("cam " + Camera.main.transform.position + " " + Camera.main.orthographicSize);
        output.WriteLine(Run("at 14.5 9.5", "at 12.5 12.5"));
        output.WriteLine(string.Join(",", GameState.Instance.inventory.Contents.Select(i => i.ToString())));
    }
}

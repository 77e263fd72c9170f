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

    private string Sel()
    {
        return string.Join(",", GameManager.Instance.SelectionManager.SelectedCombatants.Select(c => c.Name));
    }

    [Fact]
    public void Explore5()
    {
        StartGame();
        ContextCommandsPanelScript panel = GameObject.Find("Canvas").GetComponentsInChildren<ContextCommandsPanelScript>(true).FirstOrDefault();
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>()) output.WriteLine("camera " + c.name + " " + c.enabled + " " + c.gameObject.tag + " " + c.gameObject.activeInHierarchy);
        foreach (GameObject g in EngineHost.AllGameObjects.Where(g => g.name == "Main Camera")) output.WriteLine("MC path " + global::Player.PlayerSession.PathOf(g) + " " + g.activeSelf + " " + g.activeInHierarchy);
        GameObject mc = GameObject.Find("Main Camera"); output.WriteLine("mc " + (mc != null) + " " + (mc != null ? mc.activeInHierarchy + " " + mc.tag + " " + mc.transform.parent : ""));
        output.WriteLine("panel " + (panel != null) + " " + (panel != null ? panel.gameObject.activeInHierarchy.ToString() : ""));
        output.WriteLine(Run("mouse 14.5 9.5"));
        output.WriteLine("panel " + panel.gameObject.activeInHierarchy + " sel " + GameManager.Instance.SelectionManager.SelectedEntity);
    }

    [Fact]
    public void Explore4()
    {
        StartGame();
        Run("mouse 12.5 12.5"); output.WriteLine("click helen: " + Sel());
        Run("key Q"); output.WriteLine("Q: " + Sel());
        Run("key LeftControl+Alpha2"); output.WriteLine("ctrl2: " + Sel() + " groups " + string.Join(";", GameState.Instance.survivorGroups.Select(g => g.Key + ":" + string.Join(",", g.Value))));
        Run("mouse 14.5 12.5"); output.WriteLine("click eve: " + Sel());
        Run("key Alpha2"); output.WriteLine("2: " + Sel());
        Run("key Alpha1"); output.WriteLine("1: " + Sel());
        Run("drag 11.5 11.5 15.5 13.5"); output.WriteLine("drag: " + Sel());
        Run("rmouse 10.5 14.5", "wait 120"); output.WriteLine("move: " + string.Join(",", GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.Select(x => x.Name + x.MapPosition)));
        output.WriteLine("cam " + Camera.main.transform.position + " " + Camera.main.orthographicSize);
        Run("key W", "key W", "key D", "key RightBracket");
        output.WriteLine("cam " + Camera.main.transform.position + " " + Camera.main.orthographicSize);
        Run("key M", "wait 10"); output.WriteLine("region " + GameManager.Instance.DisplayedRegion.Id);
        Run("key M", "wait 10"); output.WriteLine("region " + GameManager.Instance.DisplayedRegion.Id);
    }

    [Fact]
    public void Explore3()
    {
        StartGame();
        Region region = GameState.Instance.regions.BaseRegion;
        output.WriteLine(Run("click MainButtonSlabPrefab (Build)", "click BuildSlabPrefab (bed)"));
        output.WriteLine("active " + GameManager.Instance.BuildingPlacer.SelectionActive + " over " + UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject());
        output.WriteLine(Run("mouse 10.5 10.5"));
        output.WriteLine("active " + GameManager.Instance.BuildingPlacer.SelectionActive + " over " + UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject());
        output.WriteLine("tasks " + GameState.Instance.tasks.Contents.Count() + " obj " + region.GetTile(10, 10).RegionObject);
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

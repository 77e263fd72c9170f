using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class WorldJobsTests : GameTest
{
    private readonly ITestOutputHelper output;

    public WorldJobsTests(ITestOutputHelper output)
    {
        this.output = output;
    }

    private void StartGame(string seed = "1234")
    {
        Boot();
        Run("click newButton", "type seed " + seed, "click startButton", "wait 60");
    }

    [Fact]
    public void Scratch()
    {
        StartGame();
        Run("key M", "wait 5");
        Region region = GameState.Instance.regions.WorldRegion;
        StringBuilder sb = new StringBuilder();
        for (int y = region.SizeY - 1; y >= 0; y--)
        {
            for (int x = 0; x < region.SizeX; x++)
            {
                RegionTile t = region.GetTile(x, y);
                char c = t.VisibleOrSeen ? '.' : '?';
                if (t.WorldObject != null && t.WorldObject.Type.Id != "openfield") c = t.WorldObject.Type.Id[0];
                sb.Append(c);
            }
            sb.Append('\n');
        }
        output.WriteLine(sb.ToString());
        var rts = UnityEngine.Object.FindObjectsOfType<RegionTileScript>();
        output.WriteLine("tiles " + rts.Length);
        foreach (var r in rts.Take(3)) output.WriteLine(r.name + " " + r.transform.position + " " + r.gameObject.activeInHierarchy + " " + string.Join(",", r.GetComponents<Component>().Select(c => c.GetType().Name)));
        output.WriteLine(region.GetTile(10,10).WorldObject + " " + region.GetTile(10,10).RegionObject);
        foreach (var col in UnityEngine.Object.FindObjectsOfType<Collider2D>().Take(5)) output.WriteLine(col.gameObject.name + " " + col.transform.position + " " + col.enabled);
        var t10 = GameObject.Find("Tile (10,10)");
        output.WriteLine("t10 " + t10.transform.position + " " + t10.transform.lossyScale + " " + t10.GetComponent<Collider2D>().enabled + " " + t10.activeInHierarchy);
        Run("mouse 11.2 10.2", "wait 2");
        var sel = GameManager.Instance.SelectionManager.SelectedEntity;
        sel.Commands.First(c => c.DisplayName == "Scout").ContextCommandSelected(sel);
        Run("wait 2");
        output.WriteLine(string.Join("\n", Run("screen").Split('\n').Where(l => l.Contains("missionLaunch"))));
    }
}

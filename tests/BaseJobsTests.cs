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
        output.WriteLine(string.Join(",", GameState.Instance.inventory.Contents.Select(i => i.ToString())));
    }
}

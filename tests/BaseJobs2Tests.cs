// The base jobs of the second half of issue 11 (JOBS.md 22-28 and 41): crafting, research, info panels, healing,
// inventory and resource bar, equipment, the survivor sheet, object updates and effects, each played through the
// Player's start.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BaseJobs2Tests : GameTest
{
    private readonly ITestOutputHelper output;

    public BaseJobs2Tests(ITestOutputHelper output)
    {
        this.output = output;
    }

    private void NewGame()
    {
        Boot();
        Run("click newButton", "type seed 12345", "click startButton", "wait 60");
    }

    /// <summary>Opens the console (Ctrl+`) and types each command with Return.</summary>
    private void Console(params string[] commands)
    {
        Run("key LeftControl+BackQuote");
        foreach (string command in commands)
        {
            Assert.DoesNotContain("error", Run("type commandInput " + command));
        }
        Run("key LeftControl+BackQuote");
    }

    private static long Count(string itemId)
    {
        return GameState.Instance.inventory.GetItemCount(itemId);
    }

    [Fact]
    public void Scratch()
    {
        NewGame();
        Run("key R");
        output.WriteLine(Run("rclick \"ResearchSlabPrefab (firearms)\""));
        ResearchInfoPanelScript panel = UnityEngine.Object.FindObjectOfType<ResearchInfoPanelScript>();
        foreach (var f in new[] { "costsList", "requiredResearchHover", "requiredResearchRightclickAction" })
        {
            var fi = typeof(InfoPanelBase<ResearchType>).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var v = fi.GetValue(panel) as Component;
            output.WriteLine(f + " -> " + (v == null ? "null" : PlayerSession.PathOf(v.gameObject) + " active " + v.gameObject.activeInHierarchy));
        }
        var u = typeof(ResearchInfoPanelScript).GetField("unlocks", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel) as Component;
        output.WriteLine("unlocks -> " + (u == null ? "null" : PlayerSession.PathOf(u.gameObject) + " active " + u.gameObject.activeInHierarchy));
    }
}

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
        EffectManager effects = GameState.Instance.effectManager;
        Console("set effect heatwave 30", "set effect guarded 600", "add item physics1 10", "perform research tools", "perform research fortification");
        output.WriteLine("t=" + GameManager.Instance.TimeManager.GameTime + " drink " + effects.GetMultiplier("drinkrate") + " att " + effects.GetMultiplier("attackdifficulty") + " abs " + effects.GetAbsoluteValue("attackdifficulty") + " gather " + effects.GetMultiplier("gatherrate"));
        output.WriteLine(string.Join("\n", Run("screen").Split('\n').Where(l => l.Contains("WarningPanel"))));
        Run("wait 300");
        output.WriteLine("t=" + GameManager.Instance.TimeManager.GameTime + " drink " + effects.GetMultiplier("drinkrate") + " heat " + effects.Contains("heatwave") + " guarded " + effects.Contains("guarded"));
        output.WriteLine(string.Join("\n", Run("screen").Split('\n').Where(l => l.Contains("WarningPanel"))));
    }
}

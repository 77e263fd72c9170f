using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EventJobsTests : GameTest
{
    private readonly ITestOutputHelper output;

    public EventJobsTests(ITestOutputHelper output)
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
        foreach (var s in UnityEngine.Object.FindObjectsOfType<MySliderScript>())
        {
            var p = s.transform; string path = ""; for (; p != null; p = p.parent) path = p.name + "/" + path;
            output.WriteLine(path);
        }
        var meter = UnityEngine.Object.FindObjectOfType<AwarenessMeterScript>();
        var f = typeof(AwarenessMeterScript).GetField("slider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var sl = (MySliderScript)f.GetValue(meter);
        output.WriteLine("meter slider id " + sl.GetHashCode() + " value " + sl.Value);
        output.WriteLine(Run("screen").Split('\n').Where(l => l.Contains("awareness")).Aggregate("", (a, b) => a + b + "\n"));
        Run("wait 100");
        output.WriteLine("after value " + sl.Value);
        output.WriteLine(Run("screen").Split('\n').Where(l => l.Contains("awareness")).Aggregate("", (a, b) => a + b + "\n"));
        foreach (var c in UnityEngine.Object.FindObjectsOfType<SurvivorSlabScript>())
        {
            var g = typeof(SurvivorSlabScript).GetField("healthSlider", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            output.WriteLine("slab slider " + ((MySliderScript)g.GetValue(c)).GetHashCode());
        }
    }
}

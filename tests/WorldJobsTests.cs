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

    private string Grep(string key)
    {
        return string.Join("\n", Run("screen").Split('\n').Where(l => l.Contains(key)));
    }

    private void Console(string command)
    {
        Run("key LeftControl+BackQuote", "type commandInput " + command, "key LeftControl+BackQuote");
    }

    private void Mission(int x, int y, string mission)
    {
        Run("mouse " + (x + 0.2f) + " " + (y + 0.2f), "wait 2");
        var sel = GameManager.Instance.SelectionManager.SelectedEntity;
        output.WriteLine(Run("at " + (x + 0.2f) + " " + (y + 0.2f)) + " pointer " + UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() + " mouse " + Camera.main.ScreenToWorldPoint(Input.mousePosition) + " handlers " + string.Join(",", GameManager.Instance.InputManager.GetObjectsOfTypeAtMousePosition<IClickHandler>().Select(h => h.ToString())) + " vis " + GameState.Instance.regions.WorldRegion.GetTile(x, y).VisibleOrSeen);
        sel.Commands.First(c => c.DisplayName == mission).ContextCommandSelected(sel);
        Run("wait 2");
    }

    [Fact]
    public void Scratch()
    {
        StartGame();
        Console("add item pistol 3");
        Run("key M", "wait 60");
        Mission(8, 10, "Scavenge");
        Run("click \"MissionLaunchSlabPrefab (681)/selectionToggle\"", "click \"MissionLaunchSlabPrefab (681)/weaponSlab\"", "click \"ItemSlabPrefab (pistol)\"");
        Run("click \"MissionLaunchSlabPrefab (682)/selectionToggle\"", "click \"MissionLaunchSlabPrefab (682)/weaponSlab\"", "click \"ItemSlabPrefab (pistol)\"");
        output.WriteLine(Run("click doneButton", "wait 5"));
        var tf = GameState.Instance.regions.WorldRegion.taskforces.Contents.First();
        output.WriteLine("enemies " + string.Join("|", GameState.Instance.regions.WorldRegion.GetTile(8, 10).Enemies.Select(g => string.Join(",", g))));
        for (int i = 0; i < 10 && !GameManager.Instance.IsCombatMode; i++) Run("wait 100");
        output.WriteLine("combat " + GameManager.Instance.IsCombatMode + " tf " + tf.WorldPosition);
        output.WriteLine(Run("wait 60", "screen"));
    }
}

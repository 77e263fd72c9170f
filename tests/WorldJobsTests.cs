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
        output.WriteLine("sel " + sel + " mouse " + Camera.main.ScreenToWorldPoint(Input.mousePosition));
        var im = GameManager.Instance.InputManager;
        output.WriteLine("im " + (im == null) + " cam " + (typeof(InputManagerScript).GetField("mainCamera", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(im) == null));
        sel.Commands.First(c => c.DisplayName == mission).ContextCommandSelected(sel);
        Run("wait 2");
    }

    private static string PlayerSessionPath(GameObject go) { return global::Player.PlayerSession.PathOf(go); }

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
        Run("wait 60", "click closeButton");
        var cm = GameManager.Instance.CombatManager;
        foreach (var u in cm.Survivors.Concat(cm.AllEnemies)) output.WriteLine(u.Name + " at " + u.WorldPosition + " hp " + u.Combatant.Health + " range " + u.Range);
        foreach (var c in UnityEngine.Object.FindObjectsOfType<CombatantScript>()) output.WriteLine("CS " + PlayerSessionPath(c.gameObject) + " " + (c.Combatant == null));
        var helen = cm.Survivors[0]; var wolf = cm.AllEnemies[0];
        output.WriteLine("hit chance " + helen.GetHitChance(wolf));
        Run("mouse " + helen.CenterWorldPosition.x + " " + helen.CenterWorldPosition.y, "hold LeftShift", "mouse " + cm.Survivors[1].CenterWorldPosition.x + " " + cm.Survivors[1].CenterWorldPosition.y, "release LeftShift");
        output.WriteLine("selected " + string.Join(",", GameManager.Instance.SelectionManager.SelectedCombatants.Select(c => c.Name)));
        output.WriteLine(Grep("%") + Grep("Abilit") + Grep("MainCommands"));
        Run("rmouse " + wolf.CenterWorldPosition.x + " " + wolf.CenterWorldPosition.y);
        for (int i = 0; i < 20 && GameManager.Instance.IsCombatMode; i++)
        {
            Run("wait 60");
            output.WriteLine(string.Join(" ; ", cm.Survivors.Concat(cm.AllEnemies).Select(u => u.Name + " " + u.WorldPosition + " " + u.Combatant.Health + " " + u.StateMachine.ActiveState?.StateStr)));
        }
        foreach (var c in UnityEngine.Object.FindObjectsOfType<CombatantScript>()) output.WriteLine("CS2 " + PlayerSessionPath(c.gameObject) + " " + (c.Combatant == null) + " " + (typeof(CombatantScript).GetField("healthDisplay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c) == null));
        output.WriteLine(Run("wait 120", "screen"));

    }
}

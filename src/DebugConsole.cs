/*
 * Provides an in-game text console that turns typed commands into direct calls on the game's
 * managers and state. A command table maps regular-expression patterns to handler methods. When
 * the input field finishes editing with Enter, the text is tested against the patterns, the
 * capture groups become a string array, and the first matching handler runs with it. Handlers read
 * their arguments by position and fall back to defaults or to the tile under the mouse pointer
 * when optional arguments are absent. While the console object is enabled it holds the game's key
 * input, and it releases it when disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class DebugConsole : MonoBehaviour
{
  /// <summary>
  /// Text box the player types commands into; its end-of-edit event is the only way into command
  /// handling.
  /// </summary>
  [SerializeField] InputField commandInput = null;

  // All the console commands, mapped with the policy that should be followed for resolving this command
  Dictionary<string, Action<string[]>> _consoleCommands = null;
  /// <summary>
  /// Keys are regex patterns and values are the handlers that receive the pattern's capture groups.
  /// Several handlers are listed under more than one pattern, one per number of arguments, and they
  /// handle the shorter forms by checking how many arguments they got.
  /// </summary>
  private Dictionary<string, Action<string[]>> ConsoleCommands {
    get
    {
      // Built lazily on first access and reused afterwards.
      if (_consoleCommands == null)
      {
        // Matching is unanchored and the first hit wins, so a shorter pattern also matches longer
        // input: 'spawn survivor' matches 'spawn survivor bob 3 4'. The longer variants are
        // therefore listed before their shorter forms, and 'mapreveal all' comes before
        // 'mapreveal'.
        _consoleCommands = new Dictionary<string, Action<string[]>>
        {
          { @"set time (\d+)", CommandSetTime },  
          { @"set grid", CommandSetGrid },  
          { @"set positions", CommandSetPositions },  
          { @"spawn survivor (\w+) (\d+) (\d+)", CommandSpawnSurvivor },
          { @"spawn survivor (\w+)", CommandSpawnSurvivor },
          { @"spawn survivor", CommandSpawnSurvivor },
          { @"spawn preset survivor (\w+) (\d+) (\d+)", CommandSpawnPresetSurvivor },
          { @"spawn preset survivor (\w+)", CommandSpawnPresetSurvivor },
          { @"spawn preset survivor", CommandSpawnPresetSurvivor },
          { @"add item (\w+) (\d+)", CommandAddItem },
          { @"remove item (\w+) (\d+)", CommandRemoveItem },
          { @"spawn creature (\w+) (\d+) (\d+)", CommandSpawnEnemy },          
          { @"spawn creature (\w+)", CommandSpawnEnemy },   
          { @"spawn object (\w+) (\d+) (\d+)", CommandSpawnObject },          
          { @"spawn object (\w+)", CommandSpawnObject },          
          { @"perform research (\w+)", CommandPerformResearch },          
          { @"clear log", CommandClearLog },
          { @"set music (\w+) (\w+)", CommandSetMusic },
          { @"set music (\w+)", CommandSetMusic },
          { @"set music", CommandSetMusic },
          { @"destroy object (\d+) (\d+)", CommandDestroyObject },          
          { @"destroy object", CommandDestroyObject },          
          { @"set hud", CommandSetHud },
          { @"set camera (\d+) (\d+)", CommandSetCamera },
          { @"set zoom (\d[\d.]*)", CommandSetZoom },
          { @"set zoom", CommandSetZoom },
          { @"set event score (\w+) (-?\d+)", CommandSetEventScore },
          { @"set events (\w+) (\w+)", CommandSetEvents },
          { @"start event (\w+)", CommandStartEvent },
          { @"show help (\w+)", CommandShowHelp },
          { @"set tutorial off", CommandTutorialOff },
          { @"set tutorial on", CommandTutorialOn },
          { @"zoom (\d[\d.]*) (\d[\d.]*) (\d[\d.]*)", CommandZoom },
          { @"zoom (\d[\d.]*) (\d[\d.]*)", CommandZoom },
          { @"zoom (\d[\d.]*)", CommandZoom },
          { @"zoom", CommandZoom },
          { @"mapreveal (\d[\d.]*) (\d+)", CommandMapReveal },
          { @"mapreveal (\d[\d.]*)", CommandMapReveal },
          { @"mapreveal all", CommandMapRevealAll },
          { @"mapreveal", CommandMapReveal },
          { @"set combatant (\w+) (\d[\d.]*)", CommandSetCombatantProperty },
          { @"set survivor (\w+) (\d[\d.]*)", CommandSetSurvivorProperty },
          { @"set survivor color (\w+) (\d+) (\d+) (\d+)", CommandSetSurvivorColor },
          { @"set effect (\w+) (\d[\d.]*)", CommandSetEffect },
          { @"set survivor traits", CommandReplaceTraits },
          { @"reset steam stats", CommandResetSteamStats },
          { @"set difficulty (\w+)", CommandSetDifficulty },
          { @"set awareness (\d[\d.]*)", CommandSetAwareness },
          { @"add statuseffect (\w+) (\d[\d.]*)", CommandAddStatusEffect },
        };
      }
      return _consoleCommands;
    }
  }

  /// <summary>
  /// Hides the console at start and registers the submit handler once; the listener stays attached
  /// while the object is toggled on and off.
  /// </summary>
  void Awake()
  {
    gameObject.SetActive(false);
    commandInput.onEndEdit.AddListener(PerformConsoleCommand);  
  }

  // Game control
  void OnEnable()
  {
    // Keys typed into the console are held back from the rest of the game until OnDisable releases
    // them, so these two calls must stay paired.
    GameManager.Instance.InputManager.InterceptKeys();
    // Clearing the selection first lets the following Select give the field keyboard focus again,
    // even if it was already the selected object.
    EventSystem.current.SetSelectedGameObject(null);
    commandInput.Select();
  }

  void OnDisable()
  {
    GameManager.Instance.InputManager.ReleaseKeys();
  }

  // Match user's entry with commands, exec the appropriate callback
  void PerformConsoleCommand(string command)
  {
    // onEndEdit also fires when the field loses focus. Only an Enter key press in this frame
    // counts as submitting, so clicking away runs nothing.
    if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
    {
      // Clear commandbox
      commandInput.text = string.Empty;

      // Match received command with available ones
      foreach (string inputPattern in ConsoleCommands.Keys)
      {
        // Regex.Match searches anywhere in the text, so extra leading or trailing words are
        // tolerated. Input that matches no pattern is dropped silently, because the box was
        // already cleared.
        Match match = Regex.Match(command, inputPattern);
        if (match.Success)
        {
          // Group 0 is the whole match, so captures hold groups 1 onward: 'add item wood 5' under
          // 'add item (\w+) (\d+)' gives ["wood", "5"], and a pattern without groups gives an
          // empty array.
          string[] captures = new string[match.Groups.Count - 1];
          for (int i = 1; i < match.Groups.Count; i++)
          {
            captures[i - 1] = match.Groups[i].Value;
          }
          ConsoleCommands[inputPattern](captures);
          // Focus is returned to the field after the command so the next one can be typed straight
          // away.
          EventSystem.current.SetSelectedGameObject(null);
          commandInput.Select();
          // Only the first matching pattern runs.
          break;
        }
      }
    }
  }

  // Gets position of mouse pointer in world space, then converts it to MapPosition
  MapPosition GetMouseMapPosition()
  {
    // The mouse position is projected through the main camera, and the z component is dropped
    // before conversion to map coordinates.
    Vector2 pos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
    return RegionMapScript.ToMapPosition(pos);

  }

  /// <summary>
  /// Reads a map position from two consecutive captures starting at positionIndex, or uses the tile
  /// under the mouse when fewer are present. For 'spawn survivor bob 3 4' the captures are [bob, 3,
  /// 4]: index 1 needs Length &gt;= 3 and yields (3, 4), while 'spawn survivor bob' falls back to
  /// the mouse. The patterns allow only digits here, so int.Parse never sees a sign or letters.
  /// </summary>
  MapPosition GetPosition(string[] commandParams, int positionIndex)
  {
    MapPosition position;
    if (commandParams.Length >= positionIndex + 2)
    {
      position = MapPosition.Position(int.Parse(commandParams[positionIndex]), int.Parse(commandParams[positionIndex + 1]));
    }
    else
    {
      position = GetMouseMapPosition();
    }
    return position;
  }

  /// <summary>
  /// Returns the capture at positionIndex when the array is long enough, otherwise defaultValue;
  /// 'spawn survivor' with no name passes null to the spawner.
  /// </summary>
  string GetParamOrDefault(string[] commandParams, int positionIndex, string defaultValue)
  {
    if (commandParams.Length > positionIndex)
    {
      return commandParams[positionIndex];
    }
    return defaultValue;
  }

  // Console commands
  void CommandSetTime(string[] commandParams)
  {
    // The pattern admits only digits, so the time can only be set to whole numbers.
    GameManager.Instance.TimeManager.SetTime(float.Parse(commandParams[0]));
  }

  void CommandSetGrid(string[] commandParams)
  {
    GameManager.Instance.ToggleGridDispay();
  }

  void CommandSetPositions(string[] commandParams)
  {
    GameManager.Instance.TogglePositionsDispay();
  }

  void CommandSpawnSurvivor(string[] commandParams)
  {
    GameManager.Instance.SpawnNewSurvivor(GetPosition(commandParams, 1), GetParamOrDefault(commandParams, 0, null));
  }

  void CommandSpawnPresetSurvivor(string[] commandParams)
  {
    GameManager.Instance.SpawnNewPresetSurvivor(GetPosition(commandParams, 1), GetParamOrDefault(commandParams, 0, null));
  }

  void CommandAddItem(string[] commandParams)
  {
    string resourceType = commandParams[0];
    long amount = long.Parse(commandParams[1]);

    // The word 'all' is reserved here: it applies the amount to every type in ItemType.AllTypes
    // instead of looking up an item called all.
    if (resourceType == "all")
    {
      foreach (string type in ItemType.AllTypes)
      {
        GameState.Instance.inventory.AddItems(type, amount);
      }
    }
    else
    {
      GameState.Instance.inventory.AddItems(resourceType, amount);
    }
  }

  void CommandRemoveItem(string[] commandParams)
  {
    string resourceType = commandParams[0];
    long amount = long.Parse(commandParams[1]);

    // Mirrors CommandAddItem, including the 'all' case.
    if (resourceType == "all")
    {
      foreach (string type in ItemType.AllTypes)
      {
        GameState.Instance.inventory.RemoveItems(type, amount, false);
      }
    }
    else
    {
      GameState.Instance.inventory.RemoveItems(resourceType, amount, false);
    }
  }

  void CommandSpawnEnemy(string[] commandParams)
  {
    GameManager.Instance.SpawnNewEnemy(GetPosition(commandParams, 1), commandParams[0], 0);
  }

  void CommandSpawnObject(string[] commandParams)
  {
    // The type is looked up by name before the position is read, and the object is added to the
    // region currently displayed.
    RegionObjectType objectType = EntityTypeGetter<RegionObjectType>.GetEntityType(commandParams[0]);
    MapPosition position = GetPosition(commandParams, 1);
    GameManager.Instance.DisplayedRegion.objects.AddRegionGenerationObject(objectType, position);
  }

  void CommandPerformResearch(string[] commandParams)
  {
    string researchName = commandParams[0];
    foreach (Research research in GameState.Instance.Research.Contents)
    {
      // Only entries that have a type and are not yet researched are finished, so repeating the
      // command finishes nothing twice; 'all' finishes every such entry, and any other word
      // finishes only the one with that Id.
      if (research.Type != null && !research.IsResearched)
      {
        if (researchName == "all" || researchName == research.Id)
        {
          research.FinishedResearch();
        }
      }
    }
  }

  void CommandClearLog(string[] commandParams)
  {
    NotificationCenter.ClearLogs();
  }

  void CommandSetMusic(string[] commandParams)
  {
    // With no argument the command toggles music on or off.
    if (commandParams.Length == 0)
    {
      GameManager.Instance.SoundManager.ToggleMusicEnabled();
      return;
    }

    // 'combat' switches to combat music only if it is not already playing, then sets the layer
    // count from the second capture, as in 'set music combat 2'.
    if (commandParams[0] == "combat")
    {
      int layers = int.Parse(commandParams[1]);
      if (!GameManager.Instance.SoundManager.IsCombatMusic)
        GameManager.Instance.SoundManager.ActivateCombatMusic();
      GameManager.Instance.SoundManager.SetCombatLayers(layers);
    }

    // 'game' switches back only when combat music is active; any other word does nothing.
    if (commandParams[0] == "game")
    {
      if (GameManager.Instance.SoundManager.IsCombatMusic)
        GameManager.Instance.SoundManager.ActivateGameMusic();
    }
  }

  void CommandDestroyObject(string[] commandParams)
  {
    Region region = GameManager.Instance.DisplayedRegion;
    // Without coordinates the tile under the mouse is used, and every object on that tile is
    // destroyed.
    RegionTile tile = region.GetTile(GetPosition(commandParams, 0));
    foreach (RegionObject obj in tile.Objects)
    {
      obj.DestroyObject();
    }
  }

  void CommandSetHud(string[] commandPArams)
  {
    GameManager.Instance.ToggleHud();
  }

  void CommandSetCamera(string[] commandParams)
  {
    // The pattern requires both coordinates, so the mouse fallback in GetPosition does not arise
    // here.
    MapPosition pos = GetPosition(commandParams, 0);
    GameManager.Instance.MainCamera.Reposition(pos, false);
  }

  void CommandSetZoom(string[] commandParams)
  {
    // 'set zoom' alone flips whether zooming follows the mouse; with a number it sets the zoom
    // level.
    if (commandParams.Length == 0)
    {
      GameManager.Instance.MainCamera.zoomOnMouse = !GameManager.Instance.MainCamera.zoomOnMouse;
      return;
    }
    GameManager.Instance.MainCamera.SetZoom(float.Parse(commandParams[0]));
  }

  void CommandSetEventScore(string[] commandParams)
  {
    string eventType = commandParams[0];
    // The pattern allows a leading minus, so negative scores can be set.
    long score = long.Parse(commandParams[1]);
    GameState.Instance.orchestrator.SetEventScore(eventType, score);
  }

  void CommandSetEvents(string[] commandParams)
  {
    string eventType = commandParams[0];
    string eventMode = commandParams[1];

    // Modes other than 'on' and 'off' are ignored.
    if (eventMode == "on")
      GameState.Instance.orchestrator.EnableEvents(eventType);
    else if (eventMode == "off")
      GameState.Instance.orchestrator.DisableEvents(eventType);
  }

  void CommandStartEvent(string[] commandParams)
  {
    string eventClass = commandParams[0];
    GameState.Instance.orchestrator.LaunchEvent(eventClass);
  }

  void CommandShowHelp(string[] commandParams)
  {
    GameManager.Instance.PanelManager.DisplayHelp(EntityTypeGetter<HelpType>.GetEntityType(commandParams[0]));
  }

  void CommandTutorialOff(string[] commandParams)
  {
    GameState.Instance.tutorialManager.MarkAllRead();
  }

  void CommandTutorialOn(string[] commandParams)
  {
    GameState.Instance.tutorialManager.MarkAllUnread();
  }

  void CommandZoom(string[] commandParams)
  {
    // Defaults for omitted arguments, which captures override by position: 'zoom 2 0.5' sets ratio
    // 2 and duration 0.5 and keeps 14 as the default zoom.
    float zoomRatio = 1.15f;
    float zoomDuration = 0f;
    float defaultZoom = 14f;

    if (commandParams.Length >= 1)
    {
      zoomRatio = float.Parse(commandParams[0]);
    }
    if (commandParams.Length >= 2)
    {
      zoomDuration = float.Parse(commandParams[1]);
    }
    if (commandParams.Length >= 3)
    {
      defaultZoom = float.Parse(commandParams[2]);
    }

    // The coroutine is started on GameManager rather than on this object, so closing the console
    // does not stop it.
    GameManager.Instance.StartCoroutine(GameManager.Instance.ZoomCoroutine(zoomRatio, zoomDuration, defaultZoom));
  }

  void CommandMapReveal(string[] commandParams)
  {
    // Defaults for omitted arguments, overridden in order: 'mapreveal 0.5' changes only the
    // duration.
    float revealDuration = 0.12f;
    int radiusPerCycle = 100;

    if (commandParams.Length >= 1)
    {
      revealDuration = float.Parse(commandParams[0]);
    }
    if (commandParams.Length >= 2)
    {
      radiusPerCycle = int.Parse(commandParams[1]);
    }

    GameManager.Instance.StartCoroutine(GameManager.Instance.MapRevealCoroutine(revealDuration, radiusPerCycle));
  }

  void CommandMapRevealAll(string[] commandParams)
  {
    // Scouts outward from the base tile of the world region directly, without the gradual reveal
    // coroutine.
    GameState.Instance.regions.WorldRegion.GetTile(Utils.BasePosition).Scout(999);
  }

  void CommandSetCombatantProperty(string[] commandParams)
  {
    string propertyName = commandParams[0];
    float propertyValue = float.Parse(commandParams[1]);
    var combatants = GameManager.Instance.SelectionManager.SelectedCombatants;
    // If we don't have exactly one combatant selected, abort!
    if (combatants.Count() != 1)
      return;
    ICombatant combatant = combatants.First();
    // Only 'health' is recognised; any other name is ignored.
    switch (propertyName)
    {
      case "health":
        combatant.Health = propertyValue;
        break;
    }
  }

  void CommandSetSurvivorProperty(string[] commandParams)
  {
    string propertyName = commandParams[0];
    float propertyValue = float.Parse(commandParams[1]);

    // Non-survivors are filtered out before counting, so a selection of one survivor plus other
    // combatants still qualifies.
    var survivors = GameManager.Instance.SelectionManager.SelectedCombatants
      .Where(x => x as Survivor != null).Select(x => x as Survivor);

    // If we don't have exactly one survivor selected, abort!
    if (survivors.Count() != 1)
      return;

    Survivor survivor = survivors.First();

    // Unrecognised property names fall through without effect.
    switch (propertyName)
    {
      case "health":
        survivor.Health = propertyValue;
        break;
      case "nutrition":
        survivor.Nutrition = propertyValue;
        break;
      case "energy":
        survivor.Energy = propertyValue;
        break;
    }
  }

  void CommandSetSurvivorColor(string[] commandParams)
  {
    string propertyName = commandParams[0];
    // Channels are given in the 0-255 range and scaled to Unity's 0-1 range: 255 128 0 becomes (1,
    // 0.502, 0).
    float red = float.Parse(commandParams[1]) / 255.0f;
    float green = float.Parse(commandParams[2]) / 255.0f;
    float blue = float.Parse(commandParams[3]) / 255.0f;
    Color colorValue = new Color(red, green, blue);

    var survivors = GameManager.Instance.SelectionManager.SelectedCombatants
      .Where(x => x as Survivor != null).Select(x => x as Survivor);

    // If we don't have exactly one survivor selected, abort!
    if (survivors.Count() != 1)
      return;

    Survivor survivor = survivors.First();

    // Part names other than the five listed are ignored.
    switch (propertyName)
    {
      case "body":
        Debug.Log("Set body color");
        survivor.BodyColor = colorValue;
        break;
      case "hair":
        Debug.Log("Set hair color");
        survivor.HairColor = colorValue;
        break;
      case "shirt":
        Debug.Log("Set shirt color");
        survivor.ShirtColor = colorValue;
        break;
      case "pants":
        Debug.Log("Set pants color");
        survivor.PantsColor = colorValue;
        break;
      case "shoes":
        Debug.Log("Set shoes color");
        survivor.ShoesColor = colorValue;
        break;
    }
  }

  void CommandSetEffect(string[] commandParams)
  {
    string effectName = commandParams[0];
    float effectDuration = float.Parse(commandParams[1]);

    var effect = GameState.Instance.effectManager.GetEffect(effectName);
    // If it does not exist, just add it
    if (effect == null)
    {
      var newEffect = new ActiveEffect(effectName, effectDuration);
      GameState.Instance.effectManager.AddEffect(newEffect);
      return;
    }

    // An existing effect has the value added to its duration, and then the manager is notified of
    // the change.
    effect.ExtendDuration(effectDuration);
    GameState.Instance.effectManager.EffectUpdated(effect);
  }

  void CommandReplaceTraits(string[] commandParams)
  {
    var survivors = GameManager.Instance.SelectionManager.SelectedCombatants
      .Where(x => x as Survivor != null).Select(x => x as Survivor);
    // Same exactly-one-survivor rule as the other survivor commands.
    if (survivors.Count() != 1)
      return;

    Survivor survivor = survivors.First();
    survivor.ReplaceTraits();
  }

  void CommandResetSteamStats(string[] commandParams)
  {
    // Does nothing unless Steam has been initialised. ResetAllStats(true) clears achievements as
    // well as stats, and StoreStats sends the reset to Steam.
    if (SteamManager.Initialized)
    {
      SteamUserStats.ResetAllStats(true);
      SteamUserStats.StoreStats();
      Debug.Log("Steam stats reset");
    }
  }

  void CommandSetDifficulty(string[] commandParams)
  {
    string difficulty = commandParams[0];
    // Replaces the difficulty object outright with one built from the given name.
    GameState.Instance.difficulty = new GameDifficulty(difficulty);
    Debug.Log("Difficulty set to " + difficulty);
  }

  void CommandSetAwareness(string[] commandParams)
  {
    // Resetting first makes the given value absolute rather than added to the current awareness.
    GameState.Instance.awareness.ResetAwareness();
    GameState.Instance.awareness.AddAwarenessPercent(float.Parse(commandParams[0]));
  }

  void CommandAddStatusEffect(string[] commandParams)
  {
    // Status effects are kept on combat units, so without a combat manager the command does
    // nothing.
    if (GameManager.Instance.CombatManager == null)
      return;

    var combatants = GameManager.Instance.SelectionManager.SelectedCombatants;

    // Unlike the property commands, this applies to every selected combatant; units without a
    // status effect collection are skipped.
    foreach (var combatantUnit in combatants.Select(x => GameManager.Instance.CombatManager.GetCombatUnit(x)))
    {
      if (combatantUnit.StatusEffects == null)
        continue;

      combatantUnit.StatusEffects.AddEffect(
        new StatusEffect(commandParams[0], float.Parse(commandParams[1])));
    }
  }
}

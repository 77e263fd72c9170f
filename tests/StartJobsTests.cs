// Jobs from the start: boot, main menu, new game, saves, settings, key bindings, game menu,
// time control, game over and the idle restart, played through the Player's commands; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the game through text commands given to Run, Boot, StartNewGame, Restart and
/// Screen, and checks both the screen dump those commands return and the live objects behind it
/// (GameState, GameManager and the saves on disk). Where Run ends with "screen", the returned text
/// is the dump the asserts search for named objects, labels and "(not interactable)" marks.
/// </summary>
public class StartJobsTests : GameTest
{
    /// <summary>
    /// The same fixed seed is typed into the seed field by most tests, so repeated new games here
    /// build the same map.
    /// </summary>
    private const string Seed = "4242";

    /// <summary>
    /// Read through GameState.Instance on each access, so after Restart, a load or a new game it
    /// gives the current game's base and not the one from before.
    /// </summary>
    private static Region BaseRegion { get { return GameState.Instance.regions.BaseRegion; } }

    /// <summary>
    /// Names are sorted before joining, so two lists with the same survivors in another order still
    /// compare equal. For example, survivors "Cy" and "Ab" give "Ab,Cy" either way.
    /// </summary>
    private static string SurvivorNames()
    {
        return string.Join(",", BaseRegion.survivors.AllSurvivors.Select(s => s.Name).OrderBy(n => n));
    }

    /// <summary>
    /// Save files are looked up by bare file name inside Application.persistentDataPath, where the
    /// tests check that they exist or are gone.
    /// </summary>
    private static string SavePath(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    // ------------------------------------------------------------------ one test a job

    [Fact]
    public void Boot_SplashVideosEndInTheMainMenu()
    {
        // Player.Start is called directly instead of Boot, so the splash sequence runs and the
        // wait has to carry the game through it to the menu.
        Player.Start();
        Run("wait 120");
        string screen = Run("screen");
        // The dump opens with "scene <name>", so StartsWith checks which scene is active.
        Assert.StartsWith("scene MainMenuScene", screen);
        // The names are matched exactly as the objects are called, including the lower-case b in
        // "settingsbutton".
        foreach (string button in new[] { "newButton", "continueButton", "settingsbutton", "quitButton" })
        {
            Assert.Contains("Canvas/MainMenu/" + button + ": button", screen);
        }
    }

    [Fact]
    public void MainMenu_ContinueIsDisabledWithoutASave_AndQuitEndsTheProgram()
    {
        Boot();
        // With no save on disk the continue button is listed as not interactable.
        Assert.Contains("continueButton: button (not interactable)", Run("screen"));
        // Clicking the disabled button must not open the load panel.
        Assert.DoesNotContain("loadPanel", Run("click continueButton", "screen"));
        Run("click quitButton");
        // Quitting sets Player.Quit, which the test reads in place of watching the program end.
        Assert.True(Player.Quit);
    }

    [Fact]
    public void NewGame_CasualWithSeedAndTutorials_StartsTheBaseWithSurvivorsAndItems()
    {
        Boot();
        // The order matters: difficulty and seed are set before startButton, and the wait lets the
        // region scene load.
        Run("click newButton", "click casualDifficulty/toggle", "type seed " + Seed, "click startButton", "wait 30");
        string screen = Run("screen");
        Assert.StartsWith("scene RegionScene", screen);
        // The log line carries the game clock, which reads 00:00 at the start.
        Assert.Contains("text \"00:00: Game Started\"", screen);
        // The difficulty picked in the menu is the one GameState holds once the game runs. Needs
        // is read here as one sample setting.
        Assert.Equal("casual", GameState.Instance.difficulty.GetDifficultyLevel(GameDifficulty.DifficultySetting.Needs));
        Assert.Equal(3, BaseRegion.survivors.AllSurvivors.Count());
        foreach (Survivor survivor in BaseRegion.survivors.AllSurvivors)
        {
            Assert.Contains("RegionMap/Combatant " + survivor.Name + "/nameLabel", screen);
        }
        // The check is "at least 20" rather than an exact count of the starting water.
        Assert.True(GameState.Instance.inventory.GetItemCount("water") >= 20);
        Assert.Contains("ResourcesPanel/waterSlab/count", screen);
        Region world = GameState.Instance.regions.WorldRegion;
        // Both the base object and a hellgate must stand somewhere on the world map, searched over
        // every tile's objects.
        Assert.Contains(world.AllTiles.SelectMany(t => t.Objects), o => o.Type.Id == ConfigConstants.BaseObjectId);
        Assert.Contains(world.AllTiles.SelectMany(t => t.Objects), o => o.Type.Id == "hellgate");
        // The first view is the base region, not the world map.
        Assert.Same(BaseRegion, GameManager.Instance.DisplayedRegion);
        // Tutorials on: the world map's help shows on the first visit.
        Assert.Contains("helpPanel/titleLabel: text \"World Map\"", Run("key M", "screen"));
    }

    [Fact]
    public void SaveGame_ToANewSlotThenOverAnExistingOneAfterConfirming()
    {
        // StartNewGame boots first unless boot: false is passed, as later tests do after a Restart
        // or a Boot of their own.
        StartNewGame(Seed);
        string panel = Run("key Escape", "click saveButton", "screen");
        // The first free slot is offered as "New Slot" and is given the file name Savegame1.game.
        Assert.Contains("SaveGameSlabPrefab (Savegame1.game)/slotLabel: text \"New Slot\"", panel);
        Run("click New Slot");
        Assert.True(File.Exists(SavePath("Savegame1.game")));

        // Waiting lets game time move on, so the overwritten slot can be told apart from the first
        // save by its stored time.
        Run("wait 120", "key Escape", "click saveButton");
        string confirm = Run("click SaveGameSlabPrefab (Savegame1.game)/slotLabel", "screen");
        Assert.Contains("confirmationPanel/titleLabel: text \"Overwrite Saved Game\"", confirm);
        // The time is read from the slot's saved data before the overwrite. A larger value
        // afterwards shows the file was written again.
        float timeBefore = SaveGameSlotTime("Savegame1.game");
        Run("click positiveButton");
        Assert.True(SaveGameSlotTime("Savegame1.game") > timeBefore);
        // The overwrite reuses the slot: no second file appears.
        Assert.False(File.Exists(SavePath("Savegame2.game")));
    }

    [Fact]
    public void Autosave_RunsOnTheIntervalChosenInTheSettings()
    {
        Boot();
        // The first settings row is autosave. previousButton steps it one value back, and the next
        // asserts show the countdown then starts at 300 seconds.
        Run("click settingsbutton", "click settingsParent/settingsPrefab(Clone)/previousButton", "click closeButton");
        StartNewGame(Seed, boot: false);
        // Some frames have run since the game began, so the countdown may already sit a little
        // under 300.
        Assert.InRange(NextAutosave(), 295f, 300f);
        // Five minutes of real time: let the timer run down to its last second.
        SetNextAutosave(1f);
        Run("wait 70");
        Assert.True(File.Exists(SavePath("Savegame_Auto1.game")));
        // After saving, the countdown starts again from 300 seconds, less the frames that
        // followed.
        Assert.InRange(NextAutosave(), 299f, 300f);
    }

    [Fact]
    public void Continue_FromTheMainMenuBringsTheSavedGameBack()
    {
        StartNewGame(Seed);
        Run("wait 200", "key Escape", "click saveButton", "click New Slot");
        // The time, the survivors and the water are recorded right after saving, and the game then
        // runs on so that a load visibly rolls them back.
        float savedTime = GameManager.Instance.TimeManager.GameTime;
        string survivors = SurvivorNames();
        long water = GameState.Instance.inventory.GetItemCount("water");
        // Quitting from the game menu needs the confirmation, and the wait lets the main menu
        // scene load.
        Run("wait 200", "key Escape", "click quitButton", "click positiveButton", "wait 10");
        Assert.Equal(SceneNames.MainMenuScene, EngineHost.ActiveSceneName);

        Run("click continueButton", "click SaveGameSlabPrefab (Savegame1.game)/slotLabel", "wait 5");
        Assert.Equal(SceneNames.RegionScene, EngineHost.ActiveSceneName);
        // A few frames run after loading, so the clock may be up to two seconds past the saved
        // time.
        Assert.InRange(GameManager.Instance.TimeManager.GameTime, savedTime, savedTime + 2f);
        Assert.Equal(survivors, SurvivorNames());
        Assert.Equal(water, GameState.Instance.inventory.GetItemCount("water"));
        Assert.Contains(": Game Loaded\"", Run("screen"));
    }

    [Fact]
    public void DeleteSave_FromTheLoadListAfterConfirming()
    {
        StartNewGame(Seed);
        // Two saves in a row to "New Slot" give Savegame1 and then Savegame2, the next free
        // number.
        Run("key Escape", "click saveButton", "click New Slot", "key Escape", "click saveButton", "click New Slot");
        Assert.True(File.Exists(SavePath("Savegame2.game")));
        // The in-game load list shows a delete button on each slab, and deleting asks for
        // confirmation first.
        Run("key Escape", "click loadButton", "click SaveGameSlabPrefab (Savegame2.game)/deleteButton");
        Assert.Contains("titleLabel: text \"Delete Saved Game\"", Run("screen"));
        string list = Run("click positiveButton", "screen");
        Assert.False(File.Exists(SavePath("Savegame2.game")));
        // The list is rebuilt at once, so the deleted slab is gone while the other one stays.
        Assert.DoesNotContain("Savegame2.game", list);
        Assert.Contains("SaveGameSlabPrefab (Savegame1.game)", list);

        // On the title screen the list is built again without the deleted slot.
        Run("key Escape", "key Escape", "click quitButton", "click positiveButton", "wait 10", "click continueButton",
            "click SaveGameSlabPrefab (Savegame1.game)/deleteButton", "click positiveButton");
        // The list on the title screen is built from disk, so the slot deleted there no longer
        // shows.
        Assert.DoesNotContain("Savegame1.game", Screen());
    }

    [Fact]
    public void Settings_AreKeptBetweenRunsAndUsed()
    {
        Boot();
        // The second row (environment effects) is picked with #2: the rows share one path.
        Run("click settingsbutton", "click settingsParent/settingsPrefab(Clone)/nextButton", "click settingsParent/settingsPrefab(Clone)/nextButton#2");
        // Restart makes a new run, so the values read after it must come from stored settings.
        Restart();
        Run("click settingsbutton");
        Assert.Equal("Every 15 minutes", Child(SettingsRow("Autosave"), "valueLabel").GetComponent<Text>().text);
        Assert.Equal("Off", Child(SettingsRow("Environment Effects"), "valueLabel").GetComponent<Text>().text);
        Run("click closeButton");
        StartNewGame(Seed, boot: false);
        // Fifteen minutes is 900 seconds, and the lower bound of 840 allows for the frames since
        // the game started.
        Assert.InRange(NextAutosave(), 14 * 60f, 15 * 60f);
        // Environment effects off: the haze stays hidden.
        Assert.False(Child(GameManager.Instance.MainCamera.transform, "Haze").gameObject.activeSelf);
    }

    [Fact]
    public void KeyBindings_ChangedOnTheTitleScreenAreStoredObeyedAndReset()
    {
        Boot();
        // Pause is the ninth row (the rows share one path); a mouse click while it waits is not taken for a key.
        Run("click settingsbutton", "click controlsButton", "click keyBindingSlabPrefab(Clone)/toggle#8", "click keyBindingSlabPrefab(Clone)/toggle#9", "mouse 0 0", "key P");
        Assert.Equal("P", Child(KeyBindingRow("Pause"), "selectedKeyLabel").GetComponent<Text>().text);
        // Back (the eighth row, switched off by choosing Pause) keeps its key.
        Assert.Equal(KeyCode.Backspace, KeyBindingUtils.GetKeycode(KeyId.Back));
        // The new binding must survive a Restart before the game is expected to obey it.
        Restart();
        StartNewGame(Seed, boot: false);
        // Space no longer pauses once Pause is bound to P.
        Run("key Space");
        Assert.False(GameManager.Instance.TimeManager.IsPaused);
        Run("key P");
        Assert.True(GameManager.Instance.TimeManager.IsPaused);

        Run("key Escape", "click quitButton", "click positiveButton", "wait 10");
        // Reset asks for confirmation, then puts every binding back, so Pause returns to Space.
        Run("click settingsbutton", "click controlsButton", "click resetButton", "click positiveButton");
        Assert.Equal("Space", Child(KeyBindingRow("Pause"), "selectedKeyLabel").GetComponent<Text>().text);
        Assert.Equal(KeyCode.Space, KeyBindingUtils.GetKeycode(KeyId.Pause));
    }

    [Fact]
    public void GameMenu_PausesAndQuitsToTheTitleAfterConfirming()
    {
        StartNewGame(Seed);
        string menu = Run("key Escape", "screen");
        Assert.Contains("gameMenuPanel/titleLabel: text \"Game Menu\"", menu);
        // Opening the game menu pauses time, and continueButton resumes it.
        Assert.True(GameManager.Instance.TimeManager.IsPaused);
        Run("click continueButton");
        Assert.False(GameManager.Instance.TimeManager.IsPaused);
        // The menu also opens from the HUD's GameMenuButton, and quitting from it asks first.
        Run("click GameMenuButton/button", "click quitButton");
        Assert.Contains("titleLabel: text \"Quit Game\"", Run("screen"));
        string log = "";
        // Every engine log message is collected while the quit runs, to check that no game frame
        // runs against the cleared state.
        Action<LogType, string> listen = (type, message) => log += message + "\n";
        EngineHost.Logged += listen;
        Run("click positiveButton", "wait 5");
        // The listener is removed again, so it does not keep collecting during later tests.
        EngineHost.Logged -= listen;
        Assert.StartsWith("scene MainMenuScene", Run("screen"));
        // No frame of the game runs after its state was cleared.
        Assert.DoesNotContain("No such region", log);
    }

    [Fact]
    public void TimeControl_PauseSpeedsAndTheDayAndTimeLabels()
    {
        StartNewGame(Seed);
        long days = 0;
        // The handler keeps the last day number the event reported.
        Action<long> dayChanged = d => days = d;
        EventDispatch.onDayChanged += dayChanged;
        try
        {
            // Space pauses the game by setting the time scale to 0.
            Run("key Space");
            Assert.Equal(0f, Time.timeScale);
            // Space resumes at 1, and KeypadPlus doubles it to 2.
            Run("key Space", "key KeypadPlus");
            Assert.Equal(2f, Time.timeScale);
            Run("click Speed8");
            Assert.Equal(8f, Time.timeScale);
            // KeypadMinus halves the speed, 8 to 4, and the toolbar toggle follows it.
            Run("key KeypadMinus");
            Assert.Equal(4f, Time.timeScale);
            Assert.Contains("Speed4: toggle on", Run("screen"));
            // At 8x this many frames carry the clock past midnight, so both the label and the
            // event show day 2.
            Run("click Speed8", "wait 2800");
            string labels = Run("screen");
            Assert.Contains("dayDisplay: text \"Day 02\"", labels);
            Assert.Equal(2, days);
        }
        finally
        {
            // Removed in finally so that a failed assert does not leave the handler on the static
            // event for later tests.
            EventDispatch.onDayChanged -= dayChanged;
        }
    }

    [Fact]
    public void GameOver_WhenNoSurvivorIsLeft_ShowsTheEndAndGoesBackToTheTitle()
    {
        StartNewGame(Seed);
        // Time is paused first, so no frame runs while the survivors' health is being set.
        Run("key Space");
        foreach (Survivor survivor in BaseRegion.survivors.AllSurvivors.ToList())
        {
            ((ICombatant)survivor).Health = 0f;
        }
        // Resuming lets the game notice that nobody is left, hide the HUD and show the game-over
        // screen.
        Run("key Space", "wait 5");
        Assert.False(GameManager.Instance.IsHudDisplayed);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameOverScript>());
        // The game-over screen returns to the title after real seconds, and the time scale is back
        // to 1 on arrival.
        Run("seconds 6");
        Assert.Equal(SceneNames.MainMenuScene, EngineHost.ActiveSceneName);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void IdleRestart_InConferenceMode_CountsDownReloadsAndWaitsForAKey()
    {
        // The test runs against the "Kiosk" data folder, where the game counts down and restarts
        // on its own.
        WithDataFolder("Kiosk", () =>
        {
            StartNewGame(Seed);
            Assert.DoesNotContain("restartButton", Run("screen"));
            // At 2.5 seconds in, the countdown reads 3.
            Run("seconds 2.5");
            Assert.Contains("inactiveText: text \"Game will restart in... 3\"", Run("screen"));
            // Six seconds in, the countdown is over and the screen waits for a key.
            Run("seconds 3.5");
            Assert.Contains("inactiveText: text \"Press any key to restart\"", Run("screen"));
            // The static seed has been set back to "0" for the restart.
            Assert.Equal("0", MainMenuScript.seed);
            // The old manager is kept to show that the key press loaded a new one.
            GameManager idle = GameManager.Instance;
            Run("key A", "wait 5");
            Assert.NotSame(idle, GameManager.Instance);
            Assert.DoesNotContain("inactiveText", Run("screen"));
        });
    }

    // ------------------------------------------------------------------ rules the jobs rest on

    [Fact]
    public void SameSeedGivesTheSameMap_AnotherSeedADifferentOne()
    {
        StartNewGame(Seed);
        // The fingerprint is taken, the game restarted with the same seed and compared, then
        // restarted with another seed.
        string first = MapFingerprint();
        Restart();
        StartNewGame(Seed, boot: false);
        Assert.Equal(first, MapFingerprint());
        Restart();
        StartNewGame("98", boot: false);
        Assert.NotEqual(first, MapFingerprint());
        // The hellgate stands on the ring hellgatedistance (6) around the base in the middle of the world map.
        MapPosition gate = GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType("hellgate").Single().BasePosition;
        // The distance is the larger of the two axis gaps from (10,10), so the gate lies on a
        // square ring. For example, a gate at (16,13) gives max(6,3) = 6.
        Assert.Equal(6, Math.Max(Math.Abs(gate.x - 10), Math.Abs(gate.y - 10)));
    }

    // Two new games with the seed field emptied (or not a number) start with random seeds, each its own.
    [Theory]
    [InlineData("\"\"", "")]
    [InlineData("not-a-seed", "Invalid seed")]
    public void AnEmptyOrInvalidSeedStartsWithARandomOne(string typed, string logged)
    {
        string log = "";
        Action<LogType, string> listen = (type, message) => log += message + "\n";
        EngineHost.Logged += listen;
        try
        {
            // The first case types an empty quoted string, and Trim('"') turns the expected seed
            // into "". The second case expects the typed text unchanged.
            StartNewGame(typed);
            Assert.Equal(typed.Trim('"'), MainMenuScript.seed);
            Restart();
            StartNewGame(typed, boot: false);
        }
        finally
        {
            EngineHost.Logged -= listen;
        }
        Assert.Equal(SceneNames.RegionScene, EngineHost.ActiveSceneName);
        // For the empty case the expected text is "", which any log contains, so that case rests
        // on the seed lines below.
        Assert.Contains(logged, log);
        // Each new game logs one "Seed: " line. Two different lines mean each game drew its own
        // random seed, and neither may be 0.
        string[] seeds = log.Split('\n').Where(l => l.StartsWith("Seed: ")).ToArray();
        Assert.Equal(2, seeds.Distinct().Count());
        Assert.DoesNotContain("Seed: 0", seeds);
        Assert.Equal(3, BaseRegion.survivors.AllSurvivors.Count());
    }

    [Fact]
    public void EachDifficultyAndCustomSettingsReachTheGame()
    {
        Boot();
        Run("click newButton", "click easyDifficulty/toggle");
        // The panel's private difficulty field is read after each toggle, before any game starts.
        Assert.Equal("easy", StartDifficulty().GetDifficultyLevel(GameDifficulty.DifficultySetting.WorkSpeed));
        Run("click casualDifficulty/toggle");
        Assert.Equal("casual", StartDifficulty().GetDifficultyLevel(GameDifficulty.DifficultySetting.WorkSpeed));
        // Custom starts from the chosen difficulty: the first row (attack strength) one step harder, the rest stay.
        Run("click customDifficultyButton/toggle", "click customDifficultyPanel/settingsParent/settingsPrefab(Clone)/nextButton", "click okButton");
        GameDifficulty custom = StartDifficulty();
        Assert.Equal("easy", custom.GetDifficultyLevel(GameDifficulty.DifficultySetting.DefenseGrowth));
        Assert.Equal("casual", custom.GetDifficultyLevel(GameDifficulty.DifficultySetting.Needs));
        Run("click startButton", "wait 5");
        // The same object, not a copy, must reach GameState when the game starts.
        Assert.Same(custom, GameState.Instance.difficulty);
    }

    // A system that writes decimals with a comma reads the data's dot decimals alike.
    [Fact]
    public void NewGame_OnACommaDecimalSystem_ReadsTheDataAlike()
    {
        CultureInfo system = CultureInfo.CurrentCulture;
        // Both the current thread and new threads get the comma-decimal culture, so any number
        // parsing during loading sees it.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Boot();
            Run("click newButton", "click easyDifficulty/toggle", "type seed " + Seed, "click startButton", "wait 10");
            // Easy's Needs multiplier must come out as 0.8 even though the culture writes 0,8.
            Assert.Equal(0.8f, GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.Needs));
            // With day = 5 the formula gives 0.5 + 5 / 10 = 1, which only holds if "0.5" is read
            // as a half.
            Assert.Equal(1f, FormulaUtils.CalculateFormula("0.5 + day / 10", new Dictionary<string, float> { { "day", 5 } }));
        }
        finally
        {
            // Setting null brings back the default culture for new threads, and the current one is
            // restored from the saved value.
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.CurrentCulture = system;
        }
    }

    [Fact]
    public void TutorialsOff_NoHelpOpensByItself()
    {
        Boot();
        // The tutorials toggle starts on, and this click turns it off.
        Run("click newButton", "type seed " + Seed, "click enableTutorials");
        Assert.False(UnityEngine.Object.FindObjectOfType<NewGamePanelScript>().GetComponentsInChildren<Toggle>().Single(t => t.name == "enableTutorials").isOn);
        Run("click startButton", "wait 10");
        // With tutorials off, the first visit to the world map opens no help.
        Assert.DoesNotContain("helpPanel", Run("key M", "screen"));
        // Help stays at hand: H opens it.
        Assert.Contains("helpPanel/titleLabel", Run("key H", "screen"));
    }

    [Fact]
    public void NothingToLoad_ContinueAndInGameLoadAreDisabled()
    {
        StartNewGame(Seed);
        // Before any save exists, the game menu's Load button is not interactable.
        Assert.Contains("gameMenuPanel/loadButton: text \"Load\" button (not interactable)", Run("key Escape", "screen"));
        Run("click saveButton", "click New Slot", "key Escape");
        // A newline is added to the dump, so the match must end right after "button" and cannot be
        // followed by "(not interactable)", even on the last line.
        Assert.Contains("gameMenuPanel/loadButton: text \"Load\" button\n", Run("screen") + "\n");
    }

    [Fact]
    public void Autosaves_RotateThroughThreeSlots_OverwritingTheOldest()
    {
        StartNewGame(Seed);
        for (int i = 0; i < 4; i++)
        {
            // Four autosaves in a row. The short sleep keeps their write times apart, so the
            // newest can be told.
            GameManager.Instance.AutoSave();
            System.Threading.Thread.Sleep(2);
        }
        // Only three autosave files exist, sorted by name for the comparison.
        string[] autosaves = Directory.GetFiles(Application.persistentDataPath, "Savegame_Auto*.game").Select(Path.GetFileName).OrderBy(f => f).ToArray();
        Assert.Equal(new[] { "Savegame_Auto1.game", "Savegame_Auto2.game", "Savegame_Auto3.game" }, autosaves);
        // The fourth went over the first, which is now the newest.
        Assert.Equal("Savegame_Auto1.game", SaveGameSlot.GetExistingSaves().First().filename);
        // Autosaves can be loaded but not saved over by hand.
        Assert.DoesNotContain("Savegame_Auto", Run("key Escape", "click saveButton", "screen"));
    }

    [Fact]
    public void OverwriteCancelled_KeepsTheSaveAndReopensTheList()
    {
        // The write time of the first save is kept to show that a cancelled overwrite leaves the
        // file alone.
        StartNewGame(Seed);
        Run("key Escape", "click saveButton", "click New Slot");
        DateTime written = File.GetLastWriteTimeUtc(SavePath("Savegame1.game"));
        // negativeButton declines the overwrite and returns to the Save Game list.
        Run("wait 60", "key Escape", "click saveButton", "click SaveGameSlabPrefab (Savegame1.game)/slotLabel", "click negativeButton");
        Assert.Contains("saveGamePanel/titleLabel: text \"Save Game\"", Run("screen"));
        Assert.Equal(written, File.GetLastWriteTimeUtc(SavePath("Savegame1.game")));
    }

    [Fact]
    public void LoadingAnOlderVersionsSave_AsksFirst()
    {
        StartNewGame(Seed);
        Run("key Escape", "click saveButton", "click New Slot");
        // The save is rewritten on disk with version 0 before the load list is opened.
        MakeOlderVersion("Savegame1.game");
        Run("key Escape", "click loadButton", "click SaveGameSlabPrefab (Savegame1.game)/slotLabel");
        Assert.Contains("confirmationPanel", Run("screen"));
        // Declining goes back to the Load Game list, and the second try is confirmed.
        Run("click negativeButton");
        Assert.Contains("saveGamePanel/titleLabel: text \"Load Game\"", Run("screen"));
        Run("click SaveGameSlabPrefab (Savegame1.game)/slotLabel", "click positiveButton", "wait 5");
        // The loaded game reports the version stored in the rewritten slot.
        Assert.Equal(0, GameManager.Instance.SaveGameVersion);
        Assert.Contains(": Game Loaded\"", Run("screen"));
    }

    [Fact]
    public void LoadingInGameAfterAWhile_AsksBeforeLosingProgress()
    {
        StartNewGame(Seed);
        Run("key Escape", "click saveButton", "click New Slot");
        float savedTime = GameManager.Instance.TimeManager.GameTime;
        // Nine real seconds at 8x pass before the load, so the game is past the point where
        // loading asks first.
        Run("click Speed8", "seconds 9", "key Escape", "click loadButton", "click SaveGameSlabPrefab (Savegame1.game)/slotLabel");
        // Game time has run past 60 seconds times the simulation factor.
        Assert.True(GameManager.Instance.TimeManager.GameTime > 60f * TimeManagerScript.SimulationTimeFactor);
        Assert.Contains("confirmationPanel", Run("screen"));
        Run("click positiveButton", "wait 5");
        // Back to the saved time (the speed stays 8x, so a few frames add a few minutes).
        Assert.InRange(GameManager.Instance.TimeManager.GameTime, savedTime, savedTime + 10f);
    }

    // ------------------------------------------------------------------ helpers

    private GameDifficulty StartDifficulty()
    {
        // The panel's difficulty is a private instance field, read through reflection from the one
        // NewGamePanelScript in the scene.
        return (GameDifficulty)typeof(NewGamePanelScript).GetField("difficulty", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(UnityEngine.Object.FindObjectOfType<NewGamePanelScript>());
    }

    private static float NextAutosave()
    {
        // The private countdown, in seconds, until the next autosave.
        return (float)typeof(GameManager).GetField("nextAutosave", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameManager.Instance);
    }

    private static void SetNextAutosave(float seconds)
    {
        typeof(GameManager).GetField("nextAutosave", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameManager.Instance, seconds);
    }

    private static float SaveGameSlotTime(string file)
    {
        // Single throws unless exactly one existing save has this file name.
        return SaveGameSlot.GetExistingSaves().Single(s => s.filename == file).gameTime;
    }

    // Rewrites a save as one written by build 0 (older than config.saverecommendedversion).
    private static void MakeOlderVersion(string file)
    {
        // The same binder serves both the read and the write, so slotData keeps the type the game
        // expects when it loads the file.
        BinaryFormatter formatter = new BinaryFormatter { Binder = new VersionDeserializationBinder() };
        object slotData, data;
        using (Stream stream = File.OpenRead(SavePath(file)))
        {
            // A save holds three objects in a row. The first is read and dropped, then written
            // back below as 0, while the other two keep their order.
            formatter.Deserialize(stream);
            slotData = formatter.Deserialize(stream);
            data = formatter.Deserialize(stream);
        }
        ((SaveGameSlotData)slotData).Slot.saveGameVersion = 0;
        using (Stream stream = File.Create(SavePath(file)))
        {
            formatter.Serialize(stream, 0);
            formatter.Serialize(stream, slotData);
            formatter.Serialize(stream, data);
        }
    }

    private static string MapFingerprint()
    {
        // Each tile gives its terrain id and its object ids, in the base region's tile order, so
        // any change in layout or contents changes the string.
        return string.Join(";", BaseRegion.AllTiles.Select(t => t.TerrainType.Id + ":" + string.Join(",", t.Objects.Select(o => o.Type.Id))));
    }

    // The settings row whose label shows the text.
    private static Transform SettingsRow(string label)
    {
        // Single throws if no row, or more than one, shows the label.
        return UnityEngine.Object.FindObjectsOfType<SettingsSelectionScript>()
            .Single(s => s.GetComponentsInChildren<Text>().Any(t => t.text == label)).transform;
    }

    private static Transform KeyBindingRow(string label)
    {
        // The label is matched exactly, on the row's direct child named "label".
        return UnityEngine.Object.FindObjectsOfType<KeyBindingScript>()
            .Single(s => Child(s.transform, "label").GetComponent<Text>().text == label).transform;
    }

    private static Transform Child(Transform parent, string name)
    {
        // Only direct children are searched, not deeper ones.
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).name == name)
            {
                return parent.GetChild(i);
            }
        }
        // A missing child fails the test with the parent's name and the child's name.
        throw new ArgumentException(parent.name + " has no child " + name);
    }
}

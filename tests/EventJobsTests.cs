// The event jobs: random events and their choices, costs and step actions; awareness and the attack it brings; the current
// mission; help pages and tutorials; log, popups, warnings and floating texts. Events are reached through the debug
// console (Ctrl+` then "start event X"), as DebugConsole offers.
using System;
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class EventJobsTests : GameTest
{
    /// <summary>
    /// Full scene path of the event popup; the label and option paths below are appended to it, and
    /// Shown only matches a line that starts with the full path.
    /// </summary>
    private const string EventPanel = "Canvas/PanelManager/randomEventPanel/";
    private const string HelpPanel = "Canvas/PanelManager/helpPanel/";
    /// <summary>
    /// This path is relative to EventPanel. Without a "#N" suffix a click on it reaches the first
    /// option: clicking it in the trader event trades. The "#2" suffix reaches the second option.
    /// </summary>
    private const string OptionButton = "optionsParent/optionPrefab(Clone)/button";

    /// <summary>
    /// With tutorials off, this goes through StartNewGame, which clicks enableTutorials to switch
    /// them off. With tutorials on, it repeats those menu steps without that click, so the menu's
    /// own setting stays.
    /// </summary>
    private void StartGame(bool tutorials = false)
    {
        if (!tutorials)
        {
            StartNewGame("1234");
        }
        else
        {
            Boot();
            Run("click newButton", "type seed 1234", "click startButton");
        }
        // Lets the new game run before any test reads the screen or the stock.
        Run("wait 50");
    }

    // The text a screen line shows for the object at the path, or null when it is not on screen.
    private static string Shown(string screen, string path)
    {
        // The ": text " suffix keeps a longer path that starts with the same characters from
        // matching. The first matching line wins, and null means nothing at that path shows text.
        string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith(path + ": text "));
        // The 6 skips the characters `text "`, and TrimEnd drops the closing quote. For example,
        // `…/titleLabel: text "Trader"` gives Trader.
        return line == null ? null : line.Substring(line.IndexOf("text \"") + 6).TrimEnd('"');
    }

    private static List<string> Lines(string screen, string part)
    {
        // Matches anywhere in a line and keeps screen order, so every clone sharing a path is
        // returned.
        return screen.Split('\n').Where(l => l.Contains(part)).ToList();
    }

    // A click on one of several objects that share a path: the Player's "#N" picks the N-th.
    private void Click(GameObject target)
    {
        // Path of the object as the Player prints it; several clones can share it.
        string path = PlayerSession.PathOf(target);
        // 1-based position of the target among active objects with the same path. If the target is
        // not among them, IndexOf gives -1 and n becomes 0.
        int n = PlayerSession.ActiveObjects().Where(go => PlayerSession.PathOf(go) == path).ToList().IndexOf(target) + 1;
        Run("click " + path + "#" + n);
    }

    // ---------------------------------------------------------------- random events

    [Fact]
    public void EventChoicePaysItsCostsAndLeadsToTheNextStep()
    {
        StartGame();
        // Starting amounts depend on the seed, so the asserts compare against these instead of
        // fixed numbers.
        long scraps = Count("scraps"), medicine = Count("medicine");

        Console("start event trader");
        string screen = Screen();
        Assert.Equal("Trader", Shown(screen, EventPanel + "titleLabel"));
        Assert.Equal("A trader offers 2 medicine for 5 scraps.", Shown(screen, EventPanel + "messageLabel"));
        // Each option line is cut from its first quote and trimmed of quotes. For example,
        // `…/text: text "No, thanks"` gives No, thanks, in screen order.
        Assert.Equal(new[] { "Trade 5 scraps", "No, thanks" }, Lines(screen, "optionPrefab(Clone)/text").Select(l => l.Substring(l.IndexOf('"')).Trim('"')));

        // The first option is the trade, which pays 5 scraps for 2 medicine.
        Run("click " + OptionButton);
        screen = Screen();
        Assert.Equal("Trade Done", Shown(screen, EventPanel + "titleLabel"));
        // Scraps are checked through the resources panel label, medicine through the stock.
        Assert.Equal((scraps - 5).ToString(), Shown(screen, "Canvas/ResourcesPanel/scrapsSlab/count"));
        Assert.Equal(medicine + 2, Count("medicine"));
        // The last step ends the event once its popup is closed and time runs again.
        Run("click " + EventPanel + "closeButton", "wait 5");
        // Looks the event up by id and expects no running instance of it.
        Assert.Empty(GameState.Instance.orchestrator.GetActiveEvents(EntityTypeGetter<EventType>.GetEntityType("trader")));
    }

    [Fact]
    public void UnaffordableChoiceIsDisabledAndAWaitingEventCanBeReopenedFromItsWarning()
    {
        StartGame();
        // Leaves exactly 3 scraps: with 40 in stock, 37 are removed. That is below the trade's
        // cost of 5.
        Console("remove item scraps " + (Count("scraps") - 3));
        long medicine = Count("medicine");

        Console("start event trader");
        // The screen printout marks the affordable check's result on the first option's button.
        Assert.Contains(EventPanel + OptionButton + ": button (not interactable)", Screen());
        Run("click " + OptionButton);
        // The click on the disabled option does not advance the event; the first step's title
        // stays.
        Assert.Equal("Trader", Shown(Screen(), EventPanel + "titleLabel"));

        // Closed without an answer, the event waits; its warning icon shows the popup again.
        Run("click " + EventPanel + "closeButton");
        EventType trader = EntityTypeGetter<EventType>.GetEntityType("trader");
        // The event is still running after the popup closes.
        Assert.True(trader.IsActive());
        // Gives the warning bar time to show the waiting event's icon.
        Run("wait 60");
        // The warning icons share one path: the trader's is the one showing its sprite.
        Click(PlayerSession.ActiveObjects().Single(go => go.name == "iconImage" && go.transform.parent.parent.name == "grid"
            && go.GetComponent<UnityEngine.UI.Image>().sprite.name == "warning_randomevent").transform.parent.gameObject);
        Assert.Equal("Trader", Shown(Screen(), EventPanel + "titleLabel"));

        // The second option declines, so neither stock changes: scraps stay at the 3 left above.
        Run("click " + OptionButton + "#2");
        Assert.Equal("Trader Leaves", Shown(Screen(), EventPanel + "titleLabel"));
        Assert.Equal(3, Count("scraps"));
        Assert.Equal(medicine, Count("medicine"));
    }

    [Theory]
    [InlineData("supplydrop")]
    [InlineData("sickness")]
    [InlineData("ruins")]
    [InlineData("debrisfall")]
    [InlineData("stranger")]
    public void EventStepActionsChangeTheGame(string eventId)
    {
        // Each case reads a baseline before the event and compares after it, since the seed sets
        // the starting world.
        StartGame();
        long water = Count("water");
        int towns = GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType("town").Count;
        int debris = GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("debris").Count;

        Console("start event " + eventId);
        // Read right after the start; for the stranger this is the text of the step after the
        // variable step.
        string message = Shown(Screen(), EventPanel + "messageLabel");
        Assert.False(string.IsNullOrEmpty(message));

        switch (eventId)
        {
            case "supplydrop":
                // The supply drop adds exactly 5 water.
                Assert.Equal(water + 5, Count("water"));
                break;
            case "sickness":
                Assert.NotNull(GameState.Instance.effectManager.GetEffect("sickness"));
                break;
            case "ruins":
                Assert.Equal(towns + 1, GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType("town").Count);
                break;
            case "debrisfall":
                // Only growth is checked, not how many debris the event adds.
                Assert.True(GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("debris").Count > debris);
                break;
            case "stranger":
                // The variable step picked a survivor whose name the next step's text shows.
                var names = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).Select(s => s.Name);
                // The message must begin with the name of one of the survivors followed by "
                // meets".
                Assert.Contains(names, n => message.StartsWith(n + " meets"));
                break;
        }
    }

    [Fact]
    public void AwarenessGrowsAndTheBaseAttackComesAfterItsWarning()
    {
        StartGame();
        // Normalized level, compared before and after a wait.
        float before = GameState.Instance.awareness.AwarenessLevelNormalized;
        Run("wait 120");
        float grown = GameState.Instance.awareness.AwarenessLevelNormalized;
        Assert.True(grown > before);
        // The exact rate text depends on the seed and the normal difficulty StartNewGame picks.
        Assert.Equal("Awareness growth: 21 per day", Shown(Screen(), "Canvas/PanelManager/awarenessMeter/awarenessGrowthLabel"));

        Console("start event basedefense");
        string screen = Screen();
        Assert.Equal("Attack Incoming", Shown(screen, EventPanel + "titleLabel"));
        // The orchestrator reports the attack as soon as the warning step starts, before the
        // attack itself.
        Assert.True(GameState.Instance.orchestrator.IsUnderAttack);

        // The attack comes once the step's delay (60 game minutes) has passed; the game is saved first.
        Run("click " + EventPanel + "closeButton", "wait 60");
        // Exactly one warning slab carries the attack icon while the delay runs.
        Assert.Single(Lines(Screen(), "grid/slabPrefab(Clone)/iconImage: image warning_attacked"));
        // A higher game speed with a longer wait carries the game past the attack step.
        Run("click Speed8", "wait 500");
        screen = Screen();
        Assert.Equal("Attacked!", Shown(screen, EventPanel + "titleLabel"));
        // The attack resets awareness.
        Assert.True(GameState.Instance.awareness.AwarenessLevelNormalized < grown);
        // The attack popup leaves time paused.
        Assert.True(GameManager.Instance.TimeManager.IsPaused);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EventQueueLaunchesOneOfItsEventsAtTheRequiredScore(bool queueOn)
    {
        // The set time moves the clock past the queue's 720-minute start.
        StartGame();
        // The random queue starts after 720 game minutes.
        Console("set time 730");
        if (!queueOn)
        {
            Console("set events random off");
        }
        // The score is set to 99, which this test takes as meeting the queue's requirement.
        Console("set event score random 99");
        Run("wait 300");

        string[] queued = EntityTypeGetter<EventQueueType>.GetEntityType("random").Events.ToArray();
        // Counts how many events listed in the random queue are running.
        int active = queued.Count(id => EntityTypeGetter<EventType>.GetEntityType(id).IsActive());
        Assert.Equal(queueOn ? 1 : 0, active);
        // A launched event opens the popup, so its title shows only when the queue is on.
        Assert.Equal(queueOn, Shown(Screen(), EventPanel + "titleLabel") != null);
    }

    [Fact]
    public void FormulasAndConditionsOfTheEventData()
    {
        var numbers = new Dictionary<string, float> { { "steptime", 61 }, { "delay", 60 }, { "day", 5 } };
        var texts = new Dictionary<string, string> { { "selectedoption", "trade" } };

        // Division before addition: 0.5 + 5 / 10 = 1.
        Assert.Equal(1f, FormulaUtils.CalculateFormula("0.5 + day / 10", numbers));
        // Brackets first: (1 + 1) * 5 + 1 = 11.
        Assert.Equal(11f, FormulaUtils.CalculateFormula("(1 + 1) * day + 1", numbers));
        // Nested brackets: (5 + 1) * 2 = 12.
        Assert.Equal(12f, FormulaUtils.CalculateFormula("((day + 1) * 2)", numbers));
        // 61 > 60 with steptime and delay taken from the numbers.
        Assert.True(FormulaUtils.CalculateCondition("steptime > delay", numbers, texts));
        Assert.False(FormulaUtils.CalculateCondition("steptime < delay", numbers, texts));
        // The bracketed name is looked up in the texts dictionary, and the quoted literal is
        // compared with its value.
        Assert.True(FormulaUtils.CalculateCondition("[selectedoption] = \"trade\"", numbers, texts));
        Assert.False(FormulaUtils.CalculateCondition("[selectedoption] = \"decline\"", numbers, texts));
        // No choice made yet: the comparison fails.
        Assert.False(FormulaUtils.CalculateCondition("[selectedoption] = \"trade\"", numbers, null));
        // & binds tighter than |.
        Assert.True(FormulaUtils.CalculateCondition("day > 9 | day > 4 & delay = 60", numbers, texts));
        // (day > 9 & day > 4) | delay = 61 gives (false & true) | false, which is false.
        Assert.False(FormulaUtils.CalculateCondition("day > 9 & day > 4 | delay = 61", numbers, texts));
        // A formula that cannot be parsed gives 0, a condition false.
        Assert.Equal(0f, FormulaUtils.CalculateFormula("-", numbers));
        // A trailing operator leaves the condition unparsable.
        Assert.False(FormulaUtils.CalculateCondition("day > 1 &", numbers, texts));
    }

    // ---------------------------------------------------------------- current mission

    [Fact]
    public void MissionButtonShowsTheScenarioMission()
    {
        StartGame();
        // Path of the popup the mission opens; its title is null while it is closed.
        const string popup = "Canvas/PanelManager/notificationDisplayPanel/";
        string screen = Screen();
        // The mission description shows on the panel even while the popup is closed.
        Assert.Equal("Keep your survivors alive and destroy the hellgate.", Shown(screen, "Canvas/CurrentMissionPanel/missionDescriptionLabel"));
        Assert.Null(Shown(screen, popup + "titleLabel"));

        Run("click MainButtonSlabPrefab (Mission)");
        screen = Screen();
        Assert.Equal("Survive", Shown(screen, popup + "titleLabel"));
        Assert.StartsWith("Demons pour out of a hellgate", Shown(screen, popup + "messageLabel"));

        // Mission again closes it; the panel's help button opens it too.
        Run("key N");
        // The key N toggles the mission popup just as the mission button does, so pressing it here
        // closes the popup.
        Assert.Null(Shown(Screen(), popup + "titleLabel"));
        Run("click CurrentMissionPanel/helpButton");
        Assert.Equal("Survive", Shown(Screen(), popup + "titleLabel"));
    }

    // ---------------------------------------------------------------- help and tutorials

    [Fact]
    public void HelpIndexPagesAndBack()
    {
        StartGame();
        // The key H opens the help index, titled Help.
        Run("key H");
        string screen = Screen();
        Assert.Equal("Help", Shown(screen, HelpPanel + "titleLabel"));
        List<string> topics = Lines(screen, "HelpTextElementPrefab(Clone)/text");
        // The index lists one text element per help type.
        Assert.Equal(HelpType.AllTypes.Length, topics.Count);
        Assert.Contains(topics, l => l.EndsWith("\"Healing\""));

        Run("click Combat");
        screen = Screen();
        Assert.Equal("Combat", Shown(screen, HelpPanel + "titleLabel"));
        // An opened topic fills both pages: text and image on the left, more text on the right.
        Assert.StartsWith("Select your survivors", Shown(screen, HelpPanel + "leftPage/pagePrefab(Clone)/elementsContainer/HelpTextElementPrefab(Clone)/text"));
        Assert.Contains(HelpPanel + "leftPage/pagePrefab(Clone)/elementsContainer/HelpImageElementPrefab(Clone)/image: image help_combat1", screen);
        Assert.NotNull(Shown(screen, HelpPanel + "rightPage/pagePrefab(Clone)/elementsContainer/HelpTextElementPrefab(Clone)/text"));

        // Backspace and the back button both return from a topic to the index.
        Run("key Backspace");
        Assert.Equal("Help", Shown(Screen(), HelpPanel + "titleLabel"));
        Run("click Healing", "click " + HelpPanel + "backButton");
        Assert.Equal("Help", Shown(Screen(), HelpPanel + "titleLabel"));

        // Escape closes help; the game menu's Help entry opens it again.
        Run("key Escape");
        Assert.Null(Shown(Screen(), HelpPanel + "titleLabel"));
        Run("click GameMenuButton/button", "click Help");
        Assert.Equal("Help", Shown(Screen(), HelpPanel + "titleLabel"));
    }

    [Fact]
    public void TutorialIsShownOnceOnTheFirstOpening()
    {
        // Skipping the enableTutorials click leaves tutorials on.
        StartGame(tutorials: true);
        // The first B shows the building tutorial in the help panel and pauses time instead of
        // opening the build panel.
        Run("key B");
        Assert.Equal("Building", Shown(Screen(), HelpPanel + "titleLabel"));
        Assert.True(GameManager.Instance.TimeManager.IsPaused);

        // After two Escapes, a second B opens the build panel, and the tutorial is not shown
        // again.
        Run("key Escape", "key Escape", "key B");
        string screen = Screen();
        Assert.Equal("Build", Shown(screen, "Canvas/PanelManager/buildPanel/titleLabel"));
        Assert.Null(Shown(screen, HelpPanel + "titleLabel"));
    }

    // ---------------------------------------------------------------- log, popups, warnings, floating texts

    [Fact]
    public void LogWarningsAndFloatingTexts()
    {
        StartGame();
        Console("perform research tools");
        // Matched by its ending, since each log line has text before ": Tools researched".
        Assert.Contains(Lines(Screen(), "Canvas/LogPanel/LogMessagePrefab(Clone): text"), l => l.EndsWith(": Tools researched\""));

        // A hungry survivor eats from the stock: a floating text over the survivor, and the food warning comes on.
        Survivor survivor = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).First();
        // Zero nutrition makes the survivor eat during the wait.
        survivor.Nutrition = 0;
        long food = Count("cannedfood");
        Run("wait 100");
        Assert.True(Count("cannedfood") < food);
        // The floating text shows the amount eaten with a minus sign; for example, 12 cans falling
        // to 11 gives "-1".
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<IconFeedbackScript>(), f => f.GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text == "-" + (food - Count("cannedfood"))));

        // Empties the food stock so the low-food warning can appear.
        Console("remove item cannedfood " + Count("cannedfood"));
        Run("wait 60");
        Assert.NotEmpty(Lines(Screen(), "iconImage: image warning_lowfood"));

        Console("clear log");
        // Clearing the log removes every message line from the log panel.
        Assert.Empty(Lines(Screen(), "Canvas/LogPanel/LogMessagePrefab(Clone)"));
    }
}

/// <summary>
/// Fixed English texts of the interface and messages that are not looked up in the Texts file.
/// Entries with {0} are format strings.
/// </summary>
public static class TextConstants
{
    #region Main menu and game menu

    public const string GameMenuTitle = "Game Menu";
    public const string ContinueButton = "Continue";
    public const string SaveButton = "Save";
    public const string LoadButton = "Load";
    public const string HelpButton = "Help";
    public const string SettingsButton = "Settings";
    public const string QuitButton = "Quit";
    public const string FeedbackButton = "Feedback";
    public const string WebsiteButton = "Website";
    public const string QuitConfirmTitle = "Quit Game";
    public const string QuitConfirmText = "Quit to the title screen? Progress since the last save will be lost.";
    /// <summary>
    /// Formatted with string.Format, HintFormat with Hints[0] gives "Hint: Survivors need food,
    /// water and a bed to stay healthy."; a hint passed as the argument is inserted as is, so
    /// braces in it are not read as placeholders.
    /// </summary>
    public const string VersionDisplay = "Version {0}";
    public const string HintFormat = "Hint: {0}";
    /// <summary>
    /// Unlike the const strings, which are copied into code that uses them when it is compiled,
    /// this array is read at run time, and readonly fixes only the reference, so its four entries
    /// can still be replaced.
    /// </summary>
    public static readonly string[] Hints = new string[]
    {
        "Survivors need food, water and a bed to stay healthy.",
        "Research unlocks new buildings, items and actions.",
        "Send taskforces from the world map to scavenge for supplies.",
        "Build defenses before the awareness meter fills up.",
    };

    #endregion

    #region Saving and loading

    public const string DeleteSavedGameTitle = "Delete Saved Game";
    public const string DeleteSavedGameText = "Delete this saved game? This cannot be undone.";
    public const string OverwriteConfirmTitle = "Overwrite Saved Game";
    public const string OverwriteConfirmText = "Overwrite this saved game?";
    /// <summary>
    /// Same text as DayLabel below but a separate constant, so changing one leaves the other as it
    /// is.
    /// </summary>
    public const string SaveGameDayLabel = "Day {0}";

    #endregion

    #region Game

    public const string GameStartLog = "Game started (version {0})";
    public const string DayLabel = "Day {0}";
    public const string CantBuildHere = "Can't build here";
    /// <summary>
    /// Formatted with "build" it gives "Not enough resources to build".
    /// </summary>
    public const string NotEnoughResourcesTo = "Not enough resources to {0}";
    public const string ResearchNoResources = "Not enough resources to research {0}";
    public const string CantChangeInCombat = "Can't change equipment during combat";
    public const string WorkstationsReq = "Requires: {0}";
    /// <summary>
    /// Has no placeholder, unlike Water below: string.Format ignores extra arguments, so formatting
    /// it with a value still returns this text unchanged.
    /// </summary>
    public const string TooltipResourceFood = "Food: the number shows how many hours your survivors can eat";
    public const string TooltipResourceWater = "Water: {0}";

    #endregion

    #region Missions and combat

    public const string NoSurvivorsSelected = "No survivors selected";
    /// <summary>
    /// Formatted with 4 it reads "Too many survivors selected (at most 4)".
    /// </summary>
    public const string TooManySurvivorsSelected = "Too many survivors selected (at most {0})";
    public const string AllSurvivorsSelected = "At least one survivor must stay at the base";
    public const string SurvivorWithoutWeaponSelected = "Every survivor on a mission needs a weapon";
    public const string NotEnoughFoodForTravel = "Not enough food for the journey";
    /// <summary>
    /// Inside TextConstants the simple name Taskforce finds this string before the Taskforce class,
    /// so code here that means the type must qualify it.
    /// </summary>
    public const string Taskforce = "Taskforce";
    public const string Recall = "Recall the taskforce to the base";
    public const string Enemies = "Enemies";
    public const string Loot = "Loot";
    public const string KilledEnemies = "Killed enemies";
    public const string AquiredLoot = "Acquired loot";
    public const string TitleScavenge = "Mission Summary";
    public const string AttackedMessage = "Your base is under attack! Prepare your defenses.";
    public const string RescueDefenseMissionTitle = "Survivor in Danger";
    public const string RescueDefenseMissionText = "A survivor is being chased to your base. Fight off the attackers to rescue them.";

    #endregion
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options panel (main menu and game menu): autosave interval and environmental effects, kept
/// in PlayerPrefs between runs, and the button to the key bindings (ControlsPanelScript).
/// The saved values are read statically by GameManager (autosave), CameraScript and HazeScript.
/// </summary>
public class SettingsPanelScript : WindowPanelBaseScript
{
    private const string PrefsKeyAutosave = "_SETTING_Autosave";
    private const string PrefsKeyEnvEffects = "_SETTING_EnvEffects";

    /// <summary>
    /// Autosave intervals offered, in minutes; "0" turns autosave off.
    /// </summary>
    private static readonly string[] AutosaveOptions = new string[] { "0", "5", "10", "15", "30" };
    private const string DefaultAutosaveSelection = "10";

    private static readonly string[] EnvEffectsOptions = new string[] { bool.TrueString, bool.FalseString };

    /// <summary>
    /// The HUD is laid out for at least 1280x720; a smaller screen cuts parts of it off.
    /// </summary>
    private const int MinFitWidth = 1280;
    private const int MinFitHeight = 720;

    [SerializeField]
    private SettingsSelectionScript settingsPrefab;
    [SerializeField]
    private Transform settingsParent;
    [SerializeField]
    private Button controlsButton;
    [SerializeField]
    private ControlsPanelScript controlsPanel;
    [SerializeField]
    private HoverPanel hoverPanel;

    /// <summary>
    /// The autosave interval in minutes as an int string, "0" for off.
    /// </summary>
    public static string SavedAutosaveSelection
    {
        get { return PlayerPrefs.HasKey(PrefsKeyAutosave) ? PlayerPrefs.GetString(PrefsKeyAutosave) : DefaultAutosaveSelection; }
        private set { PlayerPrefs.SetString(PrefsKeyAutosave, value); }
    }

    /// <summary>
    /// Whether environmental effects (haze and the camera's effect scripts) are shown; on by default.
    /// </summary>
    public static bool SavedEnvEffects
    {
        get { return !PlayerPrefs.HasKey(PrefsKeyEnvEffects) || bool.Parse(PlayerPrefs.GetString(PrefsKeyEnvEffects)); }
        private set { PlayerPrefs.SetString(PrefsKeyEnvEffects, value.ToString()); }
    }

    public bool IsUnfitResolution
    {
        get { return Screen.width < MinFitWidth || Screen.height < MinFitHeight; }
    }

    public void Initialize()
    {
        Initialize(TextUtils.GetText("settings.title.label"));

        Utils.RemoveAllChildren(settingsParent);

        string[] autosaveLabels = new string[AutosaveOptions.Length];
        for (int i = 0; i < AutosaveOptions.Length; i++)
        {
            autosaveLabels[i] = AutosaveOptions[i] == "0"
                ? TextUtils.GetText("settings.autosave.off.label")
                : TextUtils.GetText("settings.autosave.minutes.label", true, AutosaveOptions[i]);
        }
        AddSelection("autosave", AutosaveOptions, autosaveLabels, SavedAutosaveSelection, AutosaveSelected);

        string[] envEffectsLabels = new string[] { TextUtils.GetText("settings.on.label"), TextUtils.GetText("settings.off.label") };
        AddSelection("enveffects", EnvEffectsOptions, envEffectsLabels, SavedEnvEffects.ToString(), EnvEffectsSelected);

        controlsButton.SetOnClick(OpenControls);
    }

    public override void Close()
    {
        if (controlsPanel.IsOpen)
        {
            controlsPanel.Close();
        }
        base.Close();
    }

    /// <summary>
    /// One row per setting, labelled by settings.&lt;id&gt;.label with the tooltip settings.&lt;id&gt;.hover.
    /// </summary>
    private void AddSelection(string settingId, string[] options, string[] labels, string selected, System.Action<string> onChange)
    {
        var script = Utils.AddSlab(settingsParent, settingsPrefab);
        script.Initialize(options, labels, selected, onChange);
        script.GetComponentInChildren<TextTooltipOnHover>().TextKey = $"settings.{settingId}.hover";
        script.GetComponentInChildren<TextTooltipOnHover>().hoverPanel = hoverPanel;
        script.GetComponentInChildren<TextFromKey>().TextKey = $"settings.{settingId}.label";
    }

    private void AutosaveSelected(string minutes)
    {
        SavedAutosaveSelection = minutes;
        // The running game restarts its autosave timer with the new interval.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.AutosaveChanged();
        }
    }

    private void EnvEffectsSelected(string on)
    {
        SavedEnvEffects = bool.Parse(on);
        EventDispatch.TriggerGraphicsChanged();
    }

    private void OpenControls()
    {
        // Rebuilt on each opening, so editing is allowed exactly when no game is running.
        controlsPanel.Initialize();
        controlsPanel.Open();
    }
}

/*
 * Builds one selector per GameDifficulty.DifficultySetting, each offering the casual, easy and
 * normal levels with localized labels. Every change is written straight into the GameDifficulty
 * passed to Initialize. The OK button only closes the panel, so there is no separate cancel or
 * apply step.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDifficultyPanelScript : WindowPanelBaseScript
{
    [SerializeField]
    private SettingsSelectionScript settingsPrefab;
    [SerializeField]
    private Transform settingsParent;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private HoverPanel hoverPanel;

    private GameDifficulty difficulty;


    public void Initialize(GameDifficulty difficulty)
    {
        this.difficulty = difficulty;
        Initialize(TextUtils.GetText("customdifficulty.title.label"));

        // Level ids passed to each selector; values at the same index hold their display labels.
        string[] settings = new string[] { ConfigConstants.DifficultyCasual, ConfigConstants.DifficultyEasy, ConfigConstants.DifficultyNormal};
        string[] values = new string[settings.Length];
        for (int i = 0; i < settings.Length; i++)
        {
            values[i] = TextUtils.GetText($"newgame.difficulty.{settings[i]}.label");
        }

        Utils.RemoveAllChildren(settingsParent);
        foreach (GameDifficulty.DifficultySetting setting in System.Enum.GetValues(typeof(GameDifficulty.DifficultySetting)))
        {
            // The lambda captures this local, so each selector reports changes for its own
            // setting.
            var settingCopy = setting;
            var script = Utils.AddSlab(settingsParent, settingsPrefab);
            script.Initialize(settings, values, difficulty.GetDifficultyLevel(setting), (string level) => DifficultyChanged(settingCopy, level));
            // Tooltip and label keys come from the setting's id in
            // ConfigConstants.DifficultySettingIds, so each enum value needs an entry there.
            script.GetComponentInChildren<TextTooltipOnHover>().TextKey = $"customdifficulty.{ConfigConstants.DifficultySettingIds[setting]}.hover";
            script.GetComponentInChildren<TextTooltipOnHover>().hoverPanel = hoverPanel;
            script.GetComponentInChildren<TextFromKey>().TextKey = $"customdifficulty.{ConfigConstants.DifficultySettingIds[setting]}.label";
        }

        okButton.SetOnClick(Close);
    }


    private void DifficultyChanged(GameDifficulty.DifficultySetting setting, string level)
    {
        difficulty.SetDifficulty(setting, level);
    }
}

/*
 * Builds the key-binding settings window with one slab for each KeyId value, and offers a
 * confirmed reset to the default keys. Bindings can be edited, and the reset button used, only
 * when no GameManager exists, that is on the title screen. A reset rebuilds the slabs so they show
 * the restored keys.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ControlsPanelScript : WindowPanelBaseScript
{
    [SerializeField]
    private Transform settingsParent;
    [SerializeField]
    private KeyBindingScript keyBindingSlabPrefab;
    [SerializeField]
    private ToggleGroup toggleGroup;
    [SerializeField]
    private Button resetButton;
    [SerializeField]
    private ConfirmationPanelScript confirmPanel;

    public void Initialize()
    {
        Initialize(TextUtils.GetTextOrReturnKey("settings.controls.label"));

        // Removes the slabs left by an earlier call, so calling Initialize again from Reset does
        // not add duplicate rows.
        for (int i = settingsParent.childCount - 1; i >= 0; i--)
        {
            Destroy(settingsParent.GetChild(i).gameObject);
        }
        foreach (KeyId settingId in Enum.GetValues(typeof(KeyId)))
        {
            var setting = Instantiate(keyBindingSlabPrefab);
            // The last argument is true only when no GameManager exists, which marks the title
            // screen.
            setting.Initialize(settingId, toggleGroup, GameManager.Instance == null);
            setting.transform.SetParent(settingsParent);
            setting.transform.localScale = Vector3.one;
        }
        resetButton.SetOnClick(ResetClicked);

        // Inside a running game the reset stays disabled, and a tooltip explains why.
        if (GameManager.Instance != null)
        {
            resetButton.interactable = false;
            resetButton.gameObject.AddComponent<TextTooltipOnHover>().Text = "Modified from title screen only";
        }
    }


    private void ResetClicked()
    {
        Action<bool> callback = (bool confirmed) =>
        {
            if (confirmed)
            {
                // Keys are reset only when the player confirms; cancelling leaves them as they
                // are.
                Reset();
            }
        };
        ShowConfirmation(
            TextUtils.GetText("settings.controls.reset.confirmtitle"),
            TextUtils.GetText("settings.controls.reset.confirmtext"),
            callback
        );
    }


    private void Reset()
    {
        KeyBindingUtils.ResetKeys();
        // Rebuilds every slab so each one shows its default binding after the reset.
        Initialize();
    }


    private void ShowConfirmation(string title, string text, Action<bool> callback)
    {
        // Prefers the panel set in the inspector; the fallback reads GameManager.Instance, so it
        // needs a running game.
        var panel = confirmPanel == null ? GameManager.Instance.PanelManager.ConfirmationPanel : confirmPanel;
        panel.Initialize(title, text, callback);
        panel.Open();
    }
}

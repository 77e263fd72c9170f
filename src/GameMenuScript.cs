/*
 * Builds the in-game menu that wires eight buttons to continue, save, load, help, settings,
 * feedback, website and quit actions. Initialize must run before any button or RefreshDisplay is
 * used, because they read the stored gameManager. While the menu is enabled it blocks main camera
 * scrolling. Quitting asks for confirmation before going back to the title screen.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameMenuScript : WindowPanelBaseScript
{
	[SerializeField]
	private Button continueButton;
	[SerializeField]
	private Button saveButton;
	[SerializeField]
	private Button loadButton;
	[SerializeField]
	private Button helpButton;
	[SerializeField]
	private Button settingsButton;
	[SerializeField]
	private Button feedbackButton;
	[SerializeField]
	private Button websiteButton;
	[SerializeField]
	private Button quitButton;

	private GameManager gameManager;
    
    protected override void OnEnable()
    {
        // The menu adds itself to the camera's scroll blockers while enabled, and OnDisable
        // removes it again.
        GameManager.Instance.MainCamera.scrollDisabled.Add(this);
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        GameManager.Instance.MainCamera.scrollDisabled.Remove(this);
        base.OnDisable();
    }


    public void Initialize(GameManager gameManager)
	{
		Initialize(TextConstants.GameMenuTitle);
		this.gameManager = gameManager;

		// The object is activated only while the buttons are set, then returned to its earlier
		// state, so Initialize does not open the menu.
		var isEnabled = gameObject.activeSelf;
		gameObject.SetActive(true);
		SetButton(continueButton, TextConstants.ContinueButton, Close);
		SetButton(saveButton, TextConstants.SaveButton, SaveGame);
		SetButton(loadButton, TextConstants.LoadButton, LoadGame);
		SetButton(helpButton, TextConstants.HelpButton, DisplayHelpIndex);
		SetButton(settingsButton, TextConstants.SettingsButton, OpenSettings);
		SetButton(quitButton, TextConstants.QuitButton, Quit);
		SetButton(feedbackButton, TextConstants.FeedbackButton, OpenFeedback);
		SetButton(websiteButton, TextConstants.WebsiteButton, OpenWebsite);
		gameObject.SetActive(isEnabled);
	}


	private void SetButton(Button button, string text, UnityAction action)
	{
		button.GetComponentInChildren<Text>().text = text;
		// Old listeners are removed so calling Initialize again does not stack handlers.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(action);
	}


	private void SaveGame()
	{
		gameManager.PanelManager.OpenSaveGame();
	}


	private void LoadGame()
	{
		gameManager.PanelManager.OpenLoadGame();
	}


	private void OpenWebsite()
	{
		Application.OpenURL("http://www.studio.example");
	}


	private void OpenFeedback()
	{
		Application.OpenURL(StringConstants.FeedbackUrl);
	}


	private void Quit()
	{
		gameManager.PanelManager.DisplayConfirmationPanel(
			TextConstants.QuitConfirmTitle, TextConstants.QuitConfirmText, QuitCallback, true);
	}


	private void QuitCallback(bool confirmed)
	{
		if (confirmed)
		{
			// Only a confirmed quit leaves the game; declining keeps the menu open.
			GameManager.Instance.BackToTitle();
		}
	}


	private void DisplayHelpIndex()
	{
		gameManager.PanelManager.DisplayHelpIndex();
	}


	protected override void RefreshDisplay()
	{
		// Saving is blocked during combat, and loading is possible only when a save slot holds a
		// game.
		saveButton.interactable = !gameManager.IsCombatMode;
		loadButton.interactable = SaveGameSlot.HasSaveGame();
	}


	private void OpenSettings()
	{
        gameManager.PanelManager.OpenSettingsMenu();
	}
}

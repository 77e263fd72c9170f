/*
 * Runs the main menu by wiring the new game, continue, settings and quit buttons and opening
 * panels for new games, loading, deleting saves and settings. A choice is stored in static fields,
 * either the save slot to load or the seed, tutorial flag and difficulty, before "RegionScene" is
 * loaded. Continue is disabled when no save exists, and a warning dialog appears when the settings
 * panel reports an unfit resolution.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
    [SerializeField]
    private Button newButton;
    [SerializeField]
    private Button continueButton;
    [SerializeField]
    private Button settingsbutton;
    [SerializeField]
    private Button quitButton;
    [SerializeField]
    private GameObject loadingDisplay;
    [SerializeField]
    private Text hintLabel;

    [SerializeField]
    private GameObject[] disableWhenLoading = new GameObject[0];
    [SerializeField]
    public Texture2D cursorTexture;

    [SerializeField]
    private GameObject unfitResolutionDialog;

    [SerializeField]
    private SettingsPanelScript settingsPanel;
    [SerializeField]
    private SaveGamePanelScript loadPanel;
    [SerializeField]
    private ConfirmationPanelScript confirmPanel;
    [SerializeField]
    private NewGamePanelScript newGamePanel;

    public static SaveGameSlot loadGame; // Not null when loading an existing game

    public static string seed = "0";
    public static bool tutorialsOn = true;
    public static GameDifficulty difficultyLevel;
    /// <summary>
    /// Created on first read at normal difficulty when nothing has assigned difficultyLevel; the
    /// load path never assigns it.
    /// </summary>
    public static GameDifficulty DifficultyLevel {
        get {
            if (difficultyLevel == null)
            {
                difficultyLevel = new GameDifficulty(ConfigConstants.DifficultyNormal);
            }
            return difficultyLevel;
        }
    }

    void Awake()
    {
        // The cursor hotspot sits 15 pixels in from the texture's top-left corner on each axis.
        Cursor.SetCursor(cursorTexture, new Vector2(15, 15), CursorMode.Auto);
        Debug.Log(Application.persistentDataPath);

        AnalyticsManager.Instance.Initialize();

        SetButton(newButton, NewGame);
        SetButton(continueButton, ContinueGame);
        continueButton.interactable = SaveGameSlot.HasSaveGame();
        if (!continueButton.interactable)
        {
            // The hover scale effect is also turned off, so a disabled Continue button gives no
            // hover feedback.
            continueButton.GetComponent<ScaleOnHover>().enabled = false;
        }
        SetButton(settingsbutton, Settings);
        SetButton(quitButton, Quit);

        loadingDisplay.SetActive(false);

        // Set up and initialize panels
        loadPanel.InitializeCustomLoad(LoadGame, DeleteGame);
        settingsPanel.Initialize();

        // Display warning dialog about the resolution being awkward
        if (settingsPanel.IsUnfitResolution)
        {
            unfitResolutionDialog.gameObject.SetActive(true);
        }
    }

    void Start()
    {
        AnalyticsManager.Instance.LogScreen("Main Menu");
    }

    //
    // EVENT HANDLERS
    //

    private void SetButton(Button button, UnityEngine.Events.UnityAction action)
    {
        // Existing listeners are removed first, so each button runs only the given action.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(action);
    }

    private void LoadGame(SaveGameSlot slot)
    {
        // A slot older than the recommended save version asks for confirmation first; declining
        // leaves the menu as it is.
        System.Action<bool> onConfirm = delegate (bool versionConfirmed)
        {
            if (versionConfirmed)
            {
                loadGame = slot;
                LoadGameScene();
            }
        };
        if (slot.saveGameVersion < SaveGamePanelScript.SaveRecommendedVersion)
        {
            confirmPanel.Initialize(TextUtils.GetText("loadgame.oldversion.title"), TextUtils.GetText("loadgame.oldversion.text"), onConfirm);
            confirmPanel.Open();
        }
        else
        {
            onConfirm(true);
        }
    }

    /// <summary>
    /// The confirmation panel takes the place of the load panel, so its close handler builds the
    /// list again and reopens it; a confirmed delete builds it once more without the deleted slot.
    /// </summary>
    private void DeleteGame(SaveGameSlot slot)
    {
        System.Action<bool> ConfirmDelete = delegate (bool confirmed) {
            if (confirmed)
            {
                slot.DeleteGame();
                loadPanel.InitializeCustomLoad(LoadGame, DeleteGame);
                loadPanel.Open();
            }
        };
        // Ask for confirmation
        confirmPanel.Initialize(TextConstants.DeleteSavedGameTitle, TextConstants.DeleteSavedGameText, ConfirmDelete);
        confirmPanel.Open();
        // Return to page when the panel closes
        confirmPanel.onClose = delegate () {
            loadPanel.InitializeCustomLoad(LoadGame, DeleteGame);
            loadPanel.Open();
        };
    }

    private void ContinueGame()
    {
        loadPanel.Open();
    }

    private void NewGame()
    {
        // Open panel
        newGamePanel.Initialize(delegate (GameDifficulty difficulty, string selectedSeed, bool enableTutorial)
        {
            // loadGame is static and outlives scene loads, so it is cleared here to mark a new
            // game.
            difficultyLevel = difficulty;
            seed = selectedSeed;
            tutorialsOn = enableTutorial;
            loadGame = null;

            newGamePanel.Close();
            LoadGameScene();
        });
        newGamePanel.Open();
    }

    private void Quit()
    {
        Application.Quit();
    }

    private void LoadGameScene()
    {
        loadingDisplay.SetActive(true);

        // Random hint
        hintLabel.text = string.Format(TextConstants.HintFormat, TextConstants.Hints[Random.Range(0, TextConstants.Hints.Length)]);

        // Disable/close all things that don't
        // matter and won't be accessible while loading
        foreach (var obj in disableWhenLoading)
        {
            obj.SetActive(false);
        }
        SceneManager.LoadScene("RegionScene");
    }

    private void Settings()
    {
        // The settings panel is initialized again on each opening, not only in Awake.
        settingsPanel.Initialize();
        settingsPanel.Open();
    }
}

/*
 * Save and load list window with three modes. InitializeSave lists a fresh empty slot first, then
 * the existing saves, with autosaves hidden. InitializeLoad and InitializeCustomLoad list only
 * existing saves, and the custom mode sends clicks and deletes to actions the caller supplies.
 * Saving and loading go through chained confirmation dialogs, and declining reopens the save or
 * load panel. The screenshot camera is active only while this panel is enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Events;


/// <summary>
/// Script for displaying a list of save games and options to save/load them.
/// </summary>
public class SaveGamePanelScript : ListWindowBaseScript<SaveGameSlot, SaveGameSlabScript>
{
    private SaveGameSlabScript _slabPrefab;
    /// <summary>
    /// Chooses between saving and loading on click, passes the mode to slabs and controls whether
    /// autosaves are hidden.
    /// </summary>
    private bool isSave;
    /// <summary>
    /// When set, this replaces the default save or load behaviour on click.
    /// </summary>
    private Action<SaveGameSlot> clickAction;
    private Action<SaveGameSlot> deleteAction;

    protected override SaveGameSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<SaveGameSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("SaveGameSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }

    /// <summary>
    /// The config is parsed on every read; saves with a lower version number get a warning before
    /// they load.
    /// </summary>
    public static int SaveRecommendedVersion
    {
        get
        {
            return int.Parse(ConfigUtils.GeneralConfig.GetValue("config.saverecommendedversion"));
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (GameManager.Instance != null)
        {
            // The camera is turned off again in OnDisable, so it stays active only while the panel
            // is shown.
            GameManager.Instance.screenshotCamera.gameObject.SetActive(true);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (GameManager.Instance != null)
        {
            GameManager.Instance.screenshotCamera.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Initializes the panel for saving.
    /// </summary>
    public void InitializeSave()
    {
        isSave = true;

        MyContainer<SaveGameSlot> slots = new MyContainer<SaveGameSlot>();
        // The empty slot is added first, so it heads the list ahead of existing saves.
        slots.Add(SaveGameSlot.GetNextEmptySlot());

        foreach (var save in SaveGameSlot.GetExistingSaves())
            slots.Add(save);

        base.Initialize(slots, "Save Game");
    }

    /// <summary>
    /// Initializes the panel for loading.
    /// </summary>
    public void InitializeLoad()
    {
        isSave = false;

        MyContainer<SaveGameSlot> slots = new MyContainer<SaveGameSlot>();

        foreach (var save in SaveGameSlot.GetExistingSaves())
            slots.Add(save);

        base.Initialize(slots, "Load Game");
    }

    /// <summary>
    /// Only for MainMenu use
    /// You have actions that tell what to do when clicking a button or pressing delete.
    /// </summary>
    public void InitializeCustomLoad(Action<SaveGameSlot> clickAction, Action<SaveGameSlot>  deleteAction)
    {
        // InitializeSave and InitializeLoad do not reset these two actions, so once set they stay
        // in effect for later uses of this panel.
        this.clickAction = clickAction;
        this.deleteAction = deleteAction;
        
        isSave = false;

        MyContainer<SaveGameSlot> slots = new MyContainer<SaveGameSlot>();

        foreach (var save in SaveGameSlot.GetExistingSaves())
            slots.Add(save);

        base.Initialize(slots, "Load Game");
    }

    protected override UnityAction GetOnClick(SaveGameSlot item)
    {
        // A custom click action takes priority over the built-in save or load.
        if(clickAction != null)
        {
            return () => {
                clickAction(item);
            };
        }
        
        return () =>
        {
            if (isSave)
            {
                SaveGame(item);
            }
            else
            {
                LoadGame(item);
            }
        };
    }

    protected override object[] GetProperties(SaveGameSlot item)
    {
        // Each slab receives the mode flag as its only property.
        return new object[] { isSave };
    }

    /// <summary>
    /// Actually calls GameManager to load the given game. Includes confirmations if necessary.
    /// </summary>
    protected void LoadGame(SaveGameSlot item)
    {
        // The outer callback handles the lost-progress prompt, and its inner callback handles the
        // old-version prompt. Declining either one reopens the load panel.
        Action<bool> callback = delegate (bool confirmed)
        {
            if (!confirmed)
            {
                GameManager.Instance.PanelManager.OpenLoadGame();
                return;
            }

            Action<bool> versionCallback = delegate (bool versionConfirmed)
            {
                if (versionConfirmed)
                {
                    // In combat mode, the slot is handed to MainMenuScript.loadGame and
                    // RegionScene is loaded. Otherwise GameManager loads the game in place.
                    if(GameManager.Instance.IsCombatMode)                        
                    {
                        MainMenuScript.loadGame = item; 
                        SceneManager.LoadScene("RegionScene");                   
                    }
                    else
                    {
                        GameManager.Instance.LoadGame(item);
                    }
                    
                    Close();   
                }
                else
                {
                    GameManager.Instance.PanelManager.OpenLoadGame();
                }
            };
            // For example, with a recommended version of 5, a save from version 4 triggers the
            // warning, while version 5 loads directly.
            if (item.saveGameVersion < SaveRecommendedVersion)
            {
                GameManager.Instance.PanelManager.DisplayConfirmationPanel(
                    TextUtils.GetText("loadgame.oldversion.title", true, new object[0]),
                    TextUtils.GetText("loadgame.oldversion.text", true, new object[0]),
                    versionCallback, true);
            }
            else
            {
                versionCallback(true);
            }
        };
        // The lost-progress prompt appears only once game time is more than 60 times the
        // simulation time factor. For example, with a factor of 2, game time must be over 120.
        if (GameManager.Instance.TimeManager.GameTime > 60f * TimeManagerScript.SimulationTimeFactor)
        {
            GameManager.Instance.PanelManager.DisplayConfirmationPanel(
                TextUtils.GetText("loadgame.loseprogress.title", true, new object[0]),
                TextUtils.GetText("loadgame.loseprogress.text", true, new object[0]), callback, true);
        }
        else
        {
            callback(true);
        }
    }

    /// <summary>
    /// Actually calls GameManager to save the given game. Includes confirmations if necessary.
    /// </summary>
    protected void SaveGame(SaveGameSlot item)
    {
        Action<bool> callback = delegate (bool confirmed)
        {
            if (confirmed)
            {
                // The screenshot is taken at the moment of saving and stored with the save.
                item.SaveToFile(Utils.GetScreenSnapshot());
                Close();
            }
            else
            {
                GameManager.Instance.PanelManager.OpenSaveGame();
            }
        };
        // Writing to the new empty slot skips the overwrite prompt.
        if (item.newSlot)
        {
            callback(true);
        }
        else
        {
            GameManager.Instance.PanelManager.DisplayConfirmationPanel(TextConstants.OverwriteConfirmTitle, TextConstants.OverwriteConfirmText, callback, true);
        }


    }
    protected override void SlabInitialized(SaveGameSlabScript slab, SaveGameSlot item, int index)
    {
        base.SlabInitialized(slab, item, index);        
        
        // The delete handler is wired up only when a delete action was supplied through
        // InitializeCustomLoad.
        if(deleteAction != null)
        {
            slab.onDelete = () => {
                deleteAction(item);
            };
        }        
    }

    protected override bool ShouldShow(SaveGameSlot item)
    {
        // Autosaves are hidden only in save mode, so they cannot be chosen as a save target but
        // can still be loaded.
        return !isSave || !item.IsAutoSave;
    }
}

/*
 * Coordinates the game's UI panels so that one main panel at a time is tracked in openPanel, while
 * help, crafting priorities and the cost popups are shown beside it. SetupPanels must run after
 * Awake has found the scene-level panels; it binds panels to GameState data, fills the command bar
 * and closes everything. Opening goes through OpenPanel, which closes the current panel, can pause
 * time and records whether this call did the pausing. Info panels form a chain with back and close
 * actions that return to the previous item or to the panel they covered. The command bar is
 * refilled per mode from a lazily built set of shared buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PanelManager : MonoBehaviour
{
	/// <summary>
	/// Serialized references set in the inspector; the four panels declared further down are
	/// instead looked up in Awake.
	/// </summary>
	[SerializeField] private NotificationDisplayPanelScript notificationDisplayPanel;
	[SerializeField] private RandomEventPanelScript randomEventPanel;
	[SerializeField] private HelpPanelScript helpPanel;
	[SerializeField] private InventoryPanelScript inventoryPanel;
	[SerializeField] private CraftingPanelScript craftPanel;
	[SerializeField] private ResearchPanelScript researchPanel;
	[SerializeField] private BuildPanelScript buildPanel;
	[SerializeField] private ItemSelectPanelScript itemSelectPanel;
	[SerializeField] private TasksPanelScript tasksPanel;
	[SerializeField] private ActionGroupPanelScript actionGroupsPanel;
	[SerializeField] private TaskPriorityPanelScript taskPriorityPanel;
	[SerializeField] private GameMenuScript gameMenuPanel;
	[SerializeField] private MissionLaunchPanelScript missionLaunchPanel;
	[SerializeField] private MissionSummaryPanelScript missionSummaryPanel;
	[SerializeField] private SaveGamePanelScript saveGamePanel;
	[SerializeField] private CostsPanelScript costsPanel;
	[SerializeField] private ResearchCostsPanelScript researchCostsPanel;
	[SerializeField] private DefenseLaunchPanelScript defenseLaunchPanel;
	[SerializeField] private ConfirmationPanelScript confirmationPanel;
	[SerializeField] private ContextCommandsPanelScript contextCommandsPanel;
    [SerializeField] private SettingsPanelScript settingsPanel;
    [SerializeField] private HealPanelScript healPanel;
    [SerializeField] private PrioritiesPanelScript prioritiesPanel;
    [SerializeField] private CraftingPrioritiesPanelScript craftingPrioritiesPanel;
    [SerializeField] private ItemInfoPanelScript itemInfoPanel;
    [SerializeField] private ObjectInfoPanelScript objectInfoPanel;
    [SerializeField] private ResearchInfoPanelScript researchInfoPanel;
    [SerializeField] private SurvivorCustomizationPanelScript survivorCustomizer;
    [SerializeField] private AwarenessMeterScript awarenessMeter;

    /// <summary>
    /// Switched on by InterceptClicks and off by ReleaseClicks and SetupPanels, so it starts
    /// inactive once setup has run.
    /// </summary>
    [SerializeField] private GameObject clickInterceptor;

    private LogPanelScript logPanel;
    private MainCommandsPanelScript mainCommandPanel;
    private SelectedObjectInfoPanelScript selectedObjectInfoPanel;
    private SurvivorHudPanelScript survivorHudPanel;
    public SurvivorHudPanelScript SurvivorsPanel { get { return survivorHudPanel; } }
    public ConfirmationPanelScript ConfirmationPanel { get { return confirmationPanel; } }
    public SurvivorCustomizationPanelScript SurvivorCustomization { get { return survivorCustomizer; } }

	/// <summary>
	/// The one main panel currently tracked, or null when none. OpenPanel sets it, and PanelHidden
	/// clears it only when the hidden panel is this same one.
	/// </summary>
	private PanelBaseScript openPanel = null;
    public bool IsPanelOpen { get { return openPanel != null; } }
    /// <summary>
    /// True when no panel is open; otherwise the open panel's own CanClose decides.
    /// </summary>
    public bool CanClosePanel { get { return openPanel == null || openPanel.CanClose; } }
	public bool IsInfoDisplayed { get { return selectedObjectInfoPanel.IsOpen; } }
	public bool IsHelpDisplayed { get { return helpPanel.IsOpen; } }

	/// <summary>
	/// Cache behind CommandButtons, filled on first read so that every command-bar setup below
	/// reuses the same button objects.
	/// </summary>
	Dictionary<string, CommandButton> _commandButtons = null;

	Dictionary<string, CommandButton> CommandButtons {
		get {
			if (_commandButtons == null) {
				_commandButtons = new Dictionary<string, CommandButton>();

				var name = string.Empty;

				// Each assignment expression sets name before it is used, so the dictionary key,
				// the button label and the hover text lookup all share the same string.
				_commandButtons[name = "Mission"] = new CommandButton(name, TextUtils.GetToolbarHover(name), () => { ToggleMission(); });
				_commandButtons[name = "Inventory"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), inventoryPanel);
				_commandButtons[name = "Actions"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), actionGroupsPanel);
				_commandButtons[name = "Build"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), buildPanel);
				_commandButtons[name = "Craft"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), craftPanel);
				_commandButtons[name = "Research"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), researchPanel);
				_commandButtons[name = "Tasks"] = new CommandButtonPanelToggle(name, TextUtils.GetToolbarHover(name), tasksPanel);
                // World and Base both toggle the world view; the base command bar shows World and
                // the world command bar shows Base, so there is one button leading each way.
                _commandButtons[name = "World"] = new CommandButton(name, TextUtils.GetToolbarHover(name), () => { GameManager.Instance.ToggleWorldView(); });
                _commandButtons[name = "Base"] = new CommandButton(name, TextUtils.GetToolbarHover(name), () => { GameManager.Instance.ToggleWorldView(); });
                
			}

			return _commandButtons;
		}
	}



	/// <summary>
	/// These panels are found in the scene rather than assigned in the inspector; FindObjectOfType
	/// returns the first active one it finds, or null.
	/// </summary>
	void Awake() {
		logPanel = FindObjectOfType<LogPanelScript>();
		mainCommandPanel = FindObjectOfType<MainCommandsPanelScript>();
		selectedObjectInfoPanel = FindObjectOfType<SelectedObjectInfoPanelScript>();
        survivorHudPanel = FindObjectOfType<SurvivorHudPanelScript>();
    }

	/// <summary>
	/// Must run after Awake and once GameState.Instance holds its data, since each panel is bound
	/// to part of that state here. Panels are initialized before they are closed, and the base
	/// command bar is opened between the two steps.
	/// </summary>
	public void SetupPanels() {

		GameState gameState = GameState.Instance;

		inventoryPanel.Initialize(gameState.inventory);
		// Crafting is given every known CraftingType rather than a collection from the game state.
		craftPanel.Initialize(new MyContainer<CraftingType>(EntityTypeGetter<CraftingType>.GetAllEntities()));
		researchPanel.Initialize(gameState.Research);
		buildPanel.Initialize(gameState.Blueprints);
		tasksPanel.Initialize(gameState.tasks);
		actionGroupsPanel.Initialize(gameState.ActionGroups);
		logPanel.Initialize(gameState.notifications);
		gameMenuPanel.Initialize(GameManager.Instance);
        settingsPanel.Initialize();

        awarenessMeter.Initialize(gameState.awareness);

		// set up the base commands
		SetupBaseCommands();

		// Closes every listed panel so play starts with none open; mainCommandPanel, logPanel,
		// survivorHudPanel and the awareness meter are not in this list and stay as they are.
		notificationDisplayPanel.Close();
		randomEventPanel.Close();
		helpPanel.Close();
		confirmationPanel.Close();
		inventoryPanel.Close();
		craftPanel.Close();
		researchPanel.Close();
		buildPanel.Close();
		itemSelectPanel.Close();
		tasksPanel.Close();
		actionGroupsPanel.Close();
		taskPriorityPanel.Close();
		prioritiesPanel.Close();
		gameMenuPanel.Close();
		settingsPanel.Close();
		missionLaunchPanel.Close();
		healPanel.Close();
		defenseLaunchPanel.Close();
		missionSummaryPanel.Close();
		saveGamePanel.Close();
		costsPanel.Close();
		researchCostsPanel.Close();
		contextCommandsPanel.Close();
        selectedObjectInfoPanel.Close();
        craftingPrioritiesPanel.Close();
        itemInfoPanel.Close();
        objectInfoPanel.Close();
        researchInfoPanel.Close();
        survivorCustomizer.Close();

        clickInterceptor.SetActive(false);
	}

    public void InterceptClicks() {
        clickInterceptor.SetActive(true);
    }

    public void ReleaseClicks() {
        clickInterceptor.SetActive(false);
    }

	/// <summary>
	/// Acts as a toggle only when the notification panel is open, closing the tracked panel through
	/// ClosePanel; otherwise the orchestrator is asked to show the mission.
	/// </summary>
	public void ToggleMission() {
		if (notificationDisplayPanel.IsOpen) {
			ClosePanel();
			return;
		}

		GameState.Instance.orchestrator.ShowMission();
	}

	public void DisplayResearchCosts(Research research) {
		// Anchors the popup to the tracked panel's RectTransform, or passes null when no panel is
		// open.
		researchCostsPanel.Initialize(openPanel == null ? null : openPanel.GetComponent<RectTransform>(), research);
	}

	public void ClearResearchCosts() {
		if (researchCostsPanel.gameObject.activeSelf) {
			researchCostsPanel.Close();
		}
	}

	public CostsPanelScript DisplayCosts(Inventory inventory, string title, string description, string extraReq = null, bool stationAvailable = true, bool reposition = false) {
        // Anchored the same way as the research costs; the shared panel is returned so the caller
        // can adjust it further.
        costsPanel.Initialize(inventory, openPanel == null ? null : openPanel.GetComponent<RectTransform>(), title, description, extraReq, stationAvailable);
        return costsPanel;
    }

	public void DisplaySurvivorHud(IContainer<Survivor> survivors, Func<Survivor, bool> filter) {
		survivorHudPanel.Initialize (survivors, filter);
	}

    public void ClearCosts() {
		// Closes the popup only if its GameObject is active, so calling this with nothing shown
		// does nothing.
		if (costsPanel.gameObject.activeSelf) {
			costsPanel.Close();
		}
    }

    /// <summary>
    /// Hiding any panel other than the tracked one is ignored here. When it matches, the popups
    /// tied to it (costs, research costs and context commands) are closed as well.
    /// </summary>
    public void PanelHidden(PanelBaseScript panel) {
        if (openPanel == panel) {
            openPanel = null;
            ClearCosts();
            ClearResearchCosts();
			contextCommandsPanel.Close();
            Debug.Log("Hidden panel: " + panel.name);
        }
    }

	/// <summary>
	/// The single shared item select panel is re-initialized on every call and returned to the
	/// caller.
	/// </summary>
	public ItemSelectPanelScript OpenItemSelect(Inventory inventory, Action<ItemType> onClick, Func<ItemType, bool> filter, string title, bool pause) {
		itemSelectPanel.Initialize (inventory, onClick, filter, title);
		OpenPanel (itemSelectPanel, pause);
		return itemSelectPanel;
	}

    public void OpenMissionLaunch(IContainer<Survivor> survivors, float distance, Action<List<Survivor>> onClick, Func<Survivor, bool> filter, string title) {
        missionLaunchPanel.Initialize(survivors, distance, onClick, filter, title);
        OpenPanel(missionLaunchPanel, true);
    }

    /// <summary>
    /// Reopens with the paused behaviour of OpenMissionLaunch but without calling Initialize again.
    /// </summary>
    public void ReopenMissionLaunch() {
        OpenPanel(missionLaunchPanel, true);
    }

    public void OpenHealPanel(IContainer<Survivor> survivors, Func<Survivor, bool> filter, string title) {
        healPanel.Initialize(survivors, filter, title);
        OpenPanel(healPanel, false);
    }

    public void OpenDefenseLaunch(IContainer<Survivor> survivors, Action onClick, Func<Survivor, bool> filter, string title) {
        defenseLaunchPanel.Initialize(survivors, onClick, filter, title);
        OpenPanel(defenseLaunchPanel, false);
    }

    public void ReopenDefenseLaunch() {
        OpenPanel(defenseLaunchPanel, false);
    }

	public void OpenTaskPriorityPanel(Survivor survivor) {
        // Binds the panel to every survivor in the base region.
        prioritiesPanel.Initialize(GameState.Instance.regions.BaseRegion.survivors);
        OpenPanel(prioritiesPanel, false);
    }

    /// <summary>
    /// Toggles only when the game menu itself is the tracked panel; otherwise it replaces whatever
    /// is open and pauses.
    /// </summary>
    public void ToggleGameMenu() {
        if (openPanel == gameMenuPanel) {
            ClosePanel();
            return;
        }
        OpenPanel(gameMenuPanel, true);
        GameManager.Instance.TimeManager.Pause(false);
    }

    public void OpenSettingsMenu() {
		OpenPanel(settingsPanel, true);
	}

    public void OpenMissionSummary(CombatStats combatStats, Inventory loot, string bonusResources = null) {
        // Nothing opens while the HUD is hidden; the summary is dropped, not queued.
        if (!GameManager.Instance.IsHudDisplayed) {
            return;
        }
        // Passes an empty info-item list where the other overload takes one from the caller.
        missionSummaryPanel.Initialize(combatStats, loot, bonusResources, new MyContainer<CombatSummaryInfoItem>());
		OpenPanel(missionSummaryPanel, true);
	}

    public void OpenMissionSummary(CombatStats combatStats, Inventory loot, IContainer<CombatSummaryInfoItem> infoItems, string bonusResources = null) {
        if (!GameManager.Instance.IsHudDisplayed) {
            return;
        }
        missionSummaryPanel.Initialize(combatStats, loot, bonusResources, infoItems);
        OpenPanel(missionSummaryPanel, true);
    }

    public void OpenSaveGame() {
        saveGamePanel.InitializeSave();
        OpenPanel(saveGamePanel, true);
    }

    public void OpenLoadGame() {
        saveGamePanel.InitializeLoad();
        OpenPanel(saveGamePanel, true);
    }

	public NotificationDisplayPanelScript DisplayNotification(Notification notification, bool pause) {
		notificationDisplayPanel.Initialize(notification);
		OpenPanel(notificationDisplayPanel, pause);
		return notificationDisplayPanel;
	}

    /// <summary>
    /// One-page index list, built on the first DisplayHelpIndex call and reused after that.
    /// </summary>
    List<HelpPage> indexHelpPage = null;

	public RandomEventPanelScript DisplayRandomEvent(Notification notification, RandomEvent randomEvent, bool pause, List<EventBranchChoice> options = null, Action<EventBranchChoice> callback = null) {
		randomEventPanel.Initialize(notification, randomEvent, options, callback);
		OpenPanel(randomEventPanel, pause);
		return randomEventPanel;
	}

	/// <summary>
	/// Help opens beside the tracked panel rather than through OpenPanel, so openPanel is
	/// unchanged. Time is paused only if it is running, and unpauseOnClose records whether this
	/// call did the pausing.
	/// </summary>
	public void DisplayHelp(HelpType help) {
		helpPanel.Initialize (help);
		helpPanel.Open();

		if (!GameManager.Instance.TimeManager.IsPaused) {
			GameManager.Instance.TimeManager.Pause(false);
			helpPanel.unpauseOnClose = true;
		}
		else {
			helpPanel.unpauseOnClose = false;
		}
	}

    /// <summary>
    /// Same pause handling as DisplayHelp, but showing the cached index page instead of one help
    /// type.
    /// </summary>
    public void DisplayHelpIndex() {
        if (indexHelpPage == null) {
            indexHelpPage = new List<HelpPage>();
            indexHelpPage.Add(new IndexPage());
        }

        helpPanel.Initialize("Help", indexHelpPage);
        helpPanel.Open();

        if (!GameManager.Instance.TimeManager.IsPaused) {
            GameManager.Instance.TimeManager.Pause(false);
            helpPanel.unpauseOnClose = true;
        }
        else {
            helpPanel.unpauseOnClose = false;
        }
    }

	/// <summary>
	/// Pauses by default, and hands the callback to the shared confirmation panel before opening
	/// it.
	/// </summary>
	public ConfirmationPanelScript DisplayConfirmationPanel(string title, string text, Action<bool> callback, bool pause = true) {
		confirmationPanel.Initialize(title, text, callback);
		OpenPanel(confirmationPanel, pause);
		return confirmationPanel;
	}

	/// <summary>
	/// openPanel is read again after Close; the controls help is scheduled with a count of 40 only
	/// if no panel is tracked by then and help is not showing.
	/// </summary>
	public void ClosePanel() {
		if (openPanel != null) {
			openPanel.Close();
		}

		if (openPanel == null && !IsHelpDisplayed) {
			GameState.Instance.tutorialManager.ShowHelpAfterCount(40, ConfigConstants.HelpIdControls);
		}
	}

    /// <summary>
    /// Calls Hide rather than Close on the tracked panel; this method itself does not change
    /// openPanel.
    /// </summary>
    public void HidePanel() {
        if (openPanel != null) {
            openPanel.Hide();
        }
    }

	/// <summary>
	/// Lists the eight base-mode buttons in display order and enables all of them; World appears
	/// here and Base does not.
	/// </summary>
	public void SetupBaseCommands() {
		var commands = new MyContainer<CommandButton> ();
		commands.Add (CommandButtons ["Mission"]);
		commands.Add (CommandButtons ["Inventory"]);
		commands.Add (CommandButtons ["Actions"]);
		commands.Add (CommandButtons ["Tasks"]);
		commands.Add (CommandButtons ["Build"]);
		commands.Add (CommandButtons ["Research"]);
		commands.Add (CommandButtons ["Craft"]);
        commands.Add(CommandButtons["World"]);

        // The container decides which buttons appear, and this set decides which of them are
        // enabled.
        var enabledCommands = new HashSet<CommandButton>();
        enabledCommands.Add(CommandButtons["Mission"]);
        enabledCommands.Add(CommandButtons["Inventory"]);
        enabledCommands.Add(CommandButtons["Actions"]);
        enabledCommands.Add(CommandButtons["Tasks"]);
        enabledCommands.Add(CommandButtons["Build"]);
        enabledCommands.Add(CommandButtons["Research"]);
        enabledCommands.Add(CommandButtons["Craft"]);
        enabledCommands.Add(CommandButtons["World"]);

        mainCommandPanel.Initialize (commands, enabledCommands);
		mainCommandPanel.Open ();
	}

	/// <summary>
	/// World mode shows only Inventory and Base, both enabled.
	/// </summary>
	public void SetupWorldCommands () {
		var commands = new MyContainer<CommandButton> ();
        commands.Add(CommandButtons["Inventory"]);
        commands.Add(CommandButtons["Base"]);

        var enabledCommands = new HashSet<CommandButton>();
        enabledCommands.Add(CommandButtons["Inventory"]);
        enabledCommands.Add(CommandButtons["Base"]);

		mainCommandPanel.Initialize (commands, enabledCommands);
		mainCommandPanel.Open ();
	}

	/// <summary>
	/// Both collections are empty, so the command bar opens with no buttons during combat.
	/// </summary>
	public void SetupCombatCommands() {
		var commands = new MyContainer<CommandButton> ();
        var enabledCommands = new HashSet<CommandButton>();

		mainCommandPanel.Initialize (commands, enabledCommands);
		mainCommandPanel.Open ();
	}

	/// <summary>
	/// Buttons are numbered from 1 in the order the abilities are enumerated; for example, three
	/// abilities get 1, 2 and 3. A null shouldEnable enables every button; otherwise it is asked
	/// once per ability.
	/// </summary>
	public void SetupAbilitiesCommands(Survivor survivor, IEnumerable<AbilityType> abilities, Func<AbilityType, bool> shouldEnable) {
		var survivorCommands = new MyContainer<CommandButton> ();
		var enabledCommands = new HashSet<CommandButton> ();
		int count = 1;
		foreach (AbilityType a in abilities) {
			// A fresh local for each iteration gives each click handler its own ability to select.
			AbilityType abilityCopy = a;
			var command = new AbilityCommandButton (a, count, () => { GameManager.Instance.SelectAbility(survivor, abilityCopy); });
			survivorCommands.Add (command);
			if (shouldEnable == null || shouldEnable(a)) {
				enabledCommands.Add (command);
			}
			++count;
		}

		mainCommandPanel.Initialize (survivorCommands, enabledCommands);
		mainCommandPanel.Open ();
	}

    /// <summary>
    /// Every button is enabled. A click selects the ability for each survivor, and the survivors
    /// sequence is enumerated at click time rather than now.
    /// </summary>
    public void SetupMultiSurvivorAbilities(IEnumerable<Survivor> survivors, IEnumerable<AbilityType> abilities) {
        var survivorCommands = new MyContainer<CommandButton>();
        var enabledCommands = new HashSet<CommandButton>();
        int count = 1;
        foreach (AbilityType a in abilities) {
            AbilityType abilityCopy = a;
            var command = new AbilityCommandButton(a, count, () => {
                foreach (var survivor in survivors) {
                    GameManager.Instance.SelectAbility(survivor, abilityCopy);
                }
            });
            survivorCommands.Add(command);
            enabledCommands.Add(command);
            ++count;
        }

        mainCommandPanel.Initialize(survivorCommands, enabledCommands);
        mainCommandPanel.Open();
    }

    /// <summary>
    /// The close branch goes through ClosePanel, which acts on the tracked openPanel; the open
    /// branch opens without pausing.
    /// </summary>
    public void TogglePanel (PanelBaseScript panel) {
		if (panel.IsOpen) {
			ClosePanel ();
		}
		else {
			OpenPanel (panel);
		}
	}

	/// <summary>
	/// Closes help only if it is open and leaves the tracked panel untouched.
	/// </summary>
	public void CloseHelp() {
		if (helpPanel.IsOpen) {
			helpPanel.Close();
		}
	}

	/// <summary>
	/// Maps the stored crafting priority entries to CraftingType objects in their stored order, and
	/// opens the panel directly so openPanel is unchanged.
	/// </summary>
	public CraftingPrioritiesPanelScript OpenCraftingPriorities() {
		craftingPrioritiesPanel.Initialize (new MyContainer<CraftingType>(GameState.Instance.craftingPriorities.Select(x => EntityTypeGetter<CraftingType>.GetEntityType(x))));
		craftingPrioritiesPanel.Open ();
		return craftingPrioritiesPanel;
	}

    /// <summary>
    /// Shows info for an ItemType, RegionObjectType or ResearchType and keeps a chain for going
    /// back, or for closing to where the chain began. The current info panel's values are captured
    /// first, because clearing BackAction on the new panel, which may be the same object, would
    /// otherwise erase them. Example: with the inventory open, opening item A sets A's onClose to
    /// reopen the inventory. Opening research R from A gives R that same onClose, plus a BackAction
    /// that reopens A and restores A's earlier back and close actions.
    /// </summary>
    public InfoPanelBaseUntyped OpenInfoPanel(IInfoPanelItem item, bool isBack = false) {
        var curInfo = openPanel as InfoPanelBaseUntyped;
        IInfoPanelItem prevItem = curInfo != null ? curInfo.DisplayedItem : null;
        Action prevBack = curInfo != null ? curInfo.BackAction : null;
        Action prevOnClose = curInfo != null ? curInfo.onClose : null;

        InfoPanelBaseUntyped panel = null;
        if (item is ItemType) {
            itemInfoPanel.Initialize(item as ItemType);
            panel = itemInfoPanel;
        }
        else if (item is RegionObjectType) {
            objectInfoPanel.Initialize(item as RegionObjectType);
            panel = objectInfoPanel;
        }
        else if (item is ResearchType) {
            researchInfoPanel.Initialize(item as ResearchType);
            panel = researchInfoPanel;
        }
        else {
            // Any other item type is logged and gives null; a null item throws at GetType.
            Debug.LogError("Can't handle info panel item type: " + item.GetType().ToString());
            return null;
        }
        // A hidden panel may still hold a back link; a fresh chain starts without it.
        panel.BackAction = null;

		// no other panels is open, open the info as the main one
		if (openPanel == null) {
			OpenPanel (panel);
			// When opened as the main panel, the info panel has nothing to return to on close.
			panel.onClose = null;
			return panel;
		}
        // try to remember the current panel when the info is opened
        else if (curInfo == null) {
            // unpauseOnClose is saved now because OpenPanel(currentPanel) without pause resets it
            // to false; the close action restores the saved value after reopening.
            PanelBaseScript currentPanel = openPanel;
            bool unpause = currentPanel.unpauseOnClose;
            panel.onClose = () => {
                OpenPanel(currentPanel);
                currentPanel.unpauseOnClose = unpause;
            };
            // The covered panel is hidden rather than closed, and then the info panel is opened.
            HidePanel();
            OpenPanel(panel);
            return panel;
        }
		// check if this is the back
        else {
            // if this is not a back of an info panel need to hook up the back action
            panel.onClose = prevOnClose;
            // The close action was just inherited, so closing anywhere in the chain returns to the
            // panel the first info covered. On a back step no BackAction is set here, because the
            // caller's back action restores the earlier one after this returns.
            if (!isBack) {
                panel.BackAction = () => {
                    // The recursive call finds this info panel open and takes the chain branch
                    // again; the next two lines then put back the back and close actions the
                    // earlier item had.
                    var newPanel = OpenInfoPanel(prevItem, true);
                    newPanel.BackAction = prevBack;
                    newPanel.onClose = prevOnClose;
                };
            }

            // this is actually a back of some other info panel
            if (curInfo == panel) {
                // The same panel object is already initialized with the new item, so Reopen is
                // used, since OpenPanel would first close it through ClosePanel.
                panel.Reopen();
                return panel;
            }

            HidePanel();
            OpenPanel(panel);
            return panel;
        }
    }

    public void OpenSurvivorCustomization(Survivor survivor) {
        survivorCustomizer.Initialize(survivor);
        OpenPanel(survivorCustomizer);
    }

    /// <summary>
    /// Closes the tracked panel first. Time is paused only when pause is asked for and time is
    /// running, and unpauseOnClose is true only in that case; for example, opening with pause true
    /// while already paused leaves it false.
    /// </summary>
    private void OpenPanel(PanelBaseScript panel, bool pause = false) {
		ClosePanel ();

		contextCommandsPanel.Close ();

		// openPanel is set before Open, so it already refers to this panel while Open runs.
		openPanel = panel;
		panel.Open();

        Debug.Log("Opened panel: " + panel.name);

		if (pause && !GameManager.Instance.TimeManager.IsPaused) {
			GameManager.Instance.TimeManager.Pause(false);
			panel.unpauseOnClose = true;
		}
		else {
            panel.unpauseOnClose = false;
		}
	}
}

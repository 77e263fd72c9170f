/*
 * Holds the whole running game's state as one lazily created, binary-serializable singleton. The
 * first read of Instance builds a fresh state: Initialize creates the saved managers, then
 * InitializeNonSerialized rebuilds the fields kept out of the save (action groups, blueprints,
 * research graph, task manager) and hooks events. Loading goes through Load, which installs an
 * already deserialized state without calling Initialize. InitAfterLoad then updates crafting
 * priorities for older saves, rebuilds the non-serialized parts and tells each manager the game
 * was loaded. CleanupBeforeLoad clears the instance so the next read starts over.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public partial class GameState
{
    public Dictionary<int, List<long>> survivorGroups = new Dictionary<int, List<long>>();
    public List<long> attributeChangedObjects = new List<long>();
    public List<float> recalcTaskTimes = new List<float>();

    public AllObjects allObjects;
    public RegionManager regions;
    public Inventory inventory;
    public Inventory productionInventory;
    public MyContainer<MyString> researchedTechnologies;

    public NotificationCenter notifications;
    public EventOrchestrator orchestrator;
    public TutorialManager tutorialManager;
    public EffectManager effectManager;
    public AchievementsManager achievementsManager;
    public GameDifficulty difficulty;
    public AwarenessManager awareness;

    public List<string> craftingPriorities;
    public CraftingManager craftingManager;

    static GameState _instance;

    /// <summary>
    /// Not marked NonSerialized, so id numbering carries on after a load instead of restarting at
    /// zero.
    /// </summary>
    long nextGenericId = 0;

    public bool tasksChanged;

    /* ----- Non serialized fields ------- */

    [NonSerialized]
    MyContainer<ActionGroup> _actionGroups;
    [NonSerialized]
    MyContainer<Blueprint> _blueprints;
    [NonSerialized]
    ResearchGraph _research;

    [NonSerialized]
    public TaskManager tasks;

    public static GameState Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameState();
                _instance.Initialize();
            }
            return _instance;
        }
    }

    public MyContainer<ActionGroup> ActionGroups
    {
        get { return this._actionGroups; }
        private set { this._actionGroups = value; }
    }

    public MyContainer<Blueprint> Blueprints
    {
        get { return this._blueprints; }
        private set { this._blueprints = value; }
    }

    public ResearchGraph Research
    {
        get { return this._research; }
    }

    public long NextId
    {
        get
        {
            // Post-increment hands out the current value before advancing: on a fresh state the
            // first read returns 0 and the second returns 1.
            return nextGenericId++;
        }
    }

    void Initialize()
    {
        nextGenericId = 0;
        regions = new RegionManager();
        inventory = new Inventory();
        productionInventory = new Inventory();
        researchedTechnologies = new MyContainer<MyString>();
        notifications = new NotificationCenter();
        orchestrator = new EventOrchestrator();
        tutorialManager = new TutorialManager();
        effectManager = new EffectManager();
        allObjects = new AllObjects();
        achievementsManager = new AchievementsManager();
        awareness = new AwarenessManager(0f);

        // OrderBy sorts each crafting type by ascending Priority and is stable, so types with
        // equal Priority keep their order from AllTypes.
        craftingPriorities = new List<string>(CraftingType.AllTypes.OrderBy(x => EntityTypeGetter<CraftingType>.GetEntityType(x).Priority));
        craftingManager = new CraftingManager();
        // Must come after the managers above, since it subscribes to inventory and initializes
        // craftingManager.
        InitializeNonSerialized();
    }

    private void InitializeNonSerialized()
    {
        this.ActionGroups = new MyContainer<ActionGroup>();
        this.FillContainer<ActionGroup, TaskGroupType>(this.ActionGroups, (id) => new ActionGroupTask(id), x => x.ActionButton == ConfigConstants.ValueAreaSelect);
        // The cancel group is added by hand after the groups built from TaskGroupType entities.
        this.ActionGroups.Add(new ActionGroupCancel());

        this.Blueprints = new MyContainer<Blueprint>();
        this.FillContainer<Blueprint, BlueprintType>(this.Blueprints, (id) => new Blueprint(id));

        InitializeResearchGraph();

        this.tasks = new TaskManager();

        this.tasks = new TaskManager();

        // Runs for new and loaded states alike; CleanupBeforeLoad removes this subscription again.
        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
        this.inventory.onItemCountChange += EventDispatch.TriggerInventoryChange;

        craftingManager.Initialize();
    }

    void InitializeResearchGraph()
    {
        var researches = new Dictionary<string, Research>();

        foreach (var researchType in EntityTypeGetter<ResearchType>.GetAllEntities())
        {
            // Keyed by Id, so if two research entities share an Id, only the last one reaches the
            // graph.
            researches[researchType.Id] = new Research(researchType.Id);
        }

        this._research = new ResearchGraph(researches.Values);
    }

    public void BeforeSave()
    {
    }

    public static void Load(GameState state)
    {
        // Replaces the singleton directly, so Initialize is skipped and the deserialized field
        // values are kept.
        GameState._instance = state;

        state.InitAfterLoad();
    }

    private void FillContainer<I, T>(MyContainer<I> container, Func<string, I> create)
        where I : IIdentifiable
        where T : TypeBase, IIdentifiable, new()
    {
        // Forwards with a null third argument for callers that give no filter.
        this.FillContainer<I, T>(container, create, null);
    }

    void InitAfterLoad()
    {
        // Only saves written by an older build are patched. Types gone from AllTypes are dropped,
        // and new types are appended in Priority order, so the player's existing order survives.
        // Example: saved [B, X, A], current types A, B, C by priority C < A < B gives [B, A], then
        // C is appended to give [B, A, C].
        if (GameManager.Instance.SaveGameVersion < ConfigUtils.VersionBuildNumber)
        {
            this.craftingPriorities.RemoveAll(x => !CraftingType.AllTypes.Contains(x));
            var crafts = CraftingType.AllTypes.OrderBy(x => EntityTypeGetter<CraftingType>.GetEntityType(x).Priority);

            foreach (var craft in crafts)
            {
                Debug.LogFormat("Checking crafting: " + craft);
                if (!this.craftingPriorities.Contains(craft))
                {
                    Debug.LogError("Adding crafting: " + craft);
                    this.craftingPriorities.Add(craft);
                }
            }
        }

        // Has to run before the OnGameLoaded calls, because tasks only exists after this rebuild.
        this.InitializeNonSerialized();
        this.allObjects.OnGameLoaded();
        this.regions.OnGameLoaded();
        this.tasks.OnGameLoaded();
        this.orchestrator.OnGameLoaded();
        this.effectManager.OnGameLoaded();
        this.achievementsManager.OnGameLoaded();
        this.awareness.OnGameLoaded();
        EventDispatch.TriggerAfterLoad();
    }

    void CleanupBeforeLoad()
    {
        // Unsubscribing stops the delegate from keeping this old state alive or firing again on a
        // later load.
        EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;
        GameState._instance = null;
    }
}

/*
 * Runs one play session as a scene-wide singleton: it wires up helper components, then either
 * loads a save or generates a new base region and world region with starting survivors and items.
 * Each frame, Update advances game time, runs the economy and task assignment, destroys queued
 * objects, autosaves and reads hotkeys, while a coroutine updates region objects in batches.
 * Defense and mission combats swap the shown region and hand control to a CombatManager until
 * EndCombat clears it. Region display, camera memory, save data and an idle-restart countdown in
 * ConfMode all go through the same displayedRegion and mainCamera fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set once by the first Awake; any later GameManager destroys its own GameObject so this stays
	/// the only instance.
	/// </summary>
	private static GameManager _instance;

	[SerializeField]
	private bool debug = true;

	[SerializeField]
	private bool autoLoad;

	[SerializeField]
	private bool showPositions;

	[SerializeField]
	private bool showGrid;

	[SerializeField]
	private bool unlockAllBuildings;

	[SerializeField]
	private bool unlockAllResearch;

	/// <summary>
	/// Enemy ids for the debug Tab-key defense combat in HandleSimulationKeys, passed as one enemy
	/// group.
	/// </summary>
	[SerializeField]
	private string[] attackingMonsters = new string[2] { "werewolf", "weakdemon" };

	[SerializeField]
	private GameObject canvas;

	[SerializeField]
	private GameObject[] enableOnStart = new GameObject[0];

	[SerializeField]
	public Material fogMaterial;

	[SerializeField]
	public Material fogMaskMaterial;

	[SerializeField]
	public Material fogMaskMaterialInverted;

	[SerializeField]
	public Material fogMaskClearMaterial;

	[SerializeField]
	public Material spriteHighlightMaterial;

	[SerializeField]
	public Sprite availabilityMarkerSprite;

	[SerializeField]
	private TargetSelectionManagerScript targetSelectionManagerScript;

	[SerializeField]
	private PanelManager panelManager;

	[SerializeField]
	public Image worldMapFrame;

	[SerializeField]
	public Texture2D cursorTexture;

	[SerializeField]
	public Texture2D autosaveImage;

	[SerializeField]
	public RenderTexture saveGameTexture;

	[SerializeField]
	public Camera screenshotCamera;

	[SerializeField]
	public MonoBehaviour[] disableInWorldMap;

	[SerializeField]
	public GameObject mapBorderPrefab;

	[SerializeField]
	private DebugConsole debugConsole;

	private CameraScript mainCamera;

	private RegionMapScript regionMapScript;

	private InputManagerScript inputManager;

	private TimeManagerScript timeManager;

	private SelectionManagerScript selectionManager;

	private FeedbackSpawner feedbackSpawner;

	private HoverPanel hoverPanel;

	private float nextAutosave;

	private Region displayedRegion;

	private bool gameOver;

	/// <summary>
	/// Objects queued by CleanObject and destroyed on the next Update that can take the lock; the
	/// list itself is the lock object.
	/// </summary>
	private List<UnityEngine.Object> objectsToClean = new List<UnityEngine.Object>();

	/// <summary>
	/// Counter behind NextIdStateless; it is not part of the saved game state.
	/// </summary>
	private long nextGenericIdStateless;

	private bool combatMode;

	private CombatManager combatManager;

	/// <summary>
	/// Only the base and world region ids are seeded here, so DisplayRegion remembers camera views
	/// for those two alone; a null entry means no view is stored yet.
	/// </summary>
	private Dictionary<string, MapPosition> cameraPositions;

	/// <summary>
	/// Paired with cameraPositions; NaN marks a zoom that has not been stored.
	/// </summary>
	private Dictionary<string, float> cameraZooms;

	/// <summary>
	/// LoadCombatMaps builds regions CombatMap1 up to CombatMap{combatMapsCount} from this count.
	/// </summary>
	public static int combatMapsCount = 10;

	private LineRenderer visibilityRenderer;

	private float inactiveTime;

	private Vector3 lastMouse = Vector3.zero;

	private bool warningMode;

	/// <summary>
	/// Static so it survives the scene reload in LoadInactiveGame; the reloaded scene then shows
	/// the restart prompt.
	/// </summary>
	private static bool inactiveMode;

	public Text inactiveText;

	public Button restartButton;

	private float inactiveNotificationtime;

	public event Action<RegionTile> tileRightClicked;

	public event Action<ICombatant> combatantRightClicked;

	public static GameManager Instance => _instance;

	public CameraScript MainCamera => mainCamera;

	public PanelManager PanelManager => panelManager;

	public BuildingPlacerScript BuildingPlacer { get; private set; }

	public ActionGroupAreaSelectorScript ActionAreaSelector { get; private set; }

	public RegionMapScript RegionMapScript => regionMapScript;

	public InputManagerScript InputManager => inputManager;

	public SelectionManagerScript SelectionManager => selectionManager;

	public static bool DEBUG => Instance.debug;

	public static bool SHOW_POSITIONS => Instance.showPositions;

	public static bool SHOW_GRID => Instance.showGrid;

	public static bool UNLOCK_ALL_BUILDINGS => Instance.unlockAllBuildings;

	public static bool UNLOCK_ALL_RESEARCH => Instance.unlockAllResearch;

	/// <summary>
	/// Post-increment hands out the current value and then advances it, so the first id is 0, then
	/// 1, and so on.
	/// </summary>
	public long NextIdStateless => nextGenericIdStateless++;

	/// <summary>
	/// True when Unity's time scale is zero or a combat is running; otherwise false. Update skips
	/// the economy simulation while this holds.
	/// </summary>
	public bool SimulationPaused
	{
		get
		{
			if (Time.timeScale != 0f)
			{
				return combatMode;
			}
			return true;
		}
	}

	public bool IsCombatMode => combatMode;

	public TimeManagerScript TimeManager => timeManager;

	public CombatManager CombatManager => combatManager;

	public Region DisplayedRegion => displayedRegion;

	public SpriteManagerScript SpriteManager { get; private set; }

	public SoundManagerScript SoundManager { get; private set; }

	public FeedbackSpawner FeedbackSpawner => feedbackSpawner;

	public HoverPanel HoverPanel => hoverPanel;

	public bool IsHudDisplayed => canvas.activeSelf;

	public int SaveGameVersion { get; private set; }

	/// <summary>
	/// The saved autosave setting is in minutes, converted here to seconds; a setting of "5" gives
	/// 300.
	/// </summary>
	private float AutosaveInterval => (float)(60 * int.Parse(SettingsPanelScript.SavedAutosaveSelection));

	private int StartingSurvivorsCount => int.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.StartingSurvivorsCount));

	private void Awake()
	{
		// A second GameManager in the scene removes itself and stops before touching any shared
		// state.
		if (_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		SetDefaultCursor();
		ResetSavedCameraPositions();
		// These flags are forced off whatever the inspector says; only debug comes from config,
		// and it defaults to false.
		autoLoad = false;
		debug = bool.Parse(ConfigUtils.GeneralConfig.GetValueOrDefault("config.debuginbuild", "false"));
		showPositions = false;
		showGrid = false;
		unlockAllBuildings = false;
		unlockAllResearch = false;
		Application.targetFrameRate = 60;
		Cursor.lockState = CursorLockMode.Confined;
		// Assigned before the helper components below are added, so any of them reading
		// GameManager.Instance in its own Awake sees this object.
		_instance = this;
		mainCamera = Camera.main.GetComponent<CameraScript>();
		// Clears a region map left from an earlier session and fires the cleanup event before the
		// new state is built.
		CleanupBeforeLoad();
		BuildingPlacer = new GameObject("BuildingPlacer").AddComponent<BuildingPlacerScript>();
		BuildingPlacer.transform.SetParent(base.transform);
		ActionAreaSelector = new GameObject("ActionAreaSelector").AddComponent<ActionGroupAreaSelectorScript>();
		ActionAreaSelector.transform.SetParent(base.transform);
		inputManager = new GameObject("InputManager").AddComponent<InputManagerScript>();
		inputManager.transform.SetParent(base.transform);
		selectionManager = new GameObject("SelectionManager").AddComponent<SelectionManagerScript>();
		selectionManager.transform.SetParent(base.transform);
		canvas.SetActive(value: true);
		GameObject[] startObjects = enableOnStart;
		foreach (GameObject startObject in startObjects)
		{
			startObject.SetActive(value: true);
		}
		// These managers are found in the scene rather than created, so they must exist before
		// this Awake runs.
		timeManager = UnityEngine.Object.FindObjectOfType<TimeManagerScript>();
		SpriteManager = UnityEngine.Object.FindObjectOfType<SpriteManagerScript>();
		SoundManager = UnityEngine.Object.FindObjectOfType<SoundManagerScript>();
		feedbackSpawner = UnityEngine.Object.FindObjectOfType<FeedbackSpawner>();
		hoverPanel = UnityEngine.Object.FindObjectOfType<HoverPanel>();
		SoundManager.StopMusic();
		// Unsubscribed in OnDestroy so the static event does not keep calling a destroyed manager.
		EventDispatch.onRegionChanged += RegionChanged;
	}

	private void Start()
	{
		// Starts the autosave countdown from the saved setting.
		AutosaveChanged();
		// With autoLoad on and no save chosen in the menu, the most recent save is loaded instead
		// of a new game.
		if (MainMenuScript.loadGame == null && autoLoad && SaveGameSlot.HasSaveGame())
		{
			MainMenuScript.loadGame = SaveGameSlot.LastSave;
		}
		// A loaded game skips all world generation below; LoadGame and LoadSaveData rebuild the
		// state instead.
		if (MainMenuScript.loadGame != null)
		{
			LoadGame(MainMenuScript.loadGame);
			StartCoroutine(ActivateGameMusicAtStart());
			return;
		}
		GameState.Instance.difficulty = MainMenuScript.DifficultyLevel;
		AnalyticsManager.Instance.LogNewGame();
		timeManager.Reset();
		SetRandomSeed();
		SetTutorials();
		LoadCombatMaps();
		// Generation repeats until the base region's passable tiles form one connected graph and
		// the region meets the generator minimums.
		ConnectivityTester tester = null;
		MapPosition regionSize = ConfigUtils.GetRegionSize(ConfigConstants.BaseRegionSize);
		bool success = false;
		while (!success)
		{
			GameState.Instance.regions.BaseRegion = RegionGenerator.CreateEmptyRegion(RegionManager.BaseRegionId, regionSize.x, regionSize.y);
			Region baseRegion = GameState.Instance.regions.BaseRegion;
			RegionGenerator.GenerateTerrainAutomata(baseRegion, "TerrainGenerator");
			RegionGenerator.GenerateObjectsFromClusters(baseRegion, "Generator");
			RegionGenerator.GenerateObjectsAutomata(baseRegion, "Generator");
			RegionGenerator.GenerateObjects(baseRegion, "base");
			tester = new ConnectivityTester(baseRegion);
			success = tester.IsGraphConnectedWithout(new List<RegionTile>()) && RegionGenerator.ValidateMinimums(baseRegion, "Generator");
			if (!success)
			{
				// Doubles the Unity random seed before the next attempt, so each retry gives a
				// different layout while staying reproducible from the starting seed.
				UnityEngine.Random.seed *= 2;
			}
		}
		// Survivor and task changes only set a flag; the actual reassignment runs once per frame
		// in Update.
		GameState.Instance.regions.BaseRegion.survivors.onChanged += TasksChanged;
		GameState.Instance.tasks.onChanged += TasksChanged;
		// Puts the hellgate on the square ring at Chebyshev distance hellgateDistance from the
		// base, walking clockwise from (1-d, d) by a random number of steps. The ring holds 8d
		// tiles and steps stays below 8d, so the walk never passes its start; with d = 2 and 3
		// steps the walk goes (-1,2), (0,2), (1,2), (2,2).
		int hellgateDistance = ConfigUtils.HellgateDistance;
		int steps = UnityEngine.Random.Range(0, hellgateDistance * 2 * 4);
		int hellgateX = 1 - hellgateDistance;
		int hellgateY = hellgateDistance;
		for (int step = 0; step < steps; step++)
		{
			if (hellgateX == -hellgateDistance)
			{
				hellgateY++;
			}
			else if (hellgateY == -hellgateDistance)
			{
				hellgateX--;
			}
			else if (hellgateX == hellgateDistance)
			{
				hellgateY--;
			}
			else
			{
				hellgateX++;
			}
		}
		UnityEngine.Debug.Log($"Hellgate: {hellgateX},{hellgateY}");
		MapPosition worldRegionSize = ConfigUtils.GetRegionSize(ConfigConstants.WorldRegionSize);
		GameState.Instance.regions.WorldRegion = RegionGenerator.CreateEmptyRegion(RegionManager.WorldRegionId, worldRegionSize.x, worldRegionSize.y, generateFog: false, "worldmap_bg");
		Region worldRegion = GameState.Instance.regions.WorldRegion;
		// The base object sits in the world region's centre, and the hellgate offset is added to
		// that centre.
		MapPosition pos = MapPosition.Position(worldRegionSize.x / 2, worldRegionSize.y / 2);
		worldRegion.objects.AddRegionGenerationObject(EntityTypeGetter<RegionObjectType>.GetEntityType(ConfigConstants.BaseObjectId), pos);
		worldRegion.objects.AddRegionGenerationObject(EntityTypeGetter<RegionObjectType>.GetEntityType("hellgate"), MapPosition.Position(pos.x + hellgateX, pos.y + hellgateY));
		worldRegion.GetTile(pos).Scout(ConfigUtils.InitialScoutDistance);
		RegionGenerator.GenerateObjects(worldRegion, "world");
		int centerY = regionSize.y / 2;
		int centerX = regionSize.x / 2;
		// Survivor i starts two columns right of centre on the centre row, moving down the y axis
		// until it finds a passable tile; with three survivors and centre (20,20) the columns are
		// 20, 22 and 24.
		Vector3[] survivorPositions = new Vector3[StartingSurvivorsCount];
		for (int i = 0; i < StartingSurvivorsCount; i++)
		{
			MapPosition mapPosition = MapPosition.Position(centerX + i * 2, centerY);
			while (!GameState.Instance.regions.BaseRegion.GetTile(mapPosition).IsPassable)
			{
				mapPosition = MapPosition.Position(mapPosition.x, mapPosition.y + 1);
			}
			survivorPositions[i] = RegionMapScript.ToWorldPosition(mapPosition);
		}
		foreach (Survivor survivor in Survivor.CreateStartingSurvivors(survivorPositions))
		{
			GameState.Instance.regions.BaseRegion.survivors.AddSurvivor(survivor);
		}
		DisplayRegion(GameState.Instance.regions.BaseRegion);
		PanelManager.SetupPanels();
		BuildingPlacer.StopPlacement();
		mainCamera.Reposition(centerX, centerY, slide: false);
		// Debug builds get 1000 of every item type; normal games get the configured start items
		// plus the full costs of each blueprint listed in the start-build setting.
		if (DEBUG)
		{
			foreach (string itemType in ItemType.AllTypes)
			{
				GameState.Instance.inventory.AddItems(itemType, 1000L);
			}
		}
		else
		{
			Dictionary<string, int> startItems = ConfigUtils.ParseDictionary<int>(ConfigUtils.GeneralConfig.GetConfig(ConfigConstants.GeneralConfigRoot), ConfigConstants.StartItems);
			foreach (KeyValuePair<string, int> startItem in startItems)
			{
				GameState.Instance.inventory.AddItems(startItem.Key, startItem.Value);
			}
			string startBuildResources = ConfigUtils.GeneralConfig.GetValue(ConfigConstants.PathStartBuildResources);
			char[] separator = new char[1] { ',' };
			// The start-build setting is a comma-separated list of blueprint ids, and each id's
			// costs are added as inventory.
			string[] blueprintIds = startBuildResources.Split(separator);
			foreach (string id in blueprintIds)
			{
				GameState.Instance.inventory.AddItems(EntityTypeGetter<BlueprintType>.GetEntityType(id).Costs);
			}
		}
		// Region-object updates run in this coroutine, spread over frames, rather than in Update.
		StartCoroutine(SimulateRegionObjects());
		NotificationCenter.InfoLog(string.Format(TextConstants.GameStartLog, ConfigUtils.VersionNumber));
		NotificationCenter.InfoLog("Game Started");
		StartCoroutine(ActivateGameMusicAtStart());
		if (GameState.Instance.regions.BasePaths == null)
		{
			UnityEngine.Debug.LogError("Paths is null");
		}
		else
		{
			// The base region's path calculations are routed to the shared BasePaths object from
			// the game state.
			GameState.Instance.regions.BaseRegion.pathCalculatorOverride = () => GameState.Instance.regions.BasePaths;
		}
	}

	private IEnumerator ActivateGameMusicAtStart()
	{
		// Waits one frame so that a combat started during load is already flagged before choosing
		// game music.
		yield return null;
		if (!IsCombatMode)
		{
			SoundManager.ActivateGameMusic();
		}
	}

	private void Update()
	{
		// TryEnter lets the frame skip cleanup instead of blocking when CleanObject holds the
		// lock; the queued objects are destroyed on a later frame.
		if (Monitor.TryEnter(objectsToClean))
		{
			foreach (UnityEngine.Object item in objectsToClean)
			{
				UnityEngine.Object.Destroy(item);
			}
			objectsToClean.Clear();
			Monitor.Exit(objectsToClean);
		}
		// The gameOver flag makes sure GameOver runs once, even though the survivor list stays
		// empty on later frames.
		if (GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.IsEmpty() && !gameOver)
		{
			GameOver();
		}
		if (!SimulationPaused)
		{
			// One simulated delta drives the clock, the orchestrator and the economy in the same
			// order every frame.
			float gameTime = TimeManagerScript.SimulationDeltaTime;
			timeManager.Advance(gameTime);
			GameState.Instance.orchestrator.Orchestrate(gameTime);
			SimulateEconomy(gameTime);
			// Attribute changes gathered during the frame are applied once per object here, after
			// the simulation step; uids whose objects no longer exist are skipped.
			if (GameState.Instance.attributeChangedObjects.Count > 0)
			{
				foreach (long objectUid in GameState.Instance.attributeChangedObjects)
				{
					RegionObject regionObject = GameState.Instance.allObjects.GetRegionObject(objectUid);
					if (regionObject != null)
					{
						regionObject.DelayedOnAttributesChanged();
					}
				}
				GameState.Instance.attributeChangedObjects.Clear();
			}
			// recalcTaskTimes is kept in descending order by SetRecalcTasksEvent, so the earliest
			// time is last. Entries are removed from the end while they are due; with [30, 12, 5]
			// at game time 15, 5 and 12 trigger TasksChanged and 30 stays.
			if (GameState.Instance.recalcTaskTimes.Count > 0)
			{
				for (int i = GameState.Instance.recalcTaskTimes.Count - 1; i >= 0; i--)
				{
					float recalcTime = GameState.Instance.recalcTaskTimes[i];
					if (recalcTime > TimeManager.GameTime)
					{
						break;
					}
					GameState.Instance.recalcTaskTimes.RemoveAt(GameState.Instance.recalcTaskTimes.Count - 1);
					TasksChanged();
				}
			}
			// The flag is cleared before reassignment, so changes raised during assignment are
			// handled on the next frame.
			if (GameState.Instance.tasksChanged)
			{
				GameState.Instance.tasksChanged = false;
				GameState.Instance.tasks.AssignGenericTasks();
				GameState.Instance.tasks.AssignBuildTasks();
			}
		}
		if (!combatMode)
		{
			HandleSimulationKeys();
			// The countdown uses unscaled time and stops while the clock is paused or during
			// combat. A value of zero or less, such as from a zero interval setting, turns
			// autosave off because it is only counted down while positive.
			if (!TimeManager.IsPaused && nextAutosave > 0f)
			{
				nextAutosave -= Time.unscaledDeltaTime;
				if (nextAutosave <= 0f)
				{
					nextAutosave = AutosaveInterval;
					Instance.AutoSave();
				}
			}
		}
		HandleGlobalKeys();
		if (ConfigUtils.ConfMode) CheckInactive();
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		Cursor.lockState = CursorLockMode.Confined;
	}

	private void OnLevelWasLoaded(int level)
	{
		UnityEngine.Debug.Log("Level loaded: " + SceneManager.GetActiveScene().name);
	}

	private void OnDestroy()
	{
		EventDispatch.onRegionChanged -= RegionChanged;
	}

	public void SetDefaultCursor()
	{
		Cursor.SetCursor(cursorTexture, new Vector2(15f, 15f), CursorMode.Auto);
	}

	public void TileRightClicked(RegionTile tile)
	{
		if (this.tileRightClicked != null)
		{
			this.tileRightClicked(tile);
		}
	}

	public void CombatantRightClicked(ICombatant combatant)
	{
		if (this.combatantRightClicked != null)
		{
			this.combatantRightClicked(combatant);
		}
	}

	/// <summary>
	/// Picks a spot near the region edge for a group of enemies, then gathers amount passable tiles
	/// around it. Up to 1000 random spots are tried to keep every earlier spot at least minDistance
	/// away; if none qualifies, the last spot tried is used anyway.
	/// </summary>
	private List<MapPosition> GetDefenseEntryPositions(Region region, int amount, List<MapPosition> prevPositions, float minDistance)
	{
		int x = 0;
		int y = 0;
		bool found = false;
		for (int i = 0; i < 1000 && !found; i++)
		{
			// The margin of 1 to 4 tiles sets which inner ring the spot lies on; half the time it
			// is on a top or bottom row, otherwise on a left or right column.
			int margin = UnityEngine.Random.Range(1, 5);
			if (UnityEngine.Random.value < 0.5f)
			{
				x = UnityEngine.Random.Range(margin, region.SizeX - margin);
				// The random 0 or 1 picks the near or far edge: with SizeY = 40 and margin 3, y is
				// either 3 or 36.
				y = margin + UnityEngine.Random.Range(0, 2) * (region.SizeY - 1 - 2 * margin);
			}
			else
			{
				x = margin + UnityEngine.Random.Range(0, 2) * (region.SizeX - 1 - 2 * margin);
				y = UnityEngine.Random.Range(margin, region.SizeY - margin);
			}
			found = true;
			foreach (MapPosition prevPosition in prevPositions)
			{
				// The distance helper's result is compared with minDistance times 100, so both
				// sides are on the same multiplied scale.
				if (Utils.GetDistanceMultiplied(prevPosition, MapPosition.Position(x, y)) < minDistance * 100f)
				{
					found = false;
				}
			}
		}
		return GetEmptyPositionsAroundLocation(region, MapPosition.Position(x, y), amount);
	}

	/// <summary>
	/// Scans square rings of growing radius around location, visiting only each ring's border
	/// cells, and keeps in-bounds passable tiles until amount are found. After each hit, the next 1
	/// to 4 border cells are skipped, whatever they hold, so the tiles come out spread apart. An
	/// amount of zero returns an empty list.
	/// </summary>
	private List<MapPosition> GetEmptyPositionsAroundLocation(Region region, MapPosition location, int amount)
	{
		List<MapPosition> list = new List<MapPosition>();
		int radius = 0;
		int found = 0;
		int separation = 0;
		while (found < amount)
		{
			for (int i = -radius; i <= radius && found < amount; i++)
			{
				for (int j = -radius; j <= radius && found < amount; j++)
				{
					// Interior cells were already visited on smaller rings, so only cells on the
					// current ring's edge are checked.
					if (i != radius && i != -radius && j != radius && j != -radius)
					{
						continue;
					}
					if (separation > 0)
					{
						separation--;
						UnityEngine.Debug.LogFormat("Skipping random separation {0},{1}. Remaining: {2}", i, j, separation);
						continue;
					}
					MapPosition mapPosition = MapPosition.Position(i + location.x, j + location.y);
					if (region.IsInBounds(mapPosition) && region.GetTile(mapPosition).IsPassable)
					{
						list.Add(mapPosition);
						separation = UnityEngine.Random.Range(1, 5);
						found++;
						UnityEngine.Debug.Log("Created: " + mapPosition + ", new separation: " + separation);
					}
				}
			}
			radius++;
		}
		return list;
	}

	/// <summary>
	/// Adds a new random survivor at the passable tile closest to the region's centre before the
	/// defense starts, and passes a summary line about the rescue to the win screen.
	/// </summary>
	public void InitiateDefenseRescueCombat(Region region, List<IEnumerable<string>> enemyIdGroups)
	{
		Survivor survivor = SurvivorManager.CreateRandomBaseSurvivor();
		survivor.SetPosition(region.GetClosestPassableTile(MapPosition.Position(region.SizeX / 2, region.SizeY / 2)));
		region.survivors.AddSurvivor(survivor);
		MyContainer<CombatSummaryInfoItem> myContainer = new MyContainer<CombatSummaryInfoItem>();
		myContainer.Add(new CombatSummaryInfoItem("info_survivorrescued", string.Empty, $"{survivor.Name} has joined your colony"));
		InitiateDefenseCombat(region, enemyIdGroups, myContainer);
	}

	/// <summary>
	/// Turns lists of enemy ids into combatant groups keyed 0, 1, 2 in input order, giving each
	/// group entry tiles away from earlier groups. Null or empty ids are left out of both the count
	/// and the creation loop, so index stays aligned with entryPositions.
	/// </summary>
	public void InitiateDefenseCombat(Region region, List<IEnumerable<string>> enemyIdGroups, IContainer<CombatSummaryInfoItem> infoItems = null)
	{
		Dictionary<int, List<ICombatant>> enemyGroups = new Dictionary<int, List<ICombatant>>();
		int groupIndex = 0;
		List<MapPosition> usedPositions = new List<MapPosition>();
		foreach (IEnumerable<string> enemyIdGroup in enemyIdGroups)
		{
			int enemyCount = 0;
			foreach (string enemyId in enemyIdGroup)
			{
				if (!string.IsNullOrEmpty(enemyId))
				{
					enemyCount++;
				}
			}
			// Each group's positions go into usedPositions so later groups keep their distance
			// from all tiles already handed out.
			List<MapPosition> entryPositions = GetDefenseEntryPositions(region, enemyCount, usedPositions, 10f);
			usedPositions.AddRange(entryPositions);
			List<ICombatant> groupCombatants = new List<ICombatant>();
			int index = 0;
			foreach (string enemyId in enemyIdGroup)
			{
				if (string.IsNullOrEmpty(enemyId))
				{
					continue;
				}
				Enemy enemy = new Enemy(enemyId, RegionMapScript.ToWorldPosition(entryPositions[index]));
				groupCombatants.Add(enemy);
				index++;
			}
			enemyGroups[groupIndex] = groupCombatants;
			groupIndex++;
		}
		InitiateDefenseCombat(region, enemyGroups, infoItems);
	}

	/// <summary>
	/// Only one combat can run at a time; a second call logs an error and leaves the running combat
	/// alone.
	/// </summary>
	public void InitiateDefenseCombat(Region region, Dictionary<int, List<ICombatant>> enemyCombatantGroups, IContainer<CombatSummaryInfoItem> infoItems = null)
	{
		if (combatManager != null)
		{
			UnityEngine.Debug.LogError("Trying to initiate combat when one already active");
			return;
		}
		// The fight happens in the region it targets, so the view switches there first.
		if (displayedRegion != region)
		{
			DisplayRegion(region);
		}
		CloseInteractions();
		PanelManager.SetupCombatCommands();
		combatMode = true;
		region.survivors.PrepareForCombat();
		// All survivors present in the region become the allied side.
		List<ICombatant> alliedCombatants = region.survivors.AllSurvivors.Cast<ICombatant>().ToList();
		// On a win the loot goes to the colony inventory, the summary opens and tasks are
		// recalculated; losing a defense ends the whole game.
		Action<CombatManager> combatEndedInternal = delegate(CombatManager cm)
		{
			AnalyticsManager.Instance.LogMissionEvent("Defense", cm.DidWin ? "Won" : "Lost");
			if (cm.DidWin)
			{
				GameState.Instance.achievementsManager.AddAchievementProgress(AchievementsManager.AchievementIdDefend, 1f);
				GameState.Instance.inventory.AddItems(cm.Loot);
				PanelManager.OpenMissionSummary(cm.CombatStats, cm.Loot, infoItems ?? new MyContainer<CombatSummaryInfoItem>());
				TasksChanged();
			}
			else
			{
				GameOver();
			}
		};
		AnalyticsManager.Instance.LogMissionEvent("Defense", "Started");
		combatManager = new GameObject("CombatManager").AddComponent<CombatManager>();
		combatManager.InitializeCombat(region, alliedCombatants, enemyCombatantGroups, combatEndedInternal);
	}

	/// <summary>
	/// Moves the taskforce members into the combat map region at the map's player positions,
	/// fights, then returns survivors to the taskforce at their former positions and shows the
	/// previous region again.
	/// </summary>
	public void InitiateMissionCombat(Taskforce taskforce, IEnumerable<IEnumerable<string>> enemyGroups, string combatMapId, Action<CombatManager> combatEndedInternal)
	{
		// The saved flag limits this to one autosave per taskforce, made before the combat check
		// so even a refused start is preceded by a save.
		if (!taskforce.saved)
		{
			taskforce.saved = true;
			AutoSave();
		}
		if (combatManager != null)
		{
			UnityEngine.Debug.LogError("Trying to initiate combat when one already active");
			return;
		}
		// Stored before DisplayRegion changes displayedRegion, so the end callback can return to
		// this view.
		Region prevRegion = displayedRegion;
		Region region = GameState.Instance.regions.GetRegion(combatMapId);
		MapParser mapParser = MapParser.GetInstance(combatMapId);
		if (displayedRegion != region)
		{
			DisplayRegion(region);
		}
		// Original positions are keyed by survivor so they can be restored after combat, even for
		// members who were not in the same order.
		Dictionary<Survivor, MapPosition> origPositions = new Dictionary<Survivor, MapPosition>();
		int index = 0;
		MapPosition[] playerPositions = mapParser.GetPlayerPositions(taskforce.Members.Count());
		foreach (Survivor member in taskforce.Members)
		{
			region.survivors.AddSurvivor(member);
			origPositions[member] = member.MapPosition;
			member.SetPosition(playerPositions[index++]);
		}
		// Members now belong to the combat region's survivor list until the end callback hands
		// them back.
		taskforce.ClearMembers();
		region.survivors.PrepareForCombat();
		List<ICombatant> alliedCombatants = region.survivors.AllSurvivors.Cast<ICombatant>().ToList();
		Dictionary<int, List<ICombatant>> enemyCombatantGroups = CreateEnemies(mapParser, enemyGroups);
		Action<CombatManager> combatEndedInternal2 = delegate(CombatManager cm)
		{
			if (cm.DidWin)
			{
				taskforce.Inventory.AddItems(cm.Loot);
			}
			// Every survivor left in the combat region rejoins the taskforce, so the region is
			// emptied and its blood cleared for the next use of the same map.
			foreach (Survivor allSurvivor in region.survivors.AllSurvivors)
			{
				taskforce.AddMember(allSurvivor);
			}
			region.survivors.ClearSurvivors();
			region.ClearBlood();
			foreach (Survivor member2 in taskforce.Members)
			{
				member2.SetPosition(origPositions[member2]);
			}
			// The previous view is restored before the caller's callback runs, so the callback
			// sees the original region displayed.
			DisplayRegion(prevRegion);
			combatEndedInternal(cm);
		};
		CloseInteractions();
		PanelManager.SetupCombatCommands();
		combatMode = true;
		combatManager = new GameObject("CombatManager").AddComponent<CombatManager>();
		combatManager.InitializeCombat(region, alliedCombatants, enemyCombatantGroups, combatEndedInternal2, enemiesIdle: true, fogOfWar: true, taskforce);
	}

	/// <summary>
	/// Expects a running combat, since it reads combatManager.gameObject; it destroys the manager,
	/// leaves combat mode and restores the command bar for the region now shown.
	/// </summary>
	public void EndCombat()
	{
		UnityEngine.Object.Destroy(combatManager.gameObject);
		combatManager = null;
		combatMode = false;
		SelectionManager.SelectTile(null);
		SetupMainCommands();
		Resources.UnloadUnusedAssets();
	}

	public ItemSelectPanelScript EquipItemInSlot(Survivor survivor, EquipmentSlotType slotType, bool pause = false)
	{
		return PanelManager.OpenItemSelect(GameState.Instance.inventory, delegate(ItemType item)
		{
			survivor.EquipItem(slotType, item);
		}, (ItemType item) => item.EquipableInSlots.Contains(slotType.Id), "Select " + slotType.Name, pause);
	}

	public void SetTaskPriorities(Survivor survivor)
	{
		PanelManager.OpenTaskPriorityPanel(survivor);
	}

	public void SelectSurvivorsForTaskforce(Region origin, float distance, Action<List<Survivor>> callback)
	{
		PanelManager.OpenMissionLaunch(origin.survivors, distance, delegate(List<Survivor> items)
		{
			callback(items);
		}, (Survivor item) => true, "Team Selection");
	}

	public void ToggleWorldView()
	{
		CloseInteractions();
		if (displayedRegion == GameState.Instance.regions.BaseRegion)
		{
			DisplayWorld();
		}
		else
		{
			DisplayBase();
		}
	}

	/// <summary>
	/// DisplayRegion resets the zoom cap to 4, so the world map's cap of 6 is set afterwards, and
	/// the current zoom is clamped into the new range.
	/// </summary>
	public void DisplayWorld()
	{
		DisplayRegion(GameState.Instance.regions.WorldRegion);
		SetupMainCommands();
		worldMapFrame.gameObject.SetActive(true);
		mainCamera.maxZoom = new Vector2(6f, mainCamera.maxZoom.y);
		mainCamera.SetZoom(Mathf.Clamp(mainCamera.CurrentZoom, mainCamera.maxZoom.x, mainCamera.maxZoom.y));
		GameState.Instance.tutorialManager.ShowHelpIfUnseen(ConfigConstants.HelpIdWorldMap);
	}

	public void DisplayBase()
	{
		DisplayRegion(GameState.Instance.regions.BaseRegion);
		SetupMainCommands();
	}

	/// <summary>
	/// Rebuilds the whole map view for a region: stores the camera view of the region being left,
	/// replaces the region map object, then restores a stored view or picks a default focus.
	/// Calling it again with the same region, as the grid and position toggles do, redraws the map.
	/// </summary>
	public void DisplayRegion(Region region)
	{
		// Only regions seeded in cameraPositions are remembered, so combat maps always open with
		// the default camera focus.
		if (displayedRegion != null && cameraPositions.ContainsKey(displayedRegion.Id))
		{
			cameraPositions[displayedRegion.Id] = mainCamera.CurrentPosition;
			cameraZooms[displayedRegion.Id] = mainCamera.CurrentZoom;
		}
		worldMapFrame.gameObject.SetActive(value: false);
		mainCamera.maxZoom = new Vector2(4f, mainCamera.maxZoom.y);
		displayedRegion = region;
		if (regionMapScript != null)
		{
			UnityEngine.Object.Destroy(regionMapScript.gameObject);
		}
		regionMapScript = RegionMapScript.Create(displayedRegion);
		regionMapScript.Initialize(displayedRegion);
		PanelManager.DisplaySurvivorHud(region.survivors, (Survivor item) => true);
		mainCamera.ResetZoom();
		// Fallback order: stored view, then the base's tile on the world map, then the first
		// survivor in the region; with none of these the camera stays where it is.
		if (cameraPositions.ContainsKey(region.Id) && cameraPositions[region.Id] != null)
		{
			mainCamera.Reposition(cameraPositions[region.Id]);
			mainCamera.SetZoom(cameraZooms[region.Id]);
		}
		else if (region == GameState.Instance.regions.WorldRegion)
		{
			mainCamera.Reposition(Utils.BasePosition);
		}
		else if (region.survivors.Count > 0)
		{
			mainCamera.Reposition(region.survivors.AllSurvivors.First().MapPosition);
		}
		AnalyticsManager.Instance.LogScreen(region.Id);
		feedbackSpawner.ClearFeedback();
		Resources.UnloadUnusedAssets();
		// Fires onRegionChanged, which also runs RegionChanged here to turn world-map-only
		// behaviours on or off.
		EventDispatch.TriggerRegionChanged(region);
	}

	public void TasksChanged()
	{
		// Only flags the change; Update reassigns tasks at most once per frame.
		GameState.Instance.tasksChanged = true;
	}

	public void ObjectAttributeChanged(RegionObject obj)
	{
		// Queued by uid and applied in Update after the simulation step, so repeated changes in a
		// frame are handled in one pass.
		GameState.Instance.attributeChangedObjects.Add(obj.Uid);
	}

	public void ToggleGridDispay()
	{
		showGrid = !showGrid;
		DisplayRegion(displayedRegion);
	}

	public void TogglePositionsDispay()
	{
		showPositions = !showPositions;
		DisplayRegion(displayedRegion);
	}

	public void SpawnNewSurvivor(MapPosition survivorPosition, string survivorTypeId)
	{
		if (IsCombatMode)
		{
			UnityEngine.Debug.Log("Not implemented spawning survivors during combat");
		}
		else
		{
			displayedRegion.survivors.AddSurvivor(Survivor.CreateRegularSurvivor(RegionMapScript.ToWorldPosition(survivorPosition), survivorTypeId));
		}
	}

	public void SpawnNewPresetSurvivor(MapPosition survivorPosition, string presetId)
	{
		if (IsCombatMode)
		{
			UnityEngine.Debug.Log("Not implemented spawning survivors during combat");
			return;
		}
		Survivor survivor = Survivor.CreatePresetSurvivor(RegionMapScript.ToWorldPosition(survivorPosition), presetId);
		if (survivor != null)
		{
			displayedRegion.survivors.AddSurvivor(survivor);
		}
	}

	/// <summary>
	/// Outside combat a single spawned enemy starts a defense combat in the shown region as its own
	/// group; during combat it joins the running fight under groupNumber.
	/// </summary>
	public void SpawnNewEnemy(MapPosition enemyPosition, string enemyId, int groupNumber)
	{
		Enemy enemy = new Enemy(enemyId, RegionMapScript.ToWorldPosition(enemyPosition));
		if (!IsCombatMode)
		{
			List<ICombatant> value = new List<ICombatant> { enemy };
			Dictionary<int, List<ICombatant>> enemyCombatantGroups = new Dictionary<int, List<ICombatant>> { 
			{
				groupNumber,
				value
			} };
			InitiateDefenseCombat(displayedRegion, enemyCombatantGroups);
		}
		else
		{
			combatManager.AddEnemy(groupNumber, enemy);
		}
	}

	public void ToggleHud()
	{
		canvas.gameObject.SetActive(!canvas.gameObject.activeSelf);
	}

	public void SelectAbility(Survivor survivor, AbilityType ability)
	{
		// When targeting ends, range overrides on all selected survivors are cleared first; a null
		// target cancels, so the ability neither plays its sound nor starts.
		ability.SelectAbilityTarget(targetSelectionManagerScript, displayedRegion, delegate(object target)
		{
			foreach (ICombatant selectedCombatant in SelectionManager.SelectedCombatants)
			{
				if (selectedCombatant is Survivor)
				{
					CombatantScript survivorScript = RegionMapScript.GetSurvivorScript((selectedCombatant as Survivor).Uid);
					survivorScript.ClearRangeOverride();
				}
			}
			if (target != null)
			{
				SoundManager.PlayInteractionClip(ability.CommandSound);
				ability.InitiateAbility(survivor, target);
			}
		});
	}

	/// <summary>
	/// Writes to the next autosave slot with autosaveImage as its picture.
	/// </summary>
	public void AutoSave()
	{
		SaveGameSlot.GetNextAutosaveSlot().SaveToFile(autosaveImage);
	}

	/// <summary>
	/// May be called from any thread; the object is only destroyed later on the main thread in
	/// Update.
	/// </summary>
	public void CleanObject(UnityEngine.Object obj)
	{
		Monitor.Enter(objectsToClean);
		objectsToClean.Add(obj);
		Monitor.Exit(objectsToClean);
	}

	public void BackToTitle()
	{
		// The next game starts unpaused, and no Update runs on the cleared game state before the
		// scene changes.
		Time.timeScale = 1f;
		enabled = false;
		CleanupBeforeLoad();
		SceneManager.LoadScene("MainMenuScene");
	}

	/// <summary>
	/// The region map is destroyed and coroutines stopped only when a map exists, so on the first
	/// Awake this just fires the cleanup event.
	/// </summary>
	private void CleanupBeforeLoad()
	{
		if (regionMapScript != null)
		{
			UnityEngine.Object.Destroy(regionMapScript.gameObject);
			StopAllCoroutines();
		}
		EventDispatch.TriggerCleanupBeforeLoad();
	}

	/// <summary>
	/// Closes open panels, building placement, area selection and tile selection so no interaction
	/// carries into a new view or mode.
	/// </summary>
	private void CloseInteractions()
	{
		PanelManager.ClosePanel();
		BuildingPlacer.StopPlacement();
		ActionAreaSelector.StopPlacement();
		SelectionManager.SelectTile(null);
	}

	/// <summary>
	/// Enemy groups are keyed 0, 1, 2 in input order; each group gets map-chosen positions kept
	/// apart from earlier groups, and group member i stands on position i.
	/// </summary>
	private Dictionary<int, List<ICombatant>> CreateEnemies(MapParser mapParser, IEnumerable<IEnumerable<string>> enemyGroups)
	{
		int groupIndex = 0;
		Dictionary<int, List<ICombatant>> enemyCombatantGroups = new Dictionary<int, List<ICombatant>>();
		List<MapPosition> usedPositions = new List<MapPosition>();
		foreach (IEnumerable<string> enemyGroup in enemyGroups)
		{
			enemyCombatantGroups[groupIndex] = new List<ICombatant>();
			MapPosition[] enemyPositions = mapParser.GetEnemyPositions(enemyGroup.Count(), 4, usedPositions, 8f);
			usedPositions.AddRange(enemyPositions);
			int index = 0;
			foreach (string enemyId in enemyGroup)
			{
				Enemy enemy = new Enemy(enemyId, RegionMapScript.ToWorldPosition(enemyPositions[index]));
				enemyCombatantGroups[groupIndex].Add(enemy);
				index++;
			}
			groupIndex++;
		}
		return enemyCombatantGroups;
	}

	private void SetupMainCommands()
	{
		if (displayedRegion == GameState.Instance.regions.WorldRegion)
		{
			PanelManager.SetupWorldCommands();
		}
		else
		{
			PanelManager.SetupBaseCommands();
		}
	}

	/// <summary>
	/// Hides the HUD, pauses the clock and intercepts all clicks, drags and keys, so only the
	/// game-over prefab can be used.
	/// </summary>
	private void GameOver()
	{
		AnalyticsManager.Instance.LogGameLost(TimeManager.GameTime);
		canvas.gameObject.SetActive(value: false);
		TimeManager.Pause(systemOriginated: true);
		InputManager.InterceptClicks();
		InputManager.InterceptRightClicks();
		InputManager.InterceptDrags();
		InputManager.InterceptKeys();
		UnityEngine.Object.Instantiate(ResourceLoader<GameObject>.GetLoader("Prefabs").GetResource("GameOverPrefab"));
		gameOver = true;
	}

	/// <summary>
	/// An empty, non-numeric or zero seed from the menu is replaced by one taken from the current
	/// clock ticks, which makes that world unrepeatable; the seed used is logged.
	/// </summary>
	private void SetRandomSeed()
	{
		int seedValue = 0;
		string seed = MainMenuScript.seed;
		if (!string.IsNullOrEmpty(seed) && !int.TryParse(seed, out seedValue))
		{
			UnityEngine.Debug.Log("Invalid seed");
			seedValue = 0;
		}
		if (seedValue == 0)
		{
			seedValue = Convert.ToInt32(DateTime.Now.Ticks % int.MaxValue);
		}
		UnityEngine.Debug.Log("Seed: " + seedValue);
		UnityEngine.Random.seed = seedValue;
	}

	private void SetTutorials()
	{
		if (!MainMenuScript.tutorialsOn)
		{
			GameState.Instance.tutorialManager.MarkAllRead();
		}
	}

	/// <summary>
	/// Seeds entries for only the base and world regions, which limits which regions DisplayRegion
	/// remembers; also called after loading so old camera views are discarded.
	/// </summary>
	private void ResetSavedCameraPositions()
	{
		cameraPositions = new Dictionary<string, MapPosition>
		{
			{
				RegionManager.BaseRegionId,
				null
			},
			{
				RegionManager.WorldRegionId,
				null
			}
		};
		cameraZooms = new Dictionary<string, float>
		{
			{
				RegionManager.BaseRegionId,
				float.NaN
			},
			{
				RegionManager.WorldRegionId,
				float.NaN
			}
		};
	}

	/// <summary>
	/// Survivor actions run only for the base region, taskforces only on the world region, and task
	/// updates are closed off last.
	/// </summary>
	private void SimulateEconomy(float timePassed)
	{
		GameState.Instance.regions.BaseRegion.survivors.PerformActions(timePassed);
		GameState.Instance.regions.WorldRegion.taskforces.SimulateTaskforces(timePassed);
		GameState.Instance.effectManager.Simulate(timePassed);
		GameState.Instance.tasks.DoneUpdatingTasks();
	}

	/// <summary>
	/// Updates every region object that has update actions, but only after roughly one scaled
	/// second of simulation time has built up. The pass does at most 50 objects per frame and adds
	/// each skipped frame's delta to extraTime, so the next pass starts with that time already
	/// counted. Actions returned by the objects are run only after the whole pass.
	/// </summary>
	private IEnumerator SimulateRegionObjects()
	{
		float timePassed = 0f;
		float extraTime = 0f;
		yield return null;
		while (true)
		{
			// Pausing or combat freezes the counter without adding time.
			if (TimeManager.IsPaused || IsCombatMode)
			{
				yield return null;
				continue;
			}
			timePassed += TimeManagerScript.SimulationDeltaTime + extraTime;
			extraTime = 0f;
			if (!(timePassed >= 1f * Time.timeScale * TimeManagerScript.SimulationTimeFactor))
			{
				yield return null;
				continue;
			}
			int frameActions = 0;
			List<Action> delayedActions = new List<Action>();
			// ToList gives a fresh list, so objects created or destroyed while the pass is spread
			// over frames do not change what is iterated.
			List<RegionObject> regionObjectsCopy = GameState.Instance.allObjects.GetAllObjectsOfType<RegionObject>(AllObjects.GameObjectType.RegionObject).Where((RegionObject x) => x.HasUpdateAction).ToList();
			foreach (RegionObject obj in regionObjectsCopy)
			{
				// Objects can be destroyed during the frames a pass takes, so each is checked
				// again before its actions run.
				if (obj.IsDestoyed)
				{
					continue;
				}
				foreach (UpdateAction updateAction in obj.Type.OnUpdate)
				{
					if (updateAction.IsAvailable(obj))
					{
						Action action = obj.PerformUpdateAction(updateAction, timePassed);
						if (action != null)
						{
							delayedActions.Add(action);
						}
					}
				}
				frameActions++;
				if (frameActions == 50)
				{
					yield return null;
					extraTime += TimeManagerScript.SimulationDeltaTime;
					frameActions = 0;
				}
			}
			foreach (Action item in delayedActions)
			{
				item();
			}
			timePassed = 0f;
			yield return null;
		}
	}

	/// <summary>
	/// Order matters: interactions close and the old map is cleaned before the save replaces the
	/// game state, and the change subscriptions are made against the newly loaded objects.
	/// </summary>
	public void LoadGame(SaveGameSlot saveSlot)
	{
		CloseInteractions();
		CleanupBeforeLoad();
		saveSlot.LoadGame();
		GameState.Instance.regions.BaseRegion.survivors.onChanged += TasksChanged;
		GameState.Instance.tasks.onChanged += TasksChanged;
		NotificationCenter.InfoLog("Game Loaded");
		LoadCombatMaps();
		if (GameState.Instance.regions.BasePaths == null)
		{
			UnityEngine.Debug.LogError("Paths is null");
		}
		else
		{
			GameState.Instance.regions.BaseRegion.pathCalculatorOverride = () => GameState.Instance.regions.BasePaths;
		}
	}

	public void UpdateSaveData(SaveData data)
	{
		GameState.Instance.BeforeSave();
		data.gameTime = timeManager.GameTime;
		data.gameState = GameState.Instance;
	}

	/// <summary>
	/// Called with a save's contents; it restores time and state, then rebuilds the view from the
	/// base region.
	/// </summary>
	public void LoadSaveData(SaveData data, int saveGameVersion)
	{
		SaveGameVersion = saveGameVersion;
		timeManager.SetTime(data.gameTime);
		GameState.Load(data.gameState);
		// Saves from an older build drop region objects that have no region, or that are missing
		// from the object list of the tile at their base position.
		if (SaveGameVersion < ConfigUtils.VersionBuildNumber)
		{
			// Copied into a new list because DeleteObject changes the collection being scanned.
			List<RegionObject> regionObjects = new List<RegionObject>(GameState.Instance.allObjects.GetAllObjectsOfType<RegionObject>(AllObjects.GameObjectType.RegionObject));
			foreach (RegionObject item in regionObjects)
			{
				Region region = item.Region;
				if (region == null)
				{
					GameState.Instance.allObjects.DeleteObject(item);
					continue;
				}
				RegionTile tile = region.GetTile(item.BasePosition);
				if (tile == null || !tile.Objects.Contains(item))
				{
					GameState.Instance.allObjects.DeleteObject(item);
				}
			}
		}
		ResetSavedCameraPositions();
		// Cleared so DisplayBase does not store the camera view of a region from the discarded
		// game.
		displayedRegion = null;
		DisplayBase();
		PanelManager.SetupPanels();
		CloseInteractions();
		StartCoroutine(SimulateRegionObjects());
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	/// <summary>
	/// The list is kept in descending order, so Update finds the earliest due time at the end;
	/// adding 12 to [30, 5] gives [30, 12, 5].
	/// </summary>
	public void SetRecalcTasksEvent(float time)
	{
		GameState.Instance.recalcTaskTimes.Add(time);
		GameState.Instance.recalcTaskTimes.Sort();
		GameState.Instance.recalcTaskTimes.Reverse();
	}

	public void AutosaveChanged()
	{
		nextAutosave = AutosaveInterval;
	}

	/// <summary>
	/// Cancel first closes help, then an open panel, placement or info view if the panel allows
	/// closing, and otherwise opens or closes the game menu.
	/// </summary>
	private void HandleGlobalKeys()
	{
		if (UnityEngine.Input.GetKey(KeyCode.LeftControl) && UnityEngine.Input.GetKeyDown(KeyCode.BackQuote))
		{
			debugConsole.gameObject.SetActive(!debugConsole.gameObject.activeSelf);
		}
		if (UnityEngine.Input.GetKeyDown(InputManagerScript.KeyCancel))
		{
			if (panelManager.IsHelpDisplayed)
			{
				panelManager.CloseHelp();
			}
			else if (PanelManager.IsPanelOpen || BuildingPlacer.SelectionActive || PanelManager.IsInfoDisplayed)
			{
				if (PanelManager.CanClosePanel)
				{
					CloseInteractions();
				}
			}
			else
			{
				CloseInteractions();
				PanelManager.ToggleGameMenu();
			}
		}
		if (!inputManager.KeysIntercepted)
		{
			if (InputManager.IsKeyDown(KeyId.Help, falseWhenIntercepted: true))
			{
				PanelManager.DisplayHelpIndex();
			}
			if (InputManager.IsKeyDown(KeyId.Pause, falseWhenIntercepted: true))
			{
				timeManager.TogglePause();
			}
			if (InputManager.IsKeyDown(KeyId.Faster, falseWhenIntercepted: true))
			{
				timeManager.Faster();
			}
			if (InputManager.IsKeyDown(KeyId.Slower, falseWhenIntercepted: true))
			{
				timeManager.Slower();
			}
			// Needs F12 pressed while left Control and right Alt are held; it logs the configured
			// serial.
			if (UnityEngine.Input.GetKeyDown(KeyCode.F12) && UnityEngine.Input.GetKey(KeyCode.LeftControl) && UnityEngine.Input.GetKey(KeyCode.RightAlt))
			{
				NotificationCenter.InfoLog("Serial: " + ConfigUtils.Serial);
			}
		}
	}

	/// <summary>
	/// Scouts one random tile of the shown region each time more than revealrate seconds of
	/// unscaled time pass, until amount tiles are done; paused frames add no time.
	/// </summary>
	public IEnumerator MapRevealCoroutine(float revealrate, int amount)
	{
		float time = 0f;
		while (amount > 0)
		{
			if (timeManager.IsPaused)
			{
				yield return null;
				continue;
			}
			time += Time.unscaledDeltaTime;
			if (time > revealrate)
			{
				time = 0f;
				displayedRegion.ScoutRandomTile();
				amount--;
			}
			yield return null;
		}
	}

	/// <summary>
	/// After zoomStart seconds of unpaused, unscaled time, zooms out by 1/zoomRate on every frame
	/// until duration is reached.
	/// </summary>
	public IEnumerator ZoomCoroutine(float zoomRate, float zoomStart, float duration)
	{
		float time = 0f;
		while (time < duration)
		{
			if (timeManager.IsPaused)
			{
				yield return null;
				continue;
			}
			time += Time.unscaledDeltaTime;
			if (time >= zoomStart)
			{
				MainCamera.ZoomOut(1f / zoomRate);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Debug keys: Tab starts a defense with attackingMonsters, F8 asks the orchestrator for a
	/// defense mission, and Shift+D prints stats of a single selected survivor.
	/// </summary>
	private void HandleSimulationKeys()
	{
		if (inputManager.KeysIntercepted)
		{
			return;
		}
		if (DEBUG && UnityEngine.Input.GetKeyDown(KeyCode.Tab))
		{
			List<IEnumerable<string>> list = new List<IEnumerable<string>>();
			list.Add(attackingMonsters);
			InitiateDefenseCombat(GameState.Instance.regions.BaseRegion, list);
		}
		if (DEBUG && UnityEngine.Input.GetKeyDown(KeyCode.F8))
		{
			GameState.Instance.orchestrator.SpawnDefenseMission();
		}
		if (DEBUG && UnityEngine.Input.GetKey(KeyCode.LeftShift) && UnityEngine.Input.GetKeyDown(KeyCode.D))
		{
			List<ICombatant> selectedCombatants = Instance.SelectionManager.SelectedCombatants;
			if (selectedCombatants.Count == 1 && selectedCombatants[0] is Survivor)
			{
				(selectedCombatants[0] as Survivor).DebugStats();
			}
		}
	}

	/// <summary>
	/// Builds all combat map regions and the hellgate map from their map files and fills them, so
	/// missions can use them later; runs for new games and for loads.
	/// </summary>
	private void LoadCombatMaps()
	{
		for (int i = 1; i <= combatMapsCount; i++)
		{
			string mapId = "CombatMap" + i;
			GameState.Instance.regions.CreateNewRegion(() => MapParser.GetInstance(mapId).GenerateRegion(mapId));
			MapParser.GetInstance(mapId).PopulateRegion(GameState.Instance.regions.GetRegion(mapId));
		}
		GameState.Instance.regions.CreateNewRegion(() => MapParser.GetInstance("HellgateMap").GenerateRegion("HellgateMap"));
		MapParser.GetInstance("HellgateMap").PopulateRegion(GameState.Instance.regions.GetRegion("HellgateMap"));
	}

	/// <summary>
	/// Behaviours in disableInWorldMap are turned off on the world map and on again for any other
	/// region, including a null region.
	/// </summary>
	private void RegionChanged(Region region)
	{
		MonoBehaviour[] behaviours = disableInWorldMap;
		foreach (MonoBehaviour monoBehaviour in behaviours)
		{
			monoBehaviour.enabled = region == null || region.Id != RegionManager.WorldRegionId;
		}
	}

	private float InactiveNotificationDisplayTime => float.Parse(ConfigUtils.GeneralConfig.GetValue("config.inactivewarningtime"));

	/// <summary>
	/// In ConfMode an idle player triggers a countdown, then the scene reloads into inactive mode;
	/// there any click or key starts a fresh game.
	/// </summary>
	private void CheckInactive()
	{
		if (inactiveMode)
		{
			inactiveText.text = "Press any key to restart";
			inactiveText.gameObject.SetActive(value: true);
			if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.anyKey)
			{
				StartNewGame();
			}
			return;
		}
		inactiveTime += Time.unscaledDeltaTime;
		// The idle limit and countdown length are read from config, in seconds of unscaled time.
		if (inactiveTime > float.Parse(ConfigUtils.GeneralConfig.GetValue("config.inactivetime")))
		{
			ActivateInactiveWarning();
		}
		// Any click, key or mouse movement resets the idle timer and hides the warning, even
		// during the countdown.
		if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.mousePosition != lastMouse || Input.anyKey)
		{
			inactiveTime = 0f;
			DeactivateInactiveWarning();
		}
		lastMouse = Input.mousePosition;
		if (warningMode)
		{
			inactiveNotificationtime += Time.unscaledDeltaTime;
			SetInactiveText();
			if (inactiveNotificationtime > InactiveNotificationDisplayTime)
			{
				warningMode = false;
				LoadInactiveGame();
			}
		}
	}

	private void ActivateInactiveWarning()
	{
		if (!warningMode && !inactiveMode)
		{
			inactiveNotificationtime = 0f;
			warningMode = true;
			inactiveText.gameObject.SetActive(value: true);
			SetInactiveText();
		}
	}

	private void DeactivateInactiveWarning()
	{
		inactiveText.gameObject.SetActive(value: false);
		warningMode = false;
	}

	private void SetInactiveText()
	{
		// The remaining seconds are rounded up: with a display time of 10 and 3.2 seconds gone, it
		// shows 7.
		inactiveText.text = "Game will restart in... " + Mathf.CeilToInt(InactiveNotificationDisplayTime - inactiveNotificationtime);
	}

	/// <summary>
	/// Resets the menu choices to a normal-difficulty, time-seeded new game with tutorials on, then
	/// reloads the game scene.
	/// </summary>
	private void StartNewGame()
	{
		inactiveMode = false;
		warningMode = false;
		MainMenuScript.loadGame = null;
		MainMenuScript.difficultyLevel = new GameDifficulty(ConfigConstants.DifficultyNormal);
		MainMenuScript.seed = "0";
		MainMenuScript.tutorialsOn = true;
		inactiveText.text = "Loading...";
		SceneManager.LoadScene("RegionScene");
	}

	/// <summary>
	/// Same menu reset as StartNewGame, but sets inactiveMode first, so the reloaded scene waits
	/// for input before starting fresh.
	/// </summary>
	private void LoadInactiveGame()
	{
		MainMenuScript.loadGame = null;
		MainMenuScript.difficultyLevel = new GameDifficulty(ConfigConstants.DifficultyNormal);
		MainMenuScript.seed = "0";
		MainMenuScript.tutorialsOn = true;
		warningMode = false;
		inactiveMode = true;
		SceneManager.LoadScene("RegionScene");
	}

	/// <summary>
	/// Reads the save slot named by the config.inactivesavegame setting.
	/// </summary>
	private SaveGameSlot GetInactiveSaveGame()
	{
		return SaveGameSlot.GetSaveGame(ConfigUtils.GeneralConfig.GetValue("config.inactivesavegame"));
	}
}

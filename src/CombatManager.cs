/*
 * Runs one combat encounter. InitializeCombat wraps each survivor and enemy in a CombatUnit,
 * registers enemies in numbered groups with the enemy AI, and starts CombatMainLoop. Each frame
 * the loop advances CombatTime and asks the AI for commands, until CheckEndConditions finds one
 * side empty. The end coroutine then restores music, game speed and map mode and reports back
 * through the callback. Static events let combatants announce shots, damage and kills, and each
 * instance subscribes to record stats, track visible enemies for music layers and alert attacked
 * enemy groups. Right clicks become move and attack orders for selected player-controlled units.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System;

public class CombatManager: MonoBehaviour {
    #region static stuff
    /// <summary>
    /// Static hooks shared by every listener; the raise methods below check for null, so firing
    /// with no subscribers does nothing.
    /// </summary>
    public static Action onCombatStarted;
    public static Action onCombatEnded;
    public static Action<ICombatant, ICombatant, float> onDamageDealt;
    public static Action<ICombatant, ICombatant> onCombatantKilled;
    public static Action<ICombatant, ICombatant> onShotFired;

    public static void ShotFired(ICombatant shooter, ICombatant target)
    {
        if (onShotFired != null)
        {
            onShotFired(shooter, target);
        }
    }

    public static void DamageTaken(ICombatant combatant, ICombatant damageDealer, float damage) {
        if (onDamageDealt != null) {
            onDamageDealt(combatant, damageDealer, damage);
        }
    }

    public static void CombatantKilled(ICombatant combatant, ICombatant killer) {
        if (onCombatantKilled != null) {
            onCombatantKilled(combatant, killer);
        }
    }
    #endregion

    /// <summary>
    /// Items gathered during the fight; AddLoot merges inventories into it.
    /// </summary>
    private Inventory loot = new Inventory();
    public Inventory Loot {
        get {
            return loot;
        }
    }
    /// <summary>
    /// Set by the end coroutine, after its one-second wait: true when at least one survivor
    /// remains.
    /// </summary>
    public bool DidWin { get; private set; }

    #region instance vars
    private Region region;
    private EnemyAi enemyAi;
    private SelectedCombatUnitDisplay selectedUnitDisplay;
    /// <summary>
    /// Enemies seen and not yet killed. Its count drives the combat music layers and gates enemy
    /// group alerts in OnShotFired.
    /// </summary>
    private HashSet<ICombatant> visibleEnemies = new HashSet<ICombatant>();

    // Container for all combat units
    private Dictionary<ICombatant, CombatUnit> units;
    private List<CombatUnit> survivors;
    /// <summary>
    /// enemyGroups maps a group id to its units, and groupPerEnemy is the reverse lookup used when
    /// an enemy is shot.
    /// </summary>
    private Dictionary<int, MyContainer<CombatUnit>> enemyGroups;
    private Dictionary<ICombatant, int> groupPerEnemy;
    private List<CombatUnit> enemies;
    private Action<CombatManager> combatEndedCallback;

    private ClosestEnemyCalculator closestCalculator;

    /// <summary>
    /// The time manager's speed cap from before combat, restored by the end coroutine.
    /// </summary>
    private int origMaxSpeed;
    private CombatStats combatStats;

    private Taskforce taskForce;
    #endregion

    #region properties
    public Region Region {
        get {
            return region;
        }
    }

    public Dictionary<int, MyContainer<CombatUnit>> EnemyGroups {
        get {
            return enemyGroups;
        }
    }

    public List<CombatUnit> Survivors {
        get {
            return survivors;
        }
    }

    public List<CombatUnit> AllEnemies {
        get {
            return enemies;
        }
    }

    public ClosestEnemyCalculator ClosestEnemyCalculator {
        get {
            return closestCalculator;
        }
    }

    public bool EnemiesIdle { get; private set; }
    public bool FogOfWar { get; private set; }

    public CombatStats CombatStats {
        get {
            return combatStats;
        }
    }

    public TileReservationManager TileReservations { get; private set; }

    public float CombatTime { get; private set; }
    #endregion

	// Use this for initialization
	private void Awake () {
        // Every handler added here is removed in OnDestroy; static events hold their subscribers,
        // so a destroyed manager would otherwise keep receiving them.
        EventDispatch.onCombatantSelection += OnCombatantSelection;
        GameManager.Instance.combatantRightClicked += RightClickedUnit;
        GameManager.Instance.tileRightClicked += RigtClickedTile;

        selectedUnitDisplay = new GameObject("SelectedUnitDisplay").AddComponent<SelectedCombatUnitDisplay>();
        selectedUnitDisplay.transform.SetParent(transform);

        onCombatantKilled += OnCombatantKilled;
        onDamageDealt += OnDamageDealt;
        onShotFired += OnShotFired;
	}

    private void OnDestroy() {
        EventDispatch.onCombatantSelection -= OnCombatantSelection;
        GameManager.Instance.combatantRightClicked -= RightClickedUnit;
        GameManager.Instance.tileRightClicked -= RigtClickedTile;

        onCombatantKilled -= OnCombatantKilled;
        onDamageDealt -= OnDamageDealt;
        onShotFired -= OnShotFired;

        // Undoes the path calculator override that InitializeCombat installs only outside the base
        // region.
        if (region != null && region.Id != RegionManager.BaseRegionId) {
            region.pathCalculatorOverride = null;
        }
    }
    
    public void InitializeCombat(Region region, IEnumerable<ICombatant> survivors, Dictionary<int, List<ICombatant>> enemyGroups, Action<CombatManager> combatEndedCallback, bool enemiesIdle = false, bool fogOfWar = false, Taskforce taskForce = null) {
        this.region = region;
        if (region.Id != RegionManager.BaseRegionId) {
            // Outside the base region, one all-pairs path calculator is built and returned for the
            // whole fight.
            var pathCalculator = new AstarAllPairsCalculator(region, false);
            this.region.pathCalculatorOverride = () => { return pathCalculator; };
        }
        closestCalculator = new ClosestEnemyCalculator(region);
        this.combatEndedCallback = combatEndedCallback;
        EnemiesIdle = enemiesIdle;
        FogOfWar = fogOfWar;

        this.taskForce = taskForce;

        combatStats = new CombatStats();

        selectedUnitDisplay.Initialize(region);
        
        NotificationCenter.InfoLog("Combat Started");
        // The speed cap is lowered for combat and restored at the end from origMaxSpeed.
        origMaxSpeed = GameManager.Instance.TimeManager.MaxSpeed;
        GameManager.Instance.TimeManager.MaxSpeed = 2;
        if (GameManager.DEBUG) {
            GameManager.Instance.TimeManager.MaxSpeed = 8;
        }
        GameManager.Instance.SoundManager.ActivateCombatMusic();

        // Collections are rebuilt on each call, so units from any earlier fight on this manager
        // are dropped.
        this.units = new Dictionary<ICombatant, CombatUnit>();
        this.survivors = new List<CombatUnit>();
        this.enemyGroups = new Dictionary<int, MyContainer<CombatUnit>>();
        this.enemies = new List<CombatUnit>();
        enemyAi = new EnemyAi(this);
        
        this.groupPerEnemy = new Dictionary<ICombatant, int>();
        foreach (var survivor in survivors) {
            CombatUnit unit = new CombatUnit(GameManager.Instance.RegionMapScript.GetSurvivorScript(survivor.Uid), this);
            this.units[survivor] = unit;
            this.survivors.Add(unit);
            // Zero entries are needed because OnDamageDealt adds to these dictionaries with +=,
            // which requires the key to exist; AddEnemy does the same for enemies.
            combatStats.damageTaken[survivor] = 0;
            combatStats.damageDealt[survivor] = 0;
            if (FogOfWar) {
                survivor.SetVisibleTiles(region);
            }
        }
        foreach (var kv in enemyGroups) {
            this.enemyGroups[kv.Key] = new MyContainer<CombatUnit>();
            foreach (var enemy in kv.Value) {
                AddEnemy(kv.Key, enemy);
            }
        }

        this.TileReservations = new TileReservationManager(this.units.Values);

        // Fog of war centers on the first survivor, otherwise on the first enemy, so the chosen
        // list must not be empty.
        if (fogOfWar) {
            GameManager.Instance.MainCamera.Reposition(this.survivors[0].CenterWorldPosition, true);
        } else {
            GameManager.Instance.MainCamera.Reposition(enemies[0].CenterWorldPosition, true);
        }

        GameManager.Instance.TimeManager.PlayNormalSpeed();
        StartCoroutine(CombatMainLoop());

        // Tutorial help appears only after the player closes this notification.
        NotificationCenter.PopNotification("Combat Mission", "There are hostile creatures nearby. Eliminate all enemies in order to complete the mission.", null).onClose = () => {
            GameState.Instance.tutorialManager.ShowUnseenHelpFromList(ConfigConstants.HelpIdAllCombat);
        };
        GameManager.Instance.RegionMapScript.SetCombatMode(true);
    }

    /// <summary>
    /// The group id must already be in enemyGroups or the lookup throws; InitializeCombat creates
    /// only the ids it is given. The enemy gets a map object, joins the region, and is registered
    /// in units, its group, the enemy list, the AI and the reverse group lookup.
    /// </summary>
    public void AddEnemy(int group, ICombatant enemy) {
        MyContainer<CombatUnit> container = this.enemyGroups[group];
        CombatantScript script = CombatantScript.Create(enemy, GameManager.Instance.RegionMapScript);
        enemy.AddedToRegion(this.region);
        CombatUnit unit = new CombatUnit(script, this);
        this.units[enemy] = unit;
        container.Add(unit);
        this.enemies.Add(unit);
        combatStats.damageTaken[enemy] = 0;
        combatStats.damageDealt[enemy] = 0;
        enemyAi.AddEnemy(group, unit);
        groupPerEnemy[enemy] = group;
    }

    public void AddLoot(Inventory loot) {
        this.loot.AddItems(loot);
    }
    
    public MyContainer<CombatUnit> GetEnemyGroup(int groupId) {
        return this.enemyGroups[groupId];
    }

    /// <summary>
    /// Returns null, instead of throwing, for combatants not in this fight.
    /// </summary>
    public CombatUnit GetCombatUnit(ICombatant combatant) {
        if (!units.ContainsKey(combatant)) {
            return null;
        }
        return units[combatant];
    }

    public void RefreshCommands(CombatUnit unit) {
        selectedUnitDisplay.RefreshCommands(unit);
    }

    /// <summary>
    /// Takes the survivor out of the fight, the map and the region's survivor list. It joins the
    /// task force when one was given, and its used items are removed. Once the last survivor
    /// leaves, CheckEndConditions ends the fight with DidWin false.
    /// </summary>
    public void SurvivorRetreat(Survivor survivor) {
        CombatUnit unit = this.units[survivor];
        unit.RemoveFromCombat();
        unit.CombatantScript.RemovedFromMap();
        RemoveUnitFromCombat(unit);
        if (this.region != null) {
            region.survivors.RemoveSurvivor(survivor.Uid);
        }
        if (this.taskForce != null) {
            taskForce.AddMember(survivor);
        }
        unit.RemoveUsedItems();

        GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdSurvivorRetreat, -survivor.Health);
    }

    /// <summary>
    /// Only enemies becoming visible count. Visibility is removed only on death in
    /// OnCombatantKilled. The sound call runs even if the enemy was already in the set.
    /// </summary>
    public void SetVisible(CombatUnit unit, bool isVisible) {
        if (!unit.IsEnemy || !isVisible) {
            return;
        }
        visibleEnemies.Add(unit.Combatant);
        GameManager.Instance.SoundManager.IncreaseCombatLayers(2);
    }

    /// <summary>
    /// Hits each unit standing on one of the positions, passing the vector from the origin tile's
    /// world position to the unit as the hit direction.
    /// </summary>
    public void DamageUnitsInPositions(IEnumerable<MapPosition> positions, MapPosition damageOrigin, float damage, ICombatant damageDealer) {
        var affectedUnits = units.Values.Where(x => positions.Contains(x.Combatant.MapPosition));
        Vector2 origin = RegionMapScript.ToWorldPosition(damageOrigin);
        foreach (var unit in affectedUnits) {
            Vector2 dmgVector = unit.Combatant.WorldPosition - origin;
            unit.GotHit(damageDealer, damage, dmgVector);
        }
    }

    public void ApplyEffectInPositions(IEnumerable<MapPosition> positions, string effectId, float duration) {
        var affectedUnits = units.Values.Where(x => positions.Contains(x.Combatant.MapPosition));
        foreach (var unit in affectedUnits) {
            unit.StatusEffects.AddEffect(new StatusEffect(effectId, duration));
        }
    }
    
    /// <summary>
    /// The AI acts once before the first frame. After that, each frame adds combat delta time to
    /// CombatTime, checks the end conditions, and lets the AI generate commands with unscaled delta
    /// time.
    /// </summary>
    private IEnumerator CombatMainLoop() {
        CombatTime = 0;
        if (onCombatStarted != null) {
            onCombatStarted(); 
        }

        enemyAi.DoAll();
        
        while (true) {
            yield return null;
            CombatTime += TimeManagerScript.CombatDeltaTime;

            if (CheckEndConditions()) {
                break;
            }

            enemyAi.GenerateCommands(TimeManagerScript.UnscaledDeltaTime);
        }
    }

    /// <summary>
    /// No group is alerted before any enemy has been seen. When the target is an enemy, its group
    /// is told which unit attacked; the shooter must be a unit in this fight.
    /// </summary>
    private void OnShotFired(ICombatant shooter, ICombatant target) {
        if (visibleEnemies.Count == 0) {
            return;
        }
        if (groupPerEnemy.ContainsKey(target)) {
            enemyAi.GroupAttacked(units[shooter], units[target], groupPerEnemy[target]);
        }
        GameManager.Instance.SoundManager.IncreaseCombatLayers(3);
    }

    private void OnDamageDealt(ICombatant combatant, ICombatant damageDealer, float damage) {
        combatStats.damageDealt[damageDealer] += damage;
        combatStats.damageTaken[combatant] += damage;
    }
    
    /// <summary>
    /// When the last visible enemy dies, the music drops back to one layer.
    /// </summary>
    private void OnCombatantKilled(ICombatant combatant, ICombatant killer) {
        combatStats.killedCombatants.Add(combatant);
        visibleEnemies.Remove(combatant);
        if (visibleEnemies.Count == 0) {
            GameManager.Instance.SoundManager.SetCombatLayers(1);
        }
    }
    
    /// <summary>
    /// Incapacitated units are pruned first. When a side is empty, StopAllCoroutines also halts
    /// CombatMainLoop, which called this method, so the end sequence runs in a new coroutine;
    /// returning true breaks the loop as well.
    /// </summary>
    private bool CheckEndConditions() {
        RemoveIncapacitated(enemies);
        RemoveIncapacitated(survivors);
        if (enemies.Count == 0 || survivors.Count == 0) {
            StopAllCoroutines();
            foreach (var unit in units.Values) {
                unit.Destroy();
            }
            AttackAnimationScript.DestroyAnimations();
            region.ClearVisibility();
            NotificationCenter.InfoLog("Combat Ending");
            StartCoroutine(CombatEndCorutine());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits one second before deciding the outcome. Survivors leave towers, stop crouching, hide
    /// statuses and drop used items before the callback runs; the speed cap is restored and
    /// onCombatEnded fires after it.
    /// </summary>
    private IEnumerator CombatEndCorutine() {
        GameManager.Instance.SoundManager.ActivateGameMusic();
        yield return new WaitForSeconds(1);
        this.DidWin = survivors.Count > 0;
        foreach (var survivor in survivors) {
            (survivor.Combatant as Survivor).UnoccupyTower();
            CombatantScript script = survivor.CombatantScript;
            if (script != null) {
                script.SetCrouch(false);
                script.HideStatuses();
            }
            survivor.RemoveUsedItems();
        }
        combatEndedCallback(this);
        GameManager.Instance.EndCombat();
        GameManager.Instance.TimeManager.MaxSpeed = origMaxSpeed;
        if (onCombatEnded != null) {
            onCombatEnded.Invoke();
        }
        GameManager.Instance.RegionMapScript.SetCombatMode(false);
    }

    /// <summary>
    /// Iterates backwards because RemoveUnitFromCombat removes from this same list.
    /// </summary>
    private void RemoveIncapacitated(List<CombatUnit> units) {
        for (int i = units.Count - 1; i >= 0; i--) {
            CombatUnit unit = units[i];
            if (unit.Incapacitated) {
                RemoveUnitFromCombat(unit);
            }
        }
    }

    /// <summary>
    /// Enemies are removed from every group, with no group lookup. The unit stays in units, so
    /// GetCombatUnit still finds it after removal.
    /// </summary>
    private void RemoveUnitFromCombat(CombatUnit unit) {
        if (unit.IsEnemy) {
            foreach (var group in this.enemyGroups.Values) {
                group.Remove(unit);
            }
            this.enemies.Remove(unit);
        } else {
            this.survivors.Remove(unit);
        }
        GameManager.Instance.SelectionManager.DeselectCombatant(unit.Combatant);
    }

    private void OnCombatantSelection(ICombatant combatant, bool selected) {
        CombatUnit unit = this.units[combatant];
        // The display receives the opposing side: survivors when an enemy is selected, enemies
        // otherwise.
        selectedUnitDisplay.OnUnitSelection(unit, selected, unit.IsEnemy ? survivors : enemies);
    }

    /// <summary>
    /// Every selected combatant must be in this fight. The first one that is not player controlled
    /// stops orders for the rest, and the command sound plays at most once per click, never in
    /// trailer mode.
    /// </summary>
    private void RigtClickedTile(RegionTile tile) {
        bool played = false;
        foreach (var unit in GameManager.Instance.SelectionManager.SelectedCombatants) {
            CombatUnit combatUnit = this.units[unit];
            if (combatUnit == null || !combatUnit.IsPlayerControlled) {
                return;
            }
            combatUnit.CommandMove(tile);
            if (!played && !ConfigUtils.TrailerMode) {
                GameManager.Instance.SoundManager.PlayInteractionClip("combat_command");
                played = true;
            }
        }
    }

    /// <summary>
    /// Only enemy targets produce attack orders, but the command sound still plays when the clicked
    /// unit is not an enemy.
    /// </summary>
    private void RightClickedUnit(ICombatant combatant) {
        bool played = false;
        foreach (var unit in GameManager.Instance.SelectionManager.SelectedCombatants) {
            CombatUnit combatUnit = this.units[unit];
            if (combatUnit == null || !combatUnit.IsPlayerControlled) {
                return;
            }
            CombatUnit target = this.units[combatant];
            if (combatUnit != null && target != null) {
                if (target.IsEnemy) {
                    combatUnit.CommandAttack(target, null);
                }
            }
            if (!played && !ConfigUtils.TrailerMode) {
                GameManager.Instance.SoundManager.PlayInteractionClip("combat_command");
                played = true;
            }
        }
    }
}

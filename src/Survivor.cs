/*
 * Models a survivor: needs (nutrition, energy, water), skill-driven limits, equipment-derived
 * combat stats, task priorities, direct-control timing and appearance, plus factories that build
 * survivors from random types or config presets. The factories construct a survivor, register it
 * with GameState's object list, optionally give it priorities through TaskPriorityCalculator and
 * put it in the first free numbered group. Each tick Simulate lazily creates the state machine,
 * drains needs (which can kill the survivor), heals, refreshes displays and runs the active state.
 * Combat stats combine a main slot's value with flat bonuses from other slots, a zero-energy
 * penalty and skill multipliers. The code keeps enabledTasks as an ordered subset of
 * taskPriorities, which is what task selection reads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every field without [NonSerialized] is saved, so the onTraitsChanged delegate and the cached
/// abilities list are not stored; the cache is rebuilt lazily by Abilities.
/// </summary>
[Serializable]
public class Survivor : Creature, ICombatant, IIdentifiable, IInfoSlab, IDisplayName, IStateOwner<Survivor>
{
	/// <summary>
	/// Only the type id is stored; Type resolves it through EntityTypeGetter on every read, so it
	/// must be set before anything touches Type.
	/// </summary>
	private string typeId;

	/// <summary>
	/// Kept between 0 and MaxNutrition; the Nutrition setter clamps, while SimulateNeeds and
	/// EatFood write the field directly with their own bounds and skip notifications.
	/// </summary>
	private float nutrition;
	/// <summary>
	/// Kept between 0 and MaxEnergy; at exactly 0 the tired penalty in GetEffectsModifiedValue
	/// applies.
	/// </summary>
	private float energy;

	private Skillset skills;

	/// <summary>
	/// Every task group id in priority order, index 0 first; SetTaskPriorities and
	/// CheckAllPriorities append any TaskGroupType ids that are missing.
	/// </summary>
	private List<string> taskPriorities;
	// taskPriorities with disabled tasks removed
	private List<string> enabledTasks;

	// start at -1 for no task
	private long taskUid = -1;

	/// <summary>
	/// Null until the first Simulate or OnGameLoaded creates it with an idle state, so StateStr and
	/// IsIdle guard against null.
	/// </summary>
	private StateMachine<Survivor> stateMachine;

	// appearance
	private SerializedColor bodyColor;
	private SerializedColor hairColor;
	private SerializedColor shirtColor;
	private SerializedColor pantsColor;
	private SerializedColor shoesColor;
	private string shirtTexture;
	private string pantsTexture;
	private string shirtModel;
	private string pantsModel;
	private string hairPrefab;
	private string hatPrefab;
	private string faceName;

	/// <summary>
	/// Slot id to item id, where a null value means the slot is empty; GetEquippedItem inserts
	/// missing slot keys as null.
	/// </summary>
	private Dictionary<string, string> equipment = new Dictionary<string, string> ();

	/// <summary>
	/// Water owed but not yet drunk. Whole units are taken from the inventory once it passes 1, and
	/// anything still above 1 afterwards means thirst damage.
	/// </summary>
	private float accumulatedDrink;

	/// <summary>
	/// Uid of the occupied tower, -1 for none; OccupyingTower looks it up in allObjects on each
	/// read.
	/// </summary>
	private long occupyingTowerUid = -1;

	/// <summary>
	/// Game time up to which the survivor counts as directly controlled; -1 means not controlled
	/// and positive infinity means permanently (see IsConstantlyDirectControl).
	/// </summary>
	private float directControlUntil = -1;
	/// <summary>
	/// Set by RecalcTask only while a task is assigned; nothing in this class clears it.
	/// </summary>
	public bool recalcTaskOnce = false;

	[NonSerialized]
	public Action onTraitsChanged;

	#region Properties

	#region Constants

	/// <summary>
	/// Re-read and parsed from the survivors config on every access, then scaled by the difficulty
	/// multiplier and the effect manager's multiplier for the same id. For example, base 0.5 ×
	/// difficulty 2 × effect 1 gives 1 nutrition lost per time unit.
	/// </summary>
	public static float HungerRate { get { return GetSurvivorConfigValue(ConfigConstants.PropertyHungerRate, ConfigUtils.DifficultyNeeds); } }

	public static float EnergyDrain { get { return GetSurvivorConfigValue(ConfigConstants.PropertyEnergyDrain, ConfigUtils.DifficultyNeeds); } }

	public static float DrinkRate { get { return GetSurvivorConfigValue(ConfigConstants.PropertyDrinkRate, ConfigUtils.DifficultyNeeds); } }

	/// <summary>
	/// Passes a multiplier of 1, so only the effect manager scales healing, not difficulty.
	/// </summary>
	public static float HealRate { get { return GetSurvivorConfigValue(ConfigConstants.PropertyHealRate, 1); } }

	/// <summary>
	/// Read under its own key, without the SurvivorConfig prefix or any multiplier; it is applied
	/// per unit of time in SimulateNeeds.
	/// </summary>
	public static float ThirstyDamageRate { get { return float.Parse(ConfigParser.GetInstance(ConfigConstants.ConfigFileSurvivors).GetValue(ConfigConstants.SurvivorThirstyDamageRate)); } }

	public static float HungryDamageRate { get { return float.Parse(ConfigParser.GetInstance(ConfigConstants.ConfigFileSurvivors).GetValue(ConfigConstants.SurvivorHungryDamageRate)); } }

	/// <summary>
	/// Hungry and Tired compare against 20 and 10, while SimulateNeeds starts eat and sleep
	/// searches earlier, at 30 and 20, so a task exists before the warning text appears.
	/// </summary>
	public static float HungryThreshold { get { return 20f; } }

	public static float TiredThreshold { get { return 10f; } }

	public static float EatTaskThreshold { get { return 30f; } }

	public static float SleepThreshold { get { return 20f; } }

	/// <summary>
	/// Game-time span that OrderMove adds to the current time when extending direct control.
	/// </summary>
	private float MoveCommandOverrideTime { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.MoveCommandOverrideTime)); } }

	/// <summary>
	/// Compared against Random.value in [0,1), so 0.25 picks a preset on roughly a quarter of
	/// CreateRandomSurvivor calls.
	/// </summary>
	private static float PresetSurvivorChance { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.PresetSurvivorChance)); } }

	#endregion

	public SurvivorType Type
	{
		get
		{
			return EntityTypeGetter<SurvivorType>.GetEntityType(typeId);
		}
	}

	public override TypeBase TypeBase
	{
		get
		{
			return Type;
		}
	}

	public string TypeId
	{
		get
		{
			return typeId;
		}
	}

	/// <summary>
	/// Only the uid is stored. The getter returns null for -1 and otherwise resolves through
	/// allObjects; the setter maps null back to -1.
	/// </summary>
	public TaskBase Task
	{
		get
		{
			if(taskUid < 0)
				return null;
			return GameState.Instance.allObjects.GetTask(taskUid);
		}
		set
		{
			taskUid = value == null ? -1 : value.Uid;
			DispatchDisplayChanged();
		}
	}

	public bool Hungry
	{
		get
		{
			return nutrition < HungryThreshold;
		}
	}

	public bool Tired
	{
		get
		{
			return energy < TiredThreshold;
		}
	}

	/// <summary>
	/// Weapon slot base, or 5 when unarmed; flat bonuses from other slots and the zero-energy
	/// penalty are added by GetEquipmentProperty.
	/// </summary>
	public float Damage
	{
		get
		{
			return GetEquipmentProperty(ConfigConstants.EquipmentWeapon, ConfigConstants.PropertyDamage, 5f, true);
		}
	}

	public float BaseRange
	{
		get
		{
			// Passes reduceOnTired false, so exhaustion never shortens range.
			return GetEquipmentProperty(ConfigConstants.EquipmentWeapon, ConfigConstants.PropertyRange, 1f, false);
		}
	}

	public float Range
	{
		get
		{
			// Adds the tower bonus and a fixed 0.5: weapon range 3 inside a tower with bonus 2
			// gives 3 + 2 + 0.5 = 5.5.
			return BaseRange + GetBonusRange() + 0.5f;
		}
	}

	public float AttackSpeed
	{
		get
		{
			return GetEquipmentProperty(ConfigConstants.EquipmentWeapon, ConfigConstants.PropertyAttackSpeed, 3f, true);
		}
	}

	public float Accuracy
	{
		get
		{
			// The equipment value (default 50) takes the tired penalty first, then the skill
			// multiplier: 50 at zero energy becomes 20, and a multiplier of 1.2 makes it 24.
			return GetEquipmentProperty(ConfigConstants.EquipmentWeapon, ConfigConstants.PropertyAccuracy, 50f, true)
				* GetCombatMultiplier(ConfigConstants.PropertyAccuracy);
		}
	}

	public float Evasion
	{
		get
		{
			// Evasion and Defense read the armor slot instead, with defaults of 20 and 0.
			return GetEquipmentProperty(ConfigConstants.EquipmentArmor, ConfigConstants.PropertyEvade, 20f, true)
				* GetCombatMultiplier(ConfigConstants.PropertyEvade);
		}
	}

	public float Defense
	{
		get
		{
			return GetEquipmentProperty(ConfigConstants.EquipmentArmor, ConfigConstants.PropertyDefense, 0f, true)
				* GetCombatMultiplier(ConfigConstants.PropertyDefense);
		}
	}

	public string WeaponAnimation
	{
		get
		{
			return Weapon == null ? string.Empty : Weapon.GetPropertyValue(ConfigConstants.PropertyAttackAnimation, string.Empty);
		}
	}

	public string WeaponAttackSound
	{
		get
		{
			return Weapon == null ? null : Weapon.GetPropertyValue(ConfigConstants.PropertyAttackSound, (string)null);
		}
	}

	public string WeaponHitSound
	{
		get
		{
			return Weapon == null ? "melee_hit" : Weapon.GetPropertyValue(ConfigConstants.PropertyAttackHitSound, "melee_hit");
		}
	}

	public string WeaponMissSound
	{
		get
		{
			return Weapon == null ? "melee_attack" : Weapon.GetPropertyValue(ConfigConstants.PropertyAttackMissSound, (string)null);
		}
	}

	public string WeaponPrefab
	{
		get
		{
			return Weapon == null ? null : Weapon.GetPropertyValue(ConfigConstants.PropertyPrefab, (string)null);
		}
	}

	public string WeaponHand
	{
		get
		{
			return Weapon == null ? "right" : Weapon.GetPropertyValue(ConfigConstants.PropertyHand, "right");
		}
	}

	public override string AnimationController
	{
		get
		{
			// Resource path of the animator controller; unarmed survivors and weapons without the
			// property both use SurvivorUnarmed.
			return "Survivors/" + (Weapon == null ? "SurvivorUnarmed" 
				: Weapon.GetPropertyValue(ConfigConstants.PropertySurvivorAttackAnimation, "SurvivorUnarmed"));
		}
	}

	public ItemType Weapon
	{
		get
		{
			return GetEquippedItem(ConfigConstants.EquipmentWeapon);
		}
	}

	public ItemType Armor
	{
		get
		{
			return GetEquippedItem(ConfigConstants.EquipmentArmor);
		}
	}

	public ItemType UsableItem
	{
		get
		{
			return GetEquippedItem(ConfigConstants.EquipmentUsable);
		}
	}

	public override float WalkAnimationSpeedMultiplier
	{
		get
		{
			return 2.55f;
		}
	}

	public override Region Region
	{
		get
		{
			return base.Region;
		}
		// The ability cache is cleared because the retreat ability depends on whether the new
		// region is the base region.
		protected set
		{
			base.Region = value;
			abilities = null;
		}
	}

	public string ModelName
	{
		get
		{
			return Type.ModelName;
		}
	}

	public string ModelPrefab
	{
		get
		{
			return "Survivors/" + ModelName;
		}
	}

	public SerializedColor BodyColor
	{
		get
		{
			return bodyColor;
		}
		set
		{
			bodyColor = value;
		}
	}

	public SerializedColor HairColor
	{
		get
		{
			return hairColor;
		}
		set
		{
			hairColor = value;
		}
	}

	public SerializedColor ShirtColor
	{
		get
		{
			return shirtColor;
		}
		set
		{
			shirtColor = value;
		}
	}

	public SerializedColor PantsColor
	{
		get
		{
			return pantsColor;
		}
		set
		{
			pantsColor = value;
		}
	}

	public SerializedColor ShoesColor
	{
		get
		{
			return shoesColor;
		}
		set
		{
			shoesColor = value;
		}
	}

	public string ShirtTexture
	{
		get
		{
			return shirtTexture;
		}
		set
		{
			shirtTexture = value;
		}
	}

	public string PantsTexture
	{
		get
		{
			return pantsTexture;
		}
		set
		{
			pantsTexture = value;
		}
	}

	public string ShirtModel
	{
		get
		{
			return shirtModel;
		}
		set
		{
			shirtModel = value;
		}
	}

	public string PantsModel
	{
		get
		{
			return pantsModel;
		}
		set
		{
			pantsModel = value;
		}
	}

	public string HairPrefab
	{
		get
		{
			return hairPrefab;
		}
		set
		{
			hairPrefab = value;
		}
	}

	public string HatPrefab
	{
		get
		{
			return hatPrefab;
		}
		set
		{
			hatPrefab = value;
		}
	}

	public string FaceName
	{
		get
		{
			return faceName;
		}
		set
		{
			faceName = value;
		}
	}

	public string MinimapSprite
	{
		get
		{
			return "minimap_survivor";
		}
	}

	/// <summary>
	/// The health, nutrition and energy caps come from the Skillset, so traits change them.
	/// </summary>
	public override float MaxHealth
	{
		get
		{
			return skills.MaxHealth;
		}
	}

	public float MaxNutrition
	{
		get
		{
			return skills.MaxNutrition;
		}
	}

	public float MaxEnergy
	{
		get
		{
			return skills.MaxEnergy;
		}
	}

	public float Energy
	{
		get
		{
			return energy;
		}
		// Clamps and notifies both the info display and DisplayInfo; direct field writes elsewhere
		// do neither.
		set
		{
			energy = Mathf.Clamp(value, 0f, MaxEnergy);
			DispatchInfoDisplayChanged();
			DisplayInfo.Changed(true);
		}
	}

	public float Nutrition
	{
		get
		{
			return nutrition;
		}
		set
		{
			nutrition = Mathf.Clamp(value, 0f, MaxNutrition);
			DispatchInfoDisplayChanged();
			DisplayInfo.Changed(true);
		}
	}

	public string DisplayName
	{
		get
		{
			return Name;
		}
	}

	/// <summary>
	/// Returns the enabledTasks list itself, not a copy; SetTaskPriority and ToggleEnableTask can
	/// replace it with a new list, which earlier callers will not see.
	/// </summary>
	public virtual List<string> TaskGroupIdsByPriority
	{
		get
		{
			return enabledTasks;
		}
	}

	public virtual List<string> AllTaskGroupIdsByPriority
	{
		get
		{
			return taskPriorities;
		}
	}

	/// <summary>
	/// Always null for survivors.
	/// </summary>
	public Dictionary<string, float> AiChances
	{
		get
		{
			return null;
		}
	}

	public StateMachine<Survivor> StateMachine
	{
		get
		{
			return stateMachine;
		}
	}

	public Skillset Skillset
	{
		get
		{
			return skills;
		}
	}

	public TowerRegionObject OccupyingTower
	{
		get
		{
			return GameState.Instance.allObjects.GetRegionObject(occupyingTowerUid) as TowerRegionObject;
		}
		set
		{
			occupyingTowerUid = value == null ? -1 : value.Uid;
		}
	}

	public bool IsCurrentlyDirectControl
	{
		get
		{
			// True while the stored deadline lies after the current game time; positive infinity
			// stays true for good.
			return directControlUntil > GameManager.Instance.TimeManager.GameTime;
		}
	}

	public bool IsConstantlyDirectControl
	{
		get
		{
			return float.IsInfinity(directControlUntil);
		}
		private set
		{
			directControlUntil = value ? float.PositiveInfinity : -1f;
		}
	}

	public bool IsIdle
	{
		get
		{
			// False during combat mode and before the state machine exists.
			return !GameManager.Instance.IsCombatMode && stateMachine != null && stateMachine.IsIdle;
		}
	}

	public override bool IsCrouching
	{
		get
		{
			// Only in combat mode, and only when some tile returned by the region's neighbour
			// search from this position has cover above 0.
			return GameManager.Instance.IsCombatMode && IsInCover ( MapPosition );
		}
	}

	public string WarningText
	{
		get
		{
			return Hungry && Tired ? "Survivor is hungry & tired" : Hungry ? "Survivor is hungry"
				: Tired ? "Survivor is tired" : string.Empty;
		}
	}

	public override string StateStr 
	{
		get
		{
			return this.StateMachine == null ? "null" : this.StateMachine.ActiveState.StateStr;
		}
	}

	public List<AbilityType> Abilities
	{
		get
		{
			// Built once and cached until the Region setter, EquipItem or EquippedItemUsed reset
			// it to null. Retreat comes first when outside the base region, then the usable item's
			// abilities.
			if(abilities == null)
			{
				abilities = new List<AbilityType>();

				// retreat ability
				if(this.Region != GameState.Instance.regions.BaseRegion)
				{
					abilities.Add(EntityTypeGetter<AbilityType>.GetEntityType(ConfigConstants.AbilityRetreat));
				}

				if(UsableItem != null)
				{
					abilities.AddRange(UsableItem.Abilities);
				}
			}

			return abilities;
		}
	}

	protected override float MaxSpeedRaw
	{
		get
		{
			// ConfMode or TrailerMode raise the type's speed by 1.5×.
			return ConfigUtils.ConfMode || ConfigUtils.TrailerMode ? Type.MaxSpeed * 1.5f : Type.MaxSpeed;
		}
	}

	#endregion

	#region Constructors

	private Survivor( SurvivorType survivorType, Vector3 worldPosition, string[] traits, string name ) : 
		base( name, worldPosition )
	{
		// The skills must exist before health, nutrition and energy are filled, because MaxHealth,
		// MaxNutrition and MaxEnergy read them; typeId must be set before RandomizeAppearance
		// reads Type.
		skills = new Skillset( traits );
		typeId = survivorType.Id;
		health = MaxHealth;
		nutrition = MaxNutrition;
		energy = MaxEnergy;
		RandomizeAppearance ();
	}

	private Survivor( ConfigEntity preset, Vector3 worldPosition ) :
		base( preset.GetValue( ConfigConstants.PropertyName ), worldPosition )
	{
		// Traits are a comma-separated list; the type id is set before any Type.Generate call uses
		// it.
		string[] traits = preset.GetValue( ConfigConstants.PropertyTraits ).Split ( new char[] { ',' } );
		skills = new Skillset ( traits );
		typeId = preset.GetValue( ConfigConstants.PropertyType );
		health = MaxHealth;
		nutrition = MaxNutrition;
		energy = MaxEnergy;
		// The preset's display colors must contain both body and hair entries, or the indexer
		// throws. Clothing is still generated from the type.
		Dictionary<string, Color> colors = ConfigUtils.ParseDictionary<Color> ( preset, ConfigConstants.PropertyDisplayColor );
		bodyColor = ( SerializedColor )colors[ ConfigConstants.PropertyBody ];
		hairColor = ( SerializedColor )colors[ ConfigConstants.PropertyHair ];
		shirtColor = ( SerializedColor ) Type.GenerateShirtColor ();
		pantsColor = ( SerializedColor ) Type.GeneratePantsColor ();
		shoesColor = ( SerializedColor ) Type.GenerateShoesColor ();
		shirtTexture = Type.GenerateShirtTexture ();
		pantsTexture = Type.GeneratePantsTexture ();
		shirtModel = Type.GenerateShirtModel ();
		pantsModel = Type.GeneratePantsModel ();

		// Optional hair and face lists from the preset; they stay null when the preset lacks the
		// entry and are passed to GenerateHairFace along with all current survivors.
		string[] hairs = null;
		if( preset.HasChild ( ConfigConstants.PropertyHair ) )
		{
			hairs = ConfigUtils.GetStringArray ( preset.GetValue ( ConfigConstants.PropertyHair ) );
		}

		string[] faces = null;
		if( preset.HasChild ( ConfigConstants.PropertyFace ) )
		{
			faces = ConfigUtils.GetStringArray ( preset.GetValue ( ConfigConstants.PropertyFace ) );
		}

		Type.GenerateHairFace ( GameState.Instance.allObjects.GetAllObjectsOfType<Survivor> ( AllObjects.GameObjectType.Creature ), out faceName, out hairPrefab, hairs, faces );
	}
	#endregion

	#region StaticMethods

	public static Survivor[] CreateStartingSurvivors( Vector3[] positions )
	{
		// The existing survivors are captured before creation, so the whole batch gets priorities
		// once, measured against only the survivors that were there before.
		IEnumerable<Survivor> existing = new List<Survivor> ( Utils.AllSurvivors );

		Survivor[] ret = new Survivor[ positions.Length ];
		for( int i = 0; i < positions.Length; ++i )
		{
			// setPriorities is false here because SetPrioritiesForNewSurvivors runs once for the
			// batch below.
			Survivor survivor = Survivor.CreateRegularSurvivor( positions[ i ], null, false );
			ret[i] = survivor;
		}
		SetPrioritiesForNewSurvivors( ret, existing );
		return ret;
	}

	public static Survivor CreateRandomSurvivor( Vector3 worldPosition, bool setPriorities = true )
	{
		// A preset is tried with PresetSurvivorChance; if none is available it falls back to a
		// regular random survivor.
		float random = UnityEngine.Random.value;
		if( random < PresetSurvivorChance )
		{
			Debug.LogFormat ( "Preset. Val: {0}; Chance: {1}", random, PresetSurvivorChance );
			Survivor survivor = Survivor.CreatePresetSurvivor ( worldPosition, null, setPriorities );
			if( survivor != null )
				return survivor;
		}

		return Survivor.CreateRegularSurvivor( worldPosition, null, setPriorities );
	}

	public static Survivor CreateRegularSurvivor( Vector3 worldPosition, string typeId = null, bool setPriorities = true)
	{
		IEnumerable<Survivor> existing = new List<Survivor> ( Utils.AllSurvivors );
		if( typeId == null )
		{
			// Random.Range with int bounds excludes the upper bound, so the index is always valid
			// for AllTypes.
			typeId = SurvivorType.AllTypes[ UnityEngine.Random.Range( 0, SurvivorType.AllTypes.Length ) ];
		}
		SurvivorType type = EntityTypeGetter<SurvivorType>.GetEntityType( typeId );
		// The type's name generator receives the names already in use.
		string name = type.GenerateName( existing.Select( x => x.Name ) );
		Survivor survivor = new Survivor( type, worldPosition, GetRandomTraits(), name );
		SurvivorCreated( survivor, setPriorities );
		return survivor;
	}

	public static Survivor CreatePresetSurvivor( Vector3 worldPosition, string presetId = null, bool setPriorities = true )
	{
		ConfigEntity preset = null;
		if( presetId == null )
		{
			// Select random preset
			ConfigEntity presetList = ConfigUtils.GeneralConfig.GetConfig( ConfigConstants.PresetSurvivors );
			// Presets whose name matches a current survivor are filtered out; each remaining
			// preset is weighted by its generate chance, defaulting to 1.
			HashSet<string> existingSurvivors = new HashSet<string>( Utils.AllSurvivors.Select( x => x.Name ) );
			IEnumerable<ConfigEntity> available = presetList.GetChildEntities().Where( x => !existingSurvivors.Contains( x.GetValue ( ConfigConstants.PropertyName ) ) );
			preset = ConfigUtils.GetRandomByChances<ConfigEntity>( available, x => float.Parse( x.GetValueOrDefault( ConfigConstants.PropertyGenerateChance, "1" ) ) );
		}
		else
		{
			// load preset by id
			preset = ConfigUtils.GeneralConfig.GetConfig( ConfigConstants.PresetSurvivors ).GetChild( presetId );
		}

		// Null when the id is not found or no preset was chosen; CreateRandomSurvivor relies on
		// this to fall back.
		if( preset == null )
			return null;

		Survivor survivor = new Survivor( preset, worldPosition );
		SurvivorCreated ( survivor, setPriorities );
		return survivor;
	}

	private static void SurvivorCreated( Survivor survivor, bool setPriorities )
	{
		// Snapshot taken before AddObject registers the new survivor, so it serves as the existing
		// set for the priority calculation.
		IEnumerable<Survivor> existing = new List<Survivor> ( Utils.AllSurvivors );
		GameState.Instance.allObjects.AddObject( survivor );
		if( setPriorities )
		{
			SetPrioritiesForNewSurvivors( new List<Survivor> { survivor }, existing );
		}

		// add to new group without a group
		for( int i = 1; i <= 10; ++i )
		{
			if( !GameState.Instance.survivorGroups.ContainsKey( i ) )
			{
				GameState.Instance.survivorGroups[ i ] = new List<long>();
				GameState.Instance.survivorGroups[ i ].Add( survivor.Uid );
				break;
			}
		}
	}

	public static void SetPrioritiesForNewSurvivors( IEnumerable<Survivor> newSurvivors, IEnumerable<Survivor> existingSurvivors )
	{
		var priorityCalculator = new TaskPriorityCalculator( newSurvivors, existingSurvivors );
		priorityCalculator.SetTaskPrioritiesToNewSurvivors();
	}

	private static string[] GetRandomTraits()
	{
		// The count is drawn from a range in the general config. Only traits with a chance above 0
		// can be picked, by weighted draw without replacement.
		int count = ConfigUtils.GetRandomFromRangeInt( ConfigUtils.GeneralConfig.GetValue( ConfigConstants.PathTraitCount ) );
		var available = new List<TraitType>( TraitType.AllTypes.Select( x => EntityTypeGetter<TraitType>.GetEntityType( x ) ).Where( x => x.Chance > 0f ) );
		string[] traits = new string[count];
		for( int i = 0; i < count; ++i )
		{
			// When the pool runs out, the array is cut to the i traits already chosen, so no null
			// entries remain.
			if( available.Count == 0 )
			{
				string[] temp = traits;
				traits = new string[i];
				for( int j = 0; j < i; ++j )
				{
					traits[j] = temp[j];
				}
				break;
			}

			TraitType selected = ConfigUtils.GetRandomByChances<TraitType>( available, x => x.Chance );
			traits[i] = selected.Id;
			available.Remove( selected );

			// A picked trait also removes the traits it cancels: with count 3 and a pool of two
			// that cancel each other, only 1 trait is returned.
			foreach( string cancled in selected.CancelsTraits )
			{
				available.Remove( EntityTypeGetter<TraitType>.GetEntityType( cancled ) );
			}
		}

		return traits;
	}

	#endregion

	#region PublicMethods

	/// <summary>
	/// The state machine is created lazily on the first tick. A survivor standing on an impassable
	/// tile is first sent to the nearest passable one. Needs are processed before the state
	/// executes, and dying in SimulateNeeds ends this method early.
	/// </summary>
	public void Simulate( float timePassed )
	{
		if( stateMachine == null )
		{
			stateMachine = new StateMachine<Survivor>( new SurvivorStateIdle( this ) );
			DispatchDisplayChanged();
		}

		if( !this.Region.GetTile( MapPosition ).IsPassable )
		{
			GotoNearestPassableTile();
		}

		SimulateNeeds( timePassed );
		if( health <= 0f )
			return;
		// Healing happens only after needs processing has left the survivor alive.
		Heal( HealRate * timePassed );

		// Needs change through direct field writes above, so the displays are refreshed here every
		// tick.
		DispatchInfoDisplayChanged();
		DisplayInfo.Changed( true );

		stateMachine.Execute( timePassed );
	}

	public override void Dead()
	{
		// After the base handling, the survivor is taken out of its region's survivor list and
		// deleted from allObjects, then the death clip plays.
		base.Dead();
		Region region = this.Region;
		if( region != null )
			region.survivors.RemoveSurvivor ( Uid );
		GameState.Instance.allObjects.DeleteObject( this );
		GameManager.Instance.SoundManager.PlayInteractionClip ( "survivor_death" );
	}

	public void PrepareForCombat()
	{
		// Drops the current task and any destination, then clears every state so no state keeps
		// running during combat.
		StopTask ();
		if( stateMachine != null )
		{
			stateMachine.RemoveAllStates ();
		}
	}

	public void StopTask()
	{
		if( Task != null )
		{
			TaskManager.UnassignTask( Task, this );
		}
		SetDestination( ( MapPosition )null, 0 );
	}

	public bool DoesMeetRestriction( string name, string value )
	{
		// Restriction name maps to a public method "Check" + name taking one string. For example,
		// "Injured" with "true" calls CheckInjured. An unknown name logs an error and fails the
		// restriction.
		MethodInfo method = this.GetType ().GetMethod ( "Check" + name );
		if( method == null )
		{
			Debug.LogError( "Can't test restriction: " + name );
			return false;
		}
		return ( bool )method.Invoke ( this, new object[] { value } );
	}

	/// <summary>
	/// Skips the excluded slot and empty slots, so GetEquipmentProperty only sums the other filled
	/// slots.
	/// </summary>
	public IEnumerable<ItemType> GetEquippedItems(string exclude)
	{
		return equipment
			.Where( x => x.Key != exclude && x.Value != null )
			.Select( x => EntityTypeGetter<ItemType>.GetEntityType( x.Value ) );
	}

	public ItemType GetEquippedItem( string slotId )
	{
		// Reading a slot that was never used registers it in the dictionary as empty.
		if( !equipment.ContainsKey( slotId ) )
		{
			equipment[ slotId ] = null;
		}

		string itemId = equipment[ slotId ];
		if( itemId == null )
			return null;

		return EntityTypeGetter<ItemType>.GetEntityType( itemId );
	}

	public void EquipItem( EquipmentSlotType slotType, ItemType item )
	{
		// The current item goes back to the shared inventory and the slot is cleared before the
		// new item is taken. If none can be removed, or item is null, the slot stays empty.
		ItemType currentlyEquipped = GetEquippedItem ( slotType.Id );
		if( currentlyEquipped != null )
		{
			GameState.Instance.inventory.AddItems( currentlyEquipped.Id, 1 );
		}

		equipment[ slotType.Id ] = null;

		if( item != null && GameState.Instance.inventory.RemoveItems( item.Id, 1, false ) > 0 )
		{
			equipment[slotType.Id] = item.Id;
		}

		abilities = null;

		// The skillset is told about what actually ended up in the slot, which may be null.
		skills.EquipItem ( slotType, GetEquippedItem( slotType.Id ) );
		DispatchDisplayChanged();
		DispatchInfoDisplayChanged();
	}

	public void EquippedItemUsed( string slotType )
	{
		ItemType item = GetEquippedItem( slotType );
		if( item == null )
		{
			Debug.LogErrorFormat( "{0} used item in slot {1} but its null", Name, slotType );
			return;
		}

		// Each use consumes one from the shared inventory; when less than one could be removed,
		// the slot is emptied and the ability cache and displays are reset.
		if( GameState.Instance.inventory.RemoveItems( item.Id, 1, false ) < 1 )
		{
			equipment[slotType] = null;
			abilities = null;
			DispatchDisplayChanged();
			DispatchInfoDisplayChanged();
			Debug.LogFormat( "Unequipping {0} from {1} cause not enough in inventory", item.Id, Name );
		}
	}

	public float GetSkillModifiedWorkDone( float work, Dictionary<string, float> skillset )
	{
		if( skillset.Count == 0 )
		{
			return work;
		}

		// Per-skill modifiers are summed, not multiplied, and the total scales the work; an empty
		// skillset leaves the work unchanged.
		float skillModifier = 0.0f;
		foreach( KeyValuePair<string, float> skill in skillset )
		{
			skillModifier += Formulas.ModifyWorkBySkill( skill.Value, skills.GetSkillLevel( skill.Key ) );
		}
		return work * skillModifier;
	}

	public void GainSkillExperience( float workAmount, Dictionary<string, float> skillset )
	{
		foreach( KeyValuePair<string, float> skill in skillset )
		{
			skills.GainExperience( skill.Key, workAmount, skill.Value, this );
		}
		DispatchDisplayChanged();
	}

	public float GetEfficiencyMultiplier( Dictionary<string, float> skillset )
	{
		if( skillset.Count == 0 )
		{
			// With no skills involved the efficiency is neutral at 1; otherwise it is the sum of
			// the per-skill modifiers.
			return 1;
		}

		float skillModifier = 0;
		foreach( KeyValuePair<string, float> skill in skillset )
		{
			skillModifier += Formulas.ModifyEfficiencyValueBySkill( skill.Value, skills.GetSkillLevel( skill.Key ) );
		}
		return skillModifier;
	}

	public void SetTaskPriority( string taskGroupId, int newPriority )
	{
		int currentPriority = taskPriorities.IndexOf( taskGroupId );
		taskPriorities.Remove( taskGroupId );

		// The target index is clamped to the list after removal. Moving c to 10 in [a,b,c] removes
		// it, clamps to 2 and appends it, giving [a,b,c].
		currentPriority = Mathf.Clamp( newPriority, 0, taskPriorities.Count );
		taskPriorities.Insert( currentPriority, taskGroupId );

		// enabledTasks is rebuilt in the new priority order, keeping only groups that were
		// enabled; an id not previously present is inserted but stays disabled.
		enabledTasks = taskPriorities.Where(group => enabledTasks.Contains(group)).ToList();

		RecalcTask();
	}

	public void ToggleEnableTask( string taskGroupId )
	{
		if( enabledTasks.Contains( taskGroupId ) )
		{
			enabledTasks.Remove( taskGroupId );
		}
		else
		{
			enabledTasks.Add( taskGroupId );
			// A re-enabled group is appended and then the list is re-sorted into priority order.
			enabledTasks = taskPriorities.Where(group => enabledTasks.Contains(group)).ToList();
		}

		RecalcTask();
	}

	public override void OnGameLoaded()
	{
		base.OnGameLoaded();
		// A save made before the first tick has no state machine, so one is created here before
		// its load hook runs.
		if( stateMachine == null )
		{
			stateMachine = new StateMachine<Survivor>( new SurvivorStateIdle( this ) );
		}
		stateMachine.OnGameLoaded();

		// Saves from an older build get any newly added task groups appended and enabled.
		if( GameManager.Instance.SaveGameVersion < ConfigUtils.VersionBuildNumber )
		{
			CheckAllPriorities();
		}
	}

	public void EatFood( Inventory foods )
	{
		foreach( InventoryItemStack stack in foods.Contents )
		{
			float nut = stack.Item.GetPropertyValue<float>( ConfigConstants.PropertyNutrition, 0f );
			// Adds nutrition × count for each stack, capped at MaxNutrition: three items worth 10
			// each at 25 give 55 out of 100.
			nutrition = Mathf.Min( nutrition + nut * stack.Count, MaxNutrition );
			string text = string.Format( "-{0}", stack.Count );
			GameManager.Instance.FeedbackSpawner.CreateIconFeedback( text, ConfigUtils.RedColor, this.Region, WorldPosition + Vector2.up, stack.Item.Sprite );
		}
		Debug.Log( Name + " ate some food" );
	}

	public void Regenerate( float energy )
	{
		// Only the upper bound is applied, and no display notification is sent.
		this.energy = Mathf.Min( this.energy + energy, MaxEnergy );
	}

	public void SetTaskPriorities( List<string> priorities )
	{
		// The given order comes first and is fully enabled; any group types it lacks are appended
		// at the end, also enabled.
		enabledTasks = new List<string>( priorities );
		taskPriorities = new List<string>( enabledTasks );

		foreach(string type in TaskGroupType.AllTypes)
		{
			if(!taskPriorities.Contains(type))
			{
				taskPriorities.Add(type);
				enabledTasks.Add(type);
			}
		}
	}

	public void OccupyTower( TowerRegionObject tower )
	{
		TowerRegionObject prev = OccupyingTower;
		if( prev != null )
		{
			// The previous tower is released before the new one is taken.
			prev.ClearOccupant();
		}

		OccupyingTower = tower;
		if( tower != null )
		{
			// When the target already has an occupant, an error is logged and the method returns
			// before OccupyBy and before hiding the survivor.
			if( tower.Occupant != null )
			{
				Debug.LogError( "Attempting to occupy an occupied tower" );
				return;
			}

			tower.OccupyBy( this );
			// Occupants are hidden while inside; UnoccupyTower shows them again.
			this.IsVisible = false;
		}
	}

	public void UnoccupyTower()
	{
		TowerRegionObject tower = OccupyingTower;
		if( tower != null )
		{
			tower.ClearOccupant();
			OccupyingTower = null;
			this.IsVisible = true;
		}
	}

	public void Rename( string newName )
	{
		name = newName;
		DispatchInfoDisplayChanged();
		DispatchDisplayChanged();
	}

	public void RecalcTask()
	{
		if( Task != null )
		{
			recalcTaskOnce = true;
		}
		GameManager.Instance.TasksChanged();
	}

	public void OrderMove(MapPosition destination)
	{
		ClearOrders();
		this.StateMachine.ChangeState( new SurvivorStateTravel( this, destination ) );

		// The deadline becomes the largest of now plus the override time, its previous value and
		// the next defense time plus 0.5. At time 100, override 30 and defense at 120 that gives
		// 130; infinity stays infinite.
		directControlUntil = Mathf.Max( GameManager.Instance.TimeManager.GameTime + MoveCommandOverrideTime,
			directControlUntil );
		directControlUntil = Mathf.Max( directControlUntil, GameState.Instance.orchestrator.NextDefenseTime + 0.5f );

		// Schedules task recalculation for when direct control ends, then requests one now.
		GameManager.Instance.SetRecalcTasksEvent( directControlUntil );
		GameManager.Instance.TasksChanged();
	}

	public void ClearOrders()
	{
		if( Task != null )
		{
			// Unassigns with a false flag, then clears every state; a permanent direct control is
			// kept, while a timed one is dropped.
			TaskManager.UnassignTask( Task, this, false );
		}

		this.StateMachine.RemoveAllStates();
		if( !IsConstantlyDirectControl )
		{
			directControlUntil = -1f;
		}
	}

	public void ToggleDirectControl()
	{
		// Switches the deadline between positive infinity and -1, then requests task
		// recalculation.
		IsConstantlyDirectControl = !IsConstantlyDirectControl;
		RecalcTask();
		DispatchDisplayChanged();
	}

	public void ReplaceTraits()
	{
		// New traits are drawn with the same rules as creation, then listeners are notified.
		skills.ReplaceTraits ( GetRandomTraits () );
		if( onTraitsChanged != null )
		{
			onTraitsChanged();
		}
	}
	#endregion

	#region PrivateMethods

	public void DebugStats()
	{
		string s = string.Empty;
		s += string.Format( "Survivor {0} stats:\n", Name );
		s += string.Format( "Damage: {0}\n", Damage );
		s += string.Format( "Attack Speed: {0}\n", AttackSpeed );
		s += string.Format( "Accuracy: {0}\n", Accuracy );
		s += string.Format( "Evasion: {0}\n", Evasion );
		s += string.Format( "Defense: {0}\n", Defense );
		s += string.Format( "BaseRange: {0}\n", BaseRange );
		s += string.Format( "Range: {0}\n", Range );
		Debug.Log( s );
	}

	public void SearchForFood()
	{
		// At most one eat task per survivor in the needs group; the task is created even when no
		// food is found, and that case raises a notification.
		if( GameState.Instance.tasks.HasTaskOfType<EatTask>( ConfigConstants.TaskGroupNeeds, this ) )
			return;

		var eatTask = GameState.Instance.tasks.CreateEatTask(this) as EatTask;
		if( eatTask.Foods.IsEmpty )
		{
			NotificationCenter.ErrorLog( string.Format( "{0} is hungry but found nothing to eat", Name ), this.MapPosition );
		}
	}

	public void SearchForBed()
	{
		// Like SearchForFood, a second sleep task is never queued while one exists.
		if( GameState.Instance.tasks.HasTaskOfType<SleepTask>( ConfigConstants.TaskGroupNeeds, this ) )
			return;

		GameState.Instance.tasks.CreateSleepTask(this);
	}

	public void RandomizeAppearance()
	{
		// Every appearance value is drawn fresh from the type; hair and face are chosen with all
		// current survivors passed in.
		bodyColor = ( SerializedColor )Type.GenerateBodyColor();

		hairColor = ( SerializedColor )Type.GenerateHairColor();

		shirtColor = ( SerializedColor )Type.GenerateShirtColor();

		pantsColor = ( SerializedColor )Type.GeneratePantsColor();

		shoesColor = ( SerializedColor )Type.GenerateShoesColor();

		shirtTexture = Type.GenerateShirtTexture();

		pantsTexture = Type.GeneratePantsTexture();

		shirtModel = Type.GenerateShirtModel();

		pantsModel = Type.GeneratePantsModel();

		hatPrefab = Type.GenerateHatPrefab();

		Type.GenerateHairFace( GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>( AllObjects.GameObjectType.Creature ), out faceName, out hairPrefab );
	}

	bool IsInCover( MapPosition position )
	{
		// Without a region the survivor is never in cover.
		if( this.Region == null ) return false;

		return this.Region.GetNeighbours ( position, 100, true, true ).Where ( x => x.CoverPercent > 0.0f ).Count() > 0;
	}

	private static float GetSurvivorConfigValue( string valueId )
	{
		// The key is the SurvivorConfig prefix plus the id; float.Parse throws on a missing or
		// non-numeric value.
		return float.Parse( ConfigParser.GetInstance( ConfigConstants.ConfigFileSurvivors ).GetValue( ConfigConstants.SurvivorConfig + valueId ) );
	}

	private static float GetSurvivorConfigValue( string needId, float difficultyMultiplier )
	{
		return GetSurvivorConfigValue( needId ) * difficultyMultiplier * GameState.Instance.effectManager.GetMultiplier( needId );
	}

	/// <summary>
	/// The main slot supplies a base value, or emptyValue when nothing is equipped or the item
	/// lacks the property. Other slots then add their value flatly. The tired penalty is applied
	/// once, to the total, so at zero energy a base of 50 with nothing added gives 50 × 0.4 = 20.
	/// </summary>
	private float GetEquipmentProperty( string mainSlotId, string property, float emptyValue, bool reduceOnTired )
	{
		float computed;
		ItemType item = GetEquippedItem( mainSlotId );
		if( item == null || !item.Properties.ContainsKey( property ) )
		{
			computed = emptyValue;
		}
		else
		{
			computed = float.Parse( item.Properties[ property ] );
		}

		foreach( ItemType slotItem in GetEquippedItems ( mainSlotId ) )
		{
			if( slotItem == null )
				continue;

			if( slotItem.Properties.ContainsKey ( property ) )
			{
				computed += float.Parse ( slotItem.Properties[ property ] );
			}
		}

		return GetEffectsModifiedValue ( computed, reduceOnTired );
	}

	private float GetEffectsModifiedValue( float value, bool reduceOnTired )
	{
		// The penalty needs energy at exactly 0, since SimulateNeeds never lets it go below 0.
		if( Energy <= 0 && reduceOnTired )
		{
			value *= 0.4f;
		}
		return value;
	}

	private float GetCombatMultiplier( string property )
	{
		// The local name shadows the field, so the skill levels are read through this.skills. No
		// combat skills means a neutral 1; otherwise the sum of modifiers.
		Dictionary<string, float> skills = ConfigUtils.GetCombatSkills( property );
		if( skills.Count == 0 )
		{
			return 1;
		}

		float skillModifier = 0;
		foreach( KeyValuePair<string, float> skill in skills )
		{
			skillModifier += Formulas.ModifyCombatValueBySkill( skill.Value, this.skills.GetSkillLevel( skill.Key ) );
		}

		return skillModifier;
	}

	private void GotoNearestPassableTile()
	{
		// Sets a direct destination to the closest passable tile and switches to a travel state
		// toward it.
		MapPosition passable = this.Region.GetClosestPassableTile( this.MapPosition );
		SetDestination( passable, 0, true );
		stateMachine.ChangeState( new SurvivorStateTravel( this, passable ) );
	}

	private float GetBonusRange()
	{
		// Only an occupied tower adds range; otherwise 0.
		if( OccupyingTower != null )
		{
			return OccupyingTower.TowerType.BonusRange;
		}
		return 0f;
	}

	private void SimulateNeeds( float timePassed )
	{
		nutrition = Mathf.Max( 0f, nutrition - HungerRate * timePassed );
		energy = Mathf.Max( 0f, energy - EnergyDrain * timePassed );
		// Example: DrinkRate 0.1 over 12 time units adds 1.2; one water removed leaves 0.2, but
		// with no water it stays at 1.2 and ThirstyDamageRate × 12 damage is dealt.
		accumulatedDrink += timePassed * DrinkRate;
		if( accumulatedDrink > 1f )
		{
			long quaffed = GameState.Instance.inventory.RemoveItems( "water", Mathf.FloorToInt( accumulatedDrink ) );
			accumulatedDrink -= quaffed;
			if( accumulatedDrink > 1f )
			{
				TakeDamage( ThirstyDamageRate * timePassed );
			}
		}
		if( nutrition <= 0f )
		{
			TakeDamage( HungryDamageRate * timePassed );
		}
		// When both needs are unmet, the death message names thirst before hunger.
		if( health <= 0f )
		{
			if( accumulatedDrink > 1f )
			{
				NotificationCenter.ErrorLog( TextUtils.GetText( "survivor.dead.thirst", true, Name ), MapPosition);
			}
			else if( nutrition <= 0f )
			{
				NotificationCenter.ErrorLog( TextUtils.GetText( "survivor.dead.hunger", true, Name ), MapPosition);
			}
			Dead();
			return;
		}

		// The search thresholds sit above Hungry and Tired, so eat and sleep tasks are requested
		// early.
		if( nutrition < EatTaskThreshold )
		{
			SearchForFood();
			GameState.Instance.tutorialManager.ShowHelpIfUnseen( ConfigConstants.HelpIdNeeds );
		}
		if( energy < SleepThreshold )
		{
			SearchForBed();
			GameState.Instance.tutorialManager.ShowHelpIfUnseen( ConfigConstants.HelpIdNeeds );
		}
	}

	private void CheckAllPriorities()
	{
		// Same appending as the tail of SetTaskPriorities; existing order is kept and new groups
		// go last, enabled.
		foreach( string type in TaskGroupType.AllTypes )
		{
			if( !taskPriorities.Contains( type ) )
			{
				taskPriorities.Add( type );
				enabledTasks.Add( type );
			}
		}
	}
	#endregion

	#region Checkers

	public bool CheckInjured( string value )
	{
		// "true" passes while health is below max and "false" passes at full health; bool.Parse
		// throws on any other text.
		return bool.Parse( value ) == ( health < MaxHealth );
	}

	#endregion

	#region Interfaces

	/// <summary>
	/// The ICombatant members below only forward to the inherited Creature members of the same
	/// name.
	/// </summary>
	bool ICombatant.SetDestination( MapPosition target, int distance )
	{
		return SetDestination( target, distance );
	}

	bool ICombatant.SetDestination( MapPosition target, int distance, bool direct )
	{
		return SetDestination( target, distance, direct );
	}

	bool ICombatant.SetDestinationObject( RegionObject target, int distance )
	{
		return SetDestinationObject( target, distance );
	}

	bool ICombatant.MoveTowardsTarget( float moveTime )
	{
		return MoveTowardsTarget( moveTime );
	}

	void ICombatant.AddedToRegion( Region region )
	{
		AddedToRegion( region );
	}

	void ICombatant.Heal( float amount )
	{
		Heal( amount );
	}

	float ICombatant.Health
	{
		get
		{
			return Health;
		}
		set
		{
			Health = value;
		}
	}

	bool ICombatant.Incapacitated
	{
		get
		{
			return Incapacitated;
		}
	}

	Vector2 ICombatant.WorldPosition
	{
		get
		{
			return WorldPosition;
		}
	}

	event Action ICombatant.onPathChanged
	{
		add
		{
			onPathChanged += value;
		}
		remove
		{
			onPathChanged -= value;
		}
	}

	event Action<MapPosition, MapPosition> ICombatant.onPositionChanged
	{
		add
		{
			onPositionChanged += value;
		}
		remove
		{
			onPositionChanged -= value;
		}
	}

	List<MapPosition> ICombatant.Path
	{
		get
		{
			return Path;
		}
	}

	int ICombatant.GroupNumber
	{
		get
		{
			return GroupNumber;
		}
	}

	bool ICombatant.Moving
	{
		get
		{
			return Moving;
		}
		set
		{
			Moving = value;
		}
	}

	long ICombatant.Uid
	{
		get
		{
			return Uid;
		}
	}

	float ICombatant.AnimationSpeedNormalized
	{
		get
		{
			return AnimationSpeedNormalized;
		}
	}

	bool ICombatant.IsVisible
	{
		get
		{
			return IsVisible;
		}
	}

	event Action ICombatant.onDeleted
	{
		add
		{
			onDeleted += value;
		}
		remove
		{
			onDeleted -= value;
		}
	}

	event Action ICombatant.onDisplayChanged
	{
		add
		{
			onDisplayChanged += value;
		}
		remove
		{
			onDisplayChanged -= value;
		}
	}

	SlabBase IInfoSlab.Prefab
	{
		get
		{
			return Prefab;
		}
	}
	#endregion

	/// <summary>
	/// Lazily built ability list; null means stale, and it is not saved.
	/// </summary>
	[NonSerialized]
	private List<AbilityType> abilities;
}

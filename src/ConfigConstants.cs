/*
 * Holds, as static strings, the keys and paths the game uses to read its configuration: single
 * property names, base names of configuration files, and dotted paths that join a root such as
 * "config" or "displaymetadata" to a property. Some paths are built during type initialization by
 * concatenating earlier fields, so their values depend on those fields and on the order in which
 * they are declared. The class also maps each listed difficulty setting to its key. It holds fixed
 * ids for skills, action groups, items, objects, abilities, effects and help topics. It has no
 * methods and no state beyond these values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has all the property names used in the configuration files for the game.
/// </summary>
public static class ConfigConstants
{
    /*
	 * Global Property Names
	 */
    public static readonly string PropertySprite = "sprite";
    /// <summary>
    /// Property keys in this block are single names with no dots. They name a field inside whatever
    /// entry is being read, not a full path from a file's root, so the same key can be read from
    /// many different entries.
    /// </summary>
    public static readonly string PropertyIcon = "icon";

    public static readonly string PropertyName = "name";
    public static readonly string PropertyDescription = "description";

    public static readonly string PropertyPosition = "position";

    public static readonly string PropertyZPosition = "zposition";

    public static readonly string PropertyTags = "tags";

    /// <summary>
    /// The field name speaks of event chances, but the stored key is "events". Configuration
    /// lookups only ever see the string value.
    /// </summary>
    public static readonly string PropertyEventChances = "events";

    /// <summary>
    /// This key is one word with no separator, like most keys here. Code compares the whole string,
    /// so "generatechance" and a spaced or dotted variant would be different keys.
    /// </summary>
    public static readonly string PropertyGenerateChance = "generatechance";

    public static readonly string PropertyLoot = "loot";

    public static readonly string PropertyActions = "actions";
    /// <summary>
    /// PropertyActions above holds the plural "actions" and this field holds the singular "action".
    /// They are distinct keys, so swapping the two fields would read a different field of an entry.
    /// </summary>
    public static readonly string PropertyAction = "action";
    public static readonly string PropertyActionGroup = "actiongroup";
    public static readonly string PropertyActionButton = "actionbutton";
    public static readonly string PropertyPriority = "priority";

    // This is just an alias for actions for the purpose of readability
    //  in the NPC.json file.
    public static readonly string PropertyMissions = "missions";

    /// <summary>
    /// "label" and "verb" below are separate keys, so an entry may carry either one, both or
    /// neither.
    /// </summary>
    public static readonly string PropertyLabel = "label";

    public static readonly string PropertyVerb = "verb";

    public static readonly string PropertyWork = "work";

    /// <summary>
    /// The required-research key is "research", the same text as ActionGroupResearch and
    /// HelpIdResearch further down. String comparison cannot tell these apart, so which meaning
    /// applies depends only on where the value is looked up.
    /// </summary>
    public static readonly string PropertyRequiredResearch = "research";

    /// <summary>
    /// The stored key is the short form "station", not the longer word in the field name.
    /// </summary>
    public static readonly string PropertyRequiredWorkstation = "station";

    public static readonly string PropertyCosts = "costs";

    /// <summary>
    /// Height, width and size are three independent keys, and nothing in this class links "size" to
    /// the other two.
    /// </summary>
    public static readonly string PropertyHeight = "height";
    public static readonly string PropertyWidth = "width";
    public static readonly string PropertySize = "size";

    public static readonly string PropertyPassable = "passable";

    public static readonly string PropertyShotBlocking = "shotblocking";

    /// <summary>
    /// "interior" and "exterior" are separate keys, and nothing here makes them exclusive of one
    /// another.
    /// </summary>
    public static readonly string PropertyInterior = "interior";
    public static readonly string PropertyExterior = "exterior";

    public static readonly string PropertyCover = "cover";

    public static readonly string PropertyGenerateAttribute = "generateattribute";

    public static readonly string PropertyProperties = "properties";

    public static readonly string PropertySound = "sound";
    public static readonly string PropertyCompleteSound = "completesound";
    public static readonly string PropertySoundLoop = "soundloop";
    /// <summary>
    /// Keys are matched as the literal text stored here. Editing this value in this class alone
    /// changes which configuration entries it finds, while the files keep their existing spelling.
    /// </summary>
    public static readonly string PropertySoundOnAnimationEnd = "soundonanimaiton";
    public static readonly string PropertyClip = "clip";
    public static readonly string PropertyInterval = "interval";
    public static readonly string PropertyTint = "tint";
    public static readonly string PropertyOffset = "offset";
    public static readonly string PropertyAnimation = "animation";
    public static readonly string PropertyAiType = "aitype";
    public static readonly string PropertyDirectional = "directional";
    public static readonly string PropertyDynamicSprite = "dynamicsprite";
    public static readonly string PropertyAttackAnimation = "attackanimation";
    public static readonly string PropertyAttackSound = "attacksound";
    public static readonly string PropertyAttackHitSound = "attackhitsound";
    public static readonly string PropertyAttackMissSound = "attackmisssound";

    public static readonly string PropertyObscuring = "obscuring";

    public static readonly string PropertyDisplayOrder = "displayorder";
    public static readonly string PropertyDisplayColor = "color";

    public static readonly string PropertyAmount = "amount";

    public static readonly string PropertyTaskPriorities = "taskpriorities";

    public static readonly string PropertyClass = "class";

    public static readonly string PropertyIsResource = "isresource";

    public static readonly string PropertyIsDestructible = "destructible";
    /// <summary>
    /// PropertyIsBuilding holds the key "isfloor". Only that key text reaches configuration
    /// lookups, so the field name has no effect on what is read.
    /// </summary>
    public static readonly string PropertyIsBuilding = "isfloor";

    public static readonly string PropertyResource = "resource";

    public static readonly string PropertyPrefab = "prefab";

    public static readonly string PropertyHand = "hand";

    public static readonly string PropertySurvivorAttackAnimation = "survivorattackanimation";

    public static readonly string PropertyDifficultyValue = "difficultyval";

    /// <summary>
    /// The minimum and maximum difficulty keys are separate properties. Nothing in this class ties
    /// them together or requires one to be below the other.
    /// </summary>
    public static readonly string PropertyMinimumDifficulty = "mindifficulty";
    public static readonly string PropertyMaximumDifficulty = "maxdifficulty";

    public static readonly string PropertyEnemyGenerationMethod = "enemygen";

    public static readonly string PropertyWalkAnimationSpeedMultiplier = "walkanimationspeed";
    /// <summary>
    /// PropertyMaxSpeed holds "walkspeed", next to the animation multiplier key
    /// "walkanimationspeed". The two keys differ only in the middle word.
    /// </summary>
    public static readonly string PropertyMaxSpeed = "walkspeed";

    public static readonly string PropertyMinimapIcon = "minimapsprite";

    public static readonly string PropertyRemoveFromInventoryOnEquip = "removeonequip";

    public static readonly string PropertyShowInInventory = "showininventory";

    public static readonly string PropertyEffect = "effect";

    /// <summary>
    /// These four need-rate keys are also appended to SurvivorConfig near the end of the class to
    /// form full paths. Changing a value here therefore changes both the per-entry key and the
    /// matching survivor path.
    /// </summary>
    public static readonly string PropertyHungerRate = "hungerrate";
    public static readonly string PropertyEnergyDrain = "energydrain";
    public static readonly string PropertyHealRate = "healrate";
    public static readonly string PropertyDrinkRate = "drinkrate";

    public static readonly string PropertyWorkSpeed = "workspeed";

    public static readonly string PropertyGeneratedTasks = "generatedtasks";

    public static readonly string PropertyAchievements = "achievements";

    public static readonly string PropertyOngoingPrefab = "ongoingprefab";

    public static readonly string PropertyCancels = "cancels";

    public static readonly string PropertyAwarenessChange = "awarenessadd";

    /// <summary>
    /// These four short keys ("type", "obj", "distance", "duration") are generic. Their meaning
    /// comes only from the entry they are read from.
    /// </summary>
    public static readonly string PropertyType = "type";
    public static readonly string PropertyObject = "obj";
    public static readonly string PropertyDistance = "distance";
    public static readonly string PropertyDuration = "duration";

    public static readonly string PropertySaveOnStart = "saveonstart";
    public static readonly string PropertySaveOnEnd = "saveonend";

    public static readonly string PropertyDifficulty = "difficulty";

    public static readonly string PropertyItems = "items";

    public static readonly string PropertyCondition = "condition";

    public static readonly string PropertyTraits = "traits";

    public static readonly string PropertySkills = "skills";

    public static readonly string PropertyAttributes = "attributes";

    /// <summary>
    /// The combat and need stat keys in this block are bare names. The same texts, such as
    /// "accuracy" or "health", can be read from any entry that carries them.
    /// </summary>
    public static readonly string PropertyDamage = "damage";
    public static readonly string PropertyRange = "range";
    public static readonly string PropertyAttackSpeed = "attackspeed";
    public static readonly string PropertyAccuracy = "accuracy";
    public static readonly string PropertyHealth = "health";
    public static readonly string PropertyEnergy = "energy";
    public static readonly string PropertyNutrition = "nutrition";
    public static readonly string PropertyEvade = "evade";
    public static readonly string PropertyDefense = "defense";

    /// <summary>
    /// "requirements" and "restrictions" are distinct keys that sit next to each other and differ
    /// only in the word itself.
    /// </summary>
    public static readonly string PropertyRequirements = "requirements";
    public static readonly string PropertyRestrictions = "restrictions";

    public static readonly string PropertyTriggerAnimation = "triggeranimation";

    public static readonly string PropertyEffectPrefabs = "effectprefabs";

    public static readonly string PropertyEffectSounds = "effectsounds";

    public static readonly string PropertyDefaultAutocraft = "defaultautocraft";

    public static readonly string PropertyValue = "value";

    public static readonly string PropertyChoices = "choices";

    /// <summary>
    /// The text "default" is also held by MetadataDefault and KeywordDefault. All three compare
    /// equal as strings.
    /// </summary>
    public static readonly string PropertyDefault = "default";

    public static readonly string PropertyNext = "next";

    public static readonly string PropertyTrigger = "trigger";

    public static readonly string PropertyBody = "body";

    /// <summary>
    /// Appearance keys come in pairs such as "shirttexture" and "shirtmodel". Each is a separate
    /// key, so a texture entry and a model entry are read independently.
    /// </summary>
    public static readonly string PropertyHair = "hair";
    public static readonly string PropertyHat = "hat";
    public static readonly string PropertyShirt = "shirt";
    public static readonly string PropertyPants = "pants";
    public static readonly string PropertyShoes = "shoes";
    public static readonly string PropertyShirtTexture = "shirttexture";
    public static readonly string PropertyPantsTexture = "pantstexture";
    public static readonly string PropertyShirtModel = "shirtmodel";
    public static readonly string PropertyPantsModel = "pantsmodel";

    public static readonly string PropertyFace = "face";
    /*
	 * Configuration file names, minus the extension
	 */
    public static readonly string ConfigFileGeneral = "Config";
    /// <summary>
    /// General, survivors and combat configuration all resolve to the same base name "Config", so
    /// all three read from one file. To point one of them elsewhere, change only that field.
    /// </summary>
    public static readonly string ConfigFileSurvivors = "Config";
    public static readonly string ConfigFileCombat = "Config";
    public static readonly string ConfigFileWorld = "World";
    public static readonly string ConfigFileItems = "Items";
    /// <summary>
    /// ConfigFileCrafting copies ConfigFileItems during initialization, giving "Items". Static
    /// fields initialize in text order, so the source must stay declared above this line; a source
    /// declared later would still be null here.
    /// </summary>
    public static readonly string ConfigFileCrafting = ConfigFileItems;
    public static readonly string ConfigFileDisplayMetadata = "DisplayMetadata";
    public static readonly string ConfigFileResearch = "Research";
    public static readonly string ConfigFileObjects = "Objects";
    public static readonly string ConfigFileAbilities = "Abilities";
    public static readonly string ConfigFileEffects = "Effects";
    public static readonly string ConfigFileStatusEffects = "StatusEffects";
    public static readonly string ConfigFileTexts = "Texts";
    public static readonly string ConfigFileModConfig = "ModConfig";
    public static readonly string ConfigFileEvents = "Events";
    public static readonly string ConfigFileMissions = "Missions";

    /*
	 * Paths in Display Metadata Configuration.
	 */
    public static readonly string MetadataCreature = "displaymetadata.creature";
    /// <summary>
    /// These two hold bare names with no "displaymetadata" prefix, unlike MetadataCreature above.
    /// They are names to be looked up below another path, not full paths on their own.
    /// </summary>
    public static readonly string MetadataDefault = "default";
    public static readonly string MetadataLocationIndicator = "locationindicator";

    public static readonly string MetadataColor = "displaymetadata.color";
    /// <summary>
    /// The color names from here to the heal-target bar are bare names without the MetadataColor
    /// prefix. The two entries after them are instead full paths built from MetadataColor.
    /// </summary>
    public static readonly string MetadataColorBarRed = "barred";
    public static readonly string MetadataColorBarGreen = "bargreen";
    public static readonly string MetadataColorDarkGreen = "darkgreen";
    public static readonly string MetadataColorDisabled = "disabled";
    public static readonly string MetadataColorDisabledText = "disabledtext";
    public static readonly string MetadataColorBarColorless = "barcolorless";
    public static readonly string MetadataColorLabelEnemy = "labelenemy";
    public static readonly string MetadataColorLabelSurvivor = "labelsurvivor";
    public static readonly string MetadataColorResearchText = "researchtext";
    public static readonly string MetadataColorSelectedTab = "selectedtab";
    public static readonly string MetadataColorHealTarget = "healtargetbar";

	/// <summary>
	/// This value is built by concatenation: MetadataColor + ".minimapunexplored" gives
	/// "displaymetadata.color.minimapunexplored". It depends on MetadataColor being declared
	/// earlier in the class.
	/// </summary>
	public static readonly string MetadataColorMinimapUnexplored = MetadataColor + ".minimapunexplored";
	public static readonly string MetadataColorNewGameUnselectedDifficulty = MetadataColor + ".newgameunselecteddifficulty";

    public static readonly string MetadataDeathAnimationTimeout =
        "displaymetadata.creaturedeadtimeout";

    public static readonly string MetadataPathWidth = "displaymetadata.path.width";

    /// <summary>
    /// The blood puddle and sandstorm paths start at their own roots rather than "displaymetadata".
    /// They are read from wherever those roots live.
    /// </summary>
    public static readonly string MetadataBloodPuddleSprites = "bloodpuddle.sprite";
    public static readonly string MetadataSandstormSprites = "sandstorm.sprite";

    /// <summary>
    /// All three grass pause paths spell out "grasspause." in each literal. Renaming that prefix
    /// means editing all three lines.
    /// </summary>
    public static readonly string MetadataGrassAnimationPauseInterval = "grasspause.interval";
    public static readonly string MetadataGrassAnimationPauseTime = "grasspause.time";
    public static readonly string MetadataGrassAnimationPauseEaseTime = "grasspause.easetime";

    public static readonly string MetadataRange = "displaymetadata.rangecircle";
    /// <summary>
    /// Each range path appends a suffix to MetadataRange. For example, MetadataRange + ".width"
    /// gives "displaymetadata.rangecircle.width".
    /// </summary>
    public static readonly string MetadataRangeWidth = MetadataRange + ".width";
    public static readonly string MetadataRangeInternalDelta = MetadataRange + ".internaldelta";
    public static readonly string MetadataRangeExternalDelta = MetadataRange + ".externaldelta";
    public static readonly string MetadataRangeRotateSpeed = MetadataRange + ".rotatespeed";

    public static readonly string MetadataPlacementPreview =
        "displaymetadata.placementpreview";

    /// <summary>
    /// Availability colors and range share MetadataPlacementPreview as their prefix. The available
    /// color path is "displaymetadata.placementpreview.availablecolor".
    /// </summary>
    public static readonly string MetadataPlacementPreviewAvailableColor =
        MetadataPlacementPreview + ".availablecolor";

    public static readonly string MetadataPlacementPreviewUnavailableColor =
        MetadataPlacementPreview + ".unavailablecolor";

    public static readonly string MetadataPlacementPreviewAvailabilityRange =
        MetadataPlacementPreview + ".availabilityrange";

    public static readonly string MetadataPathShadowsActive = "displaymetadata.shadows.active";
    public static readonly string MetadataHighlightShaderValue = "displaymetadata.highlight.shadervalue";

    /// <summary>
    /// GeneralConfigRoot is "config". Many later literals such as "config.combatgen" spell out that
    /// root by hand, and only PathStartBuildResources is built from this field. Changing the root
    /// here leaves those literals unchanged.
    /// </summary>
    public static readonly string GeneralConfigRoot = "config";

    public static readonly string StartItems = "startitems";

    /// <summary>
    /// PathStartBuildResources evaluates to "config.startitemsbuild". StartItems above stays the
    /// bare key "startitems".
    /// </summary>
    public static readonly string PathStartBuildResources =
        ConfigConstants.GeneralConfigRoot + ".startitemsbuild";

    public static readonly string SkillLevelCosts = "skilllevelcost";

    /*
	 * Configuration constants in Config.json.
	 */
    public static readonly string CombatGen = "config.combatgen";

    public static readonly string StartingSurvivorsCount = "config.startsurvivors";

    public static readonly string MaxSurvivorsInMission = "maxsurvivorsinmission";
    /// <summary>
    /// MaxSurvivorsInMission is the bare key. Its path adds the "config." prefix by concatenation,
    /// giving "config.maxsurvivorsinmission".
    /// </summary>
    public static readonly string MaxSurvivorsInMissionPath = "config." + MaxSurvivorsInMission;

    /// <summary>
    /// These survivor paths write out the "survivors.config." prefix by hand. That is the same text
    /// SurvivorConfig holds near the end of the class.
    /// </summary>
    public static readonly string HealPerMedicine = "survivors.config.healpermedicine";
    public static readonly string HealPerSecondMedicine = "survivors.config.healpersecondmedicine";
    public static readonly string EnergyPerSecondSleep = "survivors.config.energypersecondsleep";
    public static readonly string HealPerSecondSleep = "survivors.config.healpersecondsleep";

    public static readonly string MoveCommandOverrideTime =
        "survivors.config.movecommandoverridetime";

    public static readonly string TravelFoodCost = "config.travelfoodcost";

    /// <summary>
    /// TravelFoodCostDivisors and DefenseDifficultyDivisors both hold "divisors". They are relative
    /// names to read below TravelFoodCost or DefenseDifficulty.
    /// </summary>
    public static readonly string TravelFoodCostDivisors = "divisors";

    /// <summary>
    /// The event system keys are bare names with no path and no prefix constant. The caller decides
    /// which entry they are read from.
    /// </summary>
    public static readonly string EventSystemRequiredScore = "requiredscore";

    public static readonly string EventSystemScorePerSec = "scorepersecond";

    public static readonly string EventSystemStartTime = "starttime";

    public static readonly string EventSystemChances = "chances";

    public static readonly string EnemyDifficulty = "config.enemydifficulty";

    /// <summary>
    /// "groupcount" is a relative name, not a path, so it gives no value without a parent entry
    /// such as EnemyDifficulty.
    /// </summary>
    public static readonly string EnemyDifficultyGroupcount = "groupcount";

    public static readonly string DefenseDifficulty = "config.defensedifficulty";

    public static readonly string DefenseDifficultyDivisors = "divisors";

    /// <summary>
    /// DefenseBaseDifficulty evaluates to "config.defensedifficulty.basedifficulty".
    /// MissionBaseDifficulty and RescueDifficultyBaseDifficulty reuse the same "basedifficulty"
    /// suffix under their own roots.
    /// </summary>
    public static readonly string DefenseBaseDifficulty =
        ConfigConstants.DefenseDifficulty + ".basedifficulty";

    public static readonly string Awareness = "config.awareness";

    /// <summary>
    /// Each awareness path is built from Awareness, giving for example
    /// "config.awareness.minattackseparation". The suffix "minattackseparation" is also the id
    /// stored for TimeBetweenAttacks in DifficultySettingIds.
    /// </summary>
    public static readonly string AwarenessMinAttackSeparation =
        ConfigConstants.Awareness + ".minattackseparation";

    public static readonly string AwarenessTimeChanceDivisor =
        ConfigConstants.Awareness + ".timechancedivisor";

    public static readonly string AwarenessTimeChanceFactor =
        ConfigConstants.Awareness + ".timechancefactor";

    public static readonly string AwarenessChanceFactor =
        ConfigConstants.Awareness + ".awarenesschancefactor";

    public static readonly string AwarenessMaxValue = ConfigConstants.Awareness + ".maxawareness";

    public static readonly string AwarenessGrowthBase =
        ConfigConstants.Awareness + ".growthbase";

    public static readonly string MissionDifficulty = "config.missiondifficulty";

    /// <summary>
    /// MissionDifficultyDistanceMultiplier is the bare name "distancemul". Unlike
    /// MissionBaseDifficulty below, it is not joined to MissionDifficulty.
    /// </summary>
    public static readonly string MissionDifficultyDistanceMultiplier = "distancemul";

    public static readonly string MissionBaseDifficulty =
        ConfigConstants.MissionDifficulty + ".basedifficulty";

    public static readonly string RescueDifficulty = "config.rescuedifficulty";

    /// <summary>
    /// The rescue difficulty paths are all built from RescueDifficulty. For example, the defense
    /// multiplier path becomes "config.rescuedifficulty.defensemultiplier".
    /// </summary>
    public static readonly string RescueDifficultyDefenseMultiplier =
        ConfigConstants.RescueDifficulty + ".defensemultiplier";

    public static readonly string RescueDifficultySurvivorMultiplier =
        ConfigConstants.RescueDifficulty + ".survivorcountmultiplier";

    public static readonly string RescueDifficultyBaseDifficulty =
        ConfigConstants.RescueDifficulty + ".basedifficulty";

    public static readonly string RescueDifficultyMinimumDifficulty =
        ConfigConstants.RescueDifficulty + ".minimumdifficulty";

    public static readonly string TimeFactorSimulation = "config.simulationtimefactor";

    public static readonly string TimeFactorCombat = "config.combattimefactor";

    /// <summary>
    /// The walk-speed adjustment paths sit directly under "config", not under the matching time
    /// factor paths.
    /// </summary>
    public static readonly string TimeFactorSimulationWalkAdjust =
        "config.simulationwalkspeedadjustment";

    public static readonly string TimeFactorCombatWalkAdjust = "config.combatwalkspeedadjustment";

    public static readonly string PresetSurvivorChance = "config.presetsurvivorchance";

    public static readonly string PresetSurvivors = "survivors.preset";

    /// <summary>
    /// This path is stored with capital letters in "enemyAiFrameFrequency", unlike the other
    /// "config." paths in this class. It is matched exactly as written.
    /// </summary>
    public static readonly string EnemyAiFrameFrequency = "config.enemyAiFrameFrequency";

    public static readonly string Difficulty = "config.difficulty";

    /// <summary>
    /// The three difficulty names are bare values, not paths. They are compared against text, not
    /// used as lookup paths.
    /// </summary>
    public static readonly string DifficultyNormal = "normal";

    public static readonly string DifficultyEasy = "easy";

    public static readonly string DifficultyCasual = "casual";

    /// <summary>
    /// Maps seven GameDifficulty.DifficultySetting values to their configuration ids. Reading
    /// through the indexer with a setting that has no entry throws KeyNotFoundException, while
    /// TryGetValue returns false. Adding a setting to the enum therefore also needs an entry here
    /// if it is ever read this way.
    /// </summary>
    public static Dictionary<GameDifficulty.DifficultySetting, string> DifficultySettingIds =
         new Dictionary<GameDifficulty.DifficultySetting, string>()
         {
             {GameDifficulty.DifficultySetting.DefenseGrowth, "defensedifficultygrowthmul"},
             {GameDifficulty.DifficultySetting.Needs, "needsratemul"},
             {GameDifficulty.DifficultySetting.WorkSpeed, "taskworkratemul"},
             {GameDifficulty.DifficultySetting.EnemyValue, "enemyvaluemul"},
             {GameDifficulty.DifficultySetting.EnemyDamage, "enemydamage"},
             {GameDifficulty.DifficultySetting.AwarenessGrowth, "awarenessgrowth"},
             {GameDifficulty.DifficultySetting.TimeBetweenAttacks, "minattackseparation"},
         };

    /*
	 * Skill type ids from Items.json config file.
	 */

    public static readonly string SkillGathering = "gathering";
    /// <summary>
    /// The skill ids are compared as plain strings. They must equal the ids in the items file
    /// exactly.
    /// </summary>
    public static readonly string SkillScience = "science";
    public static readonly string SkillCrafting = "crafting";
    public static readonly string SkillFarming = "farming";
    public static readonly string SkillConstruction = "construction";
    public static readonly string SkillCombat = "combat";
    public static readonly string SkillOccult = "occult";

    // Constant values used to refer to action groups.
    public static readonly string ActionGroupResearch = "research";
    /// <summary>
    /// The action group ids are "research" and "occultresearch". The first is the same text as
    /// PropertyRequiredResearch and HelpIdResearch.
    /// </summary>
    public static readonly string ActionGroupOccultResearch = "occultresearch";

    /*
	 * Survivor need item constants.
	 */
    public static readonly string ItemMedicine = "medicine";
    public static readonly string ItemWater = "water";

    /*
	 * Misc. constants.
	 */
    public static readonly string ItemScraps = "scraps";

    /*
	 *  Research item names.
	 */
    public static readonly string ItemScience = "physics1";
    /// <summary>
    /// The research item ids are "physics1" and "occult1". Only these values, not the field names,
    /// are matched against item ids.
    /// </summary>
    public static readonly string ItemOccult = "occult1";

    /*
	 * Useful object ids.
	 */
    public static readonly string ObjectBed = "bed";
    /// <summary>
    /// These object ids are bare strings compared against configured object ids, so a renamed
    /// object in the files needs the matching value changed here.
    /// </summary>
    public static readonly string ObjectInfirmary = "infirmary";
    public static readonly string ObjectCombatExit = "combatexit";

    /*
	 * Properties in Abilities.json.
	 */
    public static readonly string AbilitiesEntity = "abilities";
    public static readonly string AbilitiesAbilityId = "ability";

    /*
	 * Ability constants.
	 */
    public static readonly string AbilityRetreat = "retreat";

    /*
	 * Generation specific constants.
	 */
    public static readonly string ClusterConfig = "clusters";
    /// <summary>
    /// The cluster keys are relative names. They are read below a cluster entry that ClusterConfig
    /// names.
    /// </summary>
    public static readonly string ClusterSeparation = "clusterseparation";
    public static readonly string ClusterObjectsPerCluster = "objectspercluster";
    public static readonly string ClusterTotalObjects = "totalobjects";
    public static readonly string ClusterTotalClusters = "clustercount";
    public static readonly string ClusterDistanceFromEdge = "distancefromedge";

    /*
	 * Constants for generating the Help dialog.
	 */
    public static readonly string HelpIdCombat = "combat";
    public static readonly string HelpIdCombat2 = "combat2";
    /// <summary>
    /// HelpIdAllCombat holds both combat help ids in order, copied from the two fields above during
    /// initialization. Those fields must stay declared before this array, or its elements would be
    /// null.
    /// </summary>
    public static readonly string[] HelpIdAllCombat = new string[]
    {
        HelpIdCombat,
        HelpIdCombat2
    };
    public static readonly string HelpIdCamera = "camera";
    public static readonly string HelpIdAreaTasks = "areatasks";
    public static readonly string HelpIdControls = "controls";
    public static readonly string HelpIdSurvivorInfo = "survivorinfo";
    public static readonly string HelpIdResearch = "research";
    public static readonly string HelpIdBuilding = "building";
    public static readonly string HelpIdCrafting = "craft";
    public static readonly string HelpIdToolbar = "toolbar";
    public static readonly string HelpIdWorldMap = "worldview";
    public static readonly string HelpIdNeeds = "needs";
    public static readonly string HelpIdSurvivorAi = "survivorai";
    public static readonly string HelpIdHealing = "healing";
    public static readonly string HelpIdAwareness = "awareness";
    /// <summary>
    /// The effect ids follow the help ids directly and have no header of their own. They are plain
    /// strings like the rest.
    /// </summary>
    public static readonly string EffectDisableOnUpdate = "disableonupdate";
    public static readonly string EffectGatherRate = "gatherrate";
    public static readonly string EffectExtraScavenge = "extrascavenge";
    public static readonly string EffectAttackDifficulty = "attackdifficulty";

    /// <summary>
    /// TaskGroupNeeds holds "needs", the same text as HelpIdNeeds. Equality checks cannot tell the
    /// two apart.
    /// </summary>
    public static readonly string TaskGroupNeeds = "needs";

    /// <summary>
    /// Both type paths end in ".entity" under different roots. Changing one root leaves the other
    /// path unchanged.
    /// </summary>
    public static readonly string TypePathTerrain = "terrain.entity";
    public static readonly string TypePathTrait = "traits.entity";

    public static readonly string PathCombatProperties = "combat.properties";

    public static readonly string PathCombatShootSkillImproveRate =
        "config.combatshootskillimprove";

    /// <summary>
    /// Like every path here, this literal is matched exactly as stored. Its text must equal the key
    /// used in the configuration file.
    /// </summary>
    public static readonly string PathCombatEvadeSkillImproveRate =
        "config.combatevadekillimprove";

    public static readonly string PathCoverAngle = "config.coverangle";


    public static readonly string PathCoverEffectEvade = "config.coverevadeeffect";
    public static readonly string PathCoverEffectAim = "config.coveraimeffect";

    public static readonly string PathMoveMultiplierEvade = "config.moveevademultiplier";

    public static readonly string PathFlankAngle = "config.flankangle";

    public static readonly string PathSkillGainRate = "config.skillgainrate";

    public static readonly string PathTraitCount = "config.traitcount";

    /// <summary>
    /// The version, serial and mode paths are independent literals under "config". Nothing in this
    /// class compares them or gives them defaults.
    /// </summary>
    public static readonly string PathVersionNumber = "config.versionnumber";
    public static readonly string PathMinSaveVersion = "config.saveminversion";
    public static readonly string PathSerial = "config.serial";
    public static readonly string PathHellgateDistance = "config.hellgatedistance";
    public static readonly string PathInitialScoutDistance = "config.initialscout";
    public static readonly string PathConfMode = "config.confmode";
    public static readonly string PathTrailerMode = "config.trailermode";

    public static readonly string PathLoot = "config.loot";
    /// <summary>
    /// LootMaxItems is the relative name "maxitems". It is read below PathLoot rather than as a
    /// full path.
    /// </summary>
    public static readonly string LootMaxItems = "maxitems";

    /// <summary>
    /// The equipment slot names are bare strings. They are matched against configured slot names.
    /// </summary>
    public static readonly string EquipmentWeapon = "weapon";
    public static readonly string EquipmentArmor = "armor";
    public static readonly string EquipmentUsable = "usable";

    public static readonly string RegionSize = "config.regionsize";

    /// <summary>
    /// The region size paths append a suffix to RegionSize. For example, RegionSize + ".world"
    /// gives "config.regionsize.world".
    /// </summary>
    public static readonly string WorldRegionSize = RegionSize + ".world";

    public static readonly string BaseRegionSize = RegionSize + ".base";

    public static readonly string CombatRegionSize = RegionSize + ".combat";

    public static readonly string TerrainConfig = "config.terrain";

    /// <summary>
    /// TerrainDecoConfig is the relative name "deco". It is read below TerrainConfig.
    /// </summary>
    public static readonly string TerrainDecoConfig = "deco";

    /*
	 * Object Generation Clues
	 */
    public static readonly string BaseObjectId = "base";

    /// <summary>
    /// SurvivorConfig ends with a dot, so the need-rate paths below are plain concatenation:
    /// "survivors.config." + "hungerrate" gives "survivors.config.hungerrate". Without that
    /// trailing dot the result would be "survivors.confighungerrate". PropertyHungerRate and its
    /// siblings must also be declared earlier so they are not null here.
    /// </summary>
    public static readonly string SurvivorConfig = "survivors.config.";
    public static readonly string SurvivorHungerRate = ConfigConstants.SurvivorConfig + ConfigConstants.PropertyHungerRate;
    public static readonly string SurvivorHealRate = ConfigConstants.SurvivorConfig + ConfigConstants.PropertyHealRate;
    public static readonly string SurvivorEnergyDrain = ConfigConstants.SurvivorConfig + ConfigConstants.PropertyEnergyDrain;
    public static readonly string SurvivorDrinkRate = ConfigConstants.SurvivorConfig + ConfigConstants.PropertyDrinkRate;
    /// <summary>
    /// The thirsty and hungry damage paths spell out the survivor prefix in full instead of
    /// building on SurvivorConfig. Changing that prefix means editing both places.
    /// </summary>
    public static readonly string SurvivorThirstyDamageRate = "survivors.config.thirstydamage";
    public static readonly string SurvivorHungryDamageRate = "survivors.config.hungrydamage";

    /// <summary>
    /// "na" and "area" are value keywords compared against configured values. They are not property
    /// keys.
    /// </summary>
    public static readonly string ValueNA = "na";

    public static readonly string ValueAreaSelect = "area";

    /// <summary>
    /// KeywordDefault holds "default", the same text as PropertyDefault and MetadataDefault, so any
    /// of the three yields an equal string.
    /// </summary>
    public static readonly string KeywordDefault = "default";
}

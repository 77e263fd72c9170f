/*
 * Tracks achievement progress and unlocks achievements through the Steam wrapper. Init subscribes
 * handlers to crafting, construction and combat events. Each handler adds to a running total per
 * achievement id, and an id unlocks once its total reaches the required amount. Required amounts
 * come from the general config for the public progress calls, and from the achievement maps on
 * crafted objects, blueprints and enemy types for events. The Steam wrapper and config cache are
 * not serialized and are rebuilt by OnGameLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AchievementsManager
{
	public static string AchievementIdSurvive1 = "agoodstart";
	public static string AchievementIdSurvive2 = "weshallnotfall";
	public static string AchievementIdRescue = "helpingtheneedy";
	public static string AchievementIdDefend = "castledoctrine";
	public static string AchievementIdScavenge = "whatsyoursismine";
	public static string AchievementIdHellgate = "youshallnotpass";
	public static string AchievementIdPopulation = "community";
	public static string AchievementIdSkill1 = "apprentice";
	public static string AchievementIdSkill2 = "masteroftrade";
	public static string AchievementIdAllResearch = "braniac";
	public static string AchievementIdAllScavenge = "ocd";
	public static string AchievementIdAllCrafting = "craftmanship";
    public static string AchievementIdHighLevelSurvivorKilled = "fallenhero";
    public static string AchievementIdSurvivorRetreat = "closecall";
    public static string AchievementIdKillWerewolfUnarmed = "fistsbeatclaws";
    public static string AchievementIdChopAllTrees = "loggingcorporation";
    public static string AchievementIdMineAllResources = "overexploitation";
    public static string AchievementIdSearchAllDebris = "dumpsterdiving";
    public static string AchievementIdScavengeWithMelee = "lookthemintheeye";
    public static string AchievementIdComeback = "comeback";

	/// <summary>
	/// Set elsewhere; while it is true, each DayPassed counts one day toward the comeback
	/// achievement.
	/// </summary>
	public bool singleSurvivorRemained;

	[NonSerialized]
	protected SteamAchievements steam;

	[NonSerialized]
	protected Dictionary<string, float> _achievementRequirements;
	/// <summary>
	/// Running totals keyed by achievement id; an id not yet in the map counts as zero.
	/// </summary>
	private Dictionary<string, float> achievementProgress = new Dictionary<string, float>();
	/// <summary>
	/// Parsed once from the general config on first use and then cached; looking up an id that
	/// isn't in it throws KeyNotFoundException.
	/// </summary>
	protected Dictionary<string, float> AchievementRequirements
	{
		get
		{
			if (_achievementRequirements == null)
			{
				_achievementRequirements = ConfigUtils.ParseDictionary<float>(ConfigUtils.GeneralConfig.GetConfig("achievemenets"), "required");
			}
			return _achievementRequirements;
		}
	}

	public AchievementsManager()
	{
		Init();
	}

	public void OnGameLoaded()
	{
		Init();
	}

	/// <summary>
	/// Replaces the total rather than adding to it, because it is zeroed first. A newValue of 7
	/// against a requirement of 5 unlocks, and a later call with 2 drops the total back to 2.
	/// </summary>
	public void SetAchievementProgress(string id, float newValue)
	{
		float required = AchievementRequirements[id];
		achievementProgress[id] = 0f;
		AddAchievementProgress(id, newValue, required);
	}

	public void AddAchievementProgress(string id, float addValue)
	{
		float required = AchievementRequirements[id];
		AddAchievementProgress(id, addValue, required);
	}

	/// <summary>
	/// Unlocks directly, with no progress total or requirement involved.
	/// </summary>
	public void SetAchievement(string id)
	{
		steam.SetAchievement(id);
	}

	public void DayPassed()
	{
		if (singleSurvivorRemained)
		{
			AddAchievementProgress(AchievementsManager.AchievementIdComeback, 1f);
		}
	}

	private void Init()
	{
		steam = new SteamAchievements();

		// Cleanup removes these same four handlers when a load is about to start, and OnGameLoaded
		// subscribes them again.
		EventDispatch.onCleanupBeforeLoad += new Action(Cleanup);
		EventDispatch.onItemCrafted += new Action<Survivor, CraftingType>(OnCraftingComplete);
		EventDispatch.onBuildingComplete += new Action<Survivor, ConstructionObject>(OnBuildingComplete);
		CombatManager.onCombatantKilled += new Action<ICombatant, ICombatant>(OnCombatantKilled);
	}

	private void OnCraftingComplete(Survivor doer, CraftingType blueprint)
	{
		var achievements = blueprint.CraftedObject.Achievments;
		foreach (var kvp in achievements)
		{
			// Each kvp pairs an achievement id with its required amount, so crafting a batch of 3
			// adds 3 toward it.
			AddAchievementProgress(kvp.Key, blueprint.CraftedAmount, kvp.Value);
		}
	}

	private void OnBuildingComplete(Survivor doer, ConstructionObject construction)
	{
		var achievements = construction.BlueprintType.Achievments;
		foreach (var kvp in achievements)
		{
			AddAchievementProgress(kvp.Key, 1f, kvp.Value);
		}
	}

	private void OnCombatantKilled(ICombatant combatant, ICombatant killer)
	{
		if (combatant is Enemy)
		{
			var enemy = combatant as Enemy;
			var achievements = enemy.Type.Achievments;
			foreach (var kvp in achievements)
			{
				AddAchievementProgress(kvp.Key, 1f, kvp.Value);
			}

			// Only a survivor holding no weapon counts; a werewolf killed by an armed survivor or
			// by a non-survivor unlocks nothing here.
			if (enemy.Type.Id == "werewolf" && killer is Survivor && (killer as Survivor).Weapon == null)
			{
				SetAchievement(AchievementsManager.AchievementIdKillWerewolfUnarmed);
			}
		}
		else if (combatant is Survivor)
		{
			var survivor = combatant as Survivor;
			// Sets progress to the fallen survivor's combat level, so this unlocks only when that
			// one level meets the configured requirement.
			SetAchievementProgress(AchievementsManager.AchievementIdHighLevelSurvivorKilled, survivor.Skillset.GetSkillLevel(ConfigConstants.SkillCombat, true));
		}
	}

	private void Cleanup()
	{
		// Removing a newly created delegate works because delegates compare equal by target and
		// method.
		EventDispatch.onCleanupBeforeLoad -= new Action(Cleanup);
		EventDispatch.onItemCrafted -= new Action<Survivor, CraftingType>(OnCraftingComplete);
		EventDispatch.onBuildingComplete -= new Action<Survivor, ConstructionObject>(OnBuildingComplete);
		CombatManager.onCombatantKilled -= new Action<ICombatant, ICombatant>(OnCombatantKilled);
	}

	private void AddAchievementProgress(string id, float addValue, float required)
	{
		if (!achievementProgress.ContainsKey(id))
		{
			achievementProgress[id] = 0f;
		}
		achievementProgress[id] += addValue;

		// Checked on every call, so once the total reaches required, each further addition calls
		// Steam again. With required 3 and steps of 1, the third step is the first to unlock.
		if (achievementProgress[id] >= required)
		{
			steam.SetAchievement(id);
		}
	}
}

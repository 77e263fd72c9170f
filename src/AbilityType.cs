using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Combat ability read from the abilities config. A "class" entry picks the subclass
/// (GrenadeAbility, SingleTargetAbility, RetreatAbility) that decides what the ability does; this
/// base gives the data, the costs, the target picking and the effect prefabs.
/// </summary>
public class AbilityType : TypeBase, IIdentifiable, IDisplayName
{
	/// <summary>
	/// Order here sets the line order in the stats text; keys map to their labels.
	/// </summary>
	private static readonly Dictionary<string, string> displayedProperties = new Dictionary<string, string>() {
		{ "damage", "Damage" },
		{ "healamount", "Heal" },
		{ "aoe", "Area" }
	};

	public AbilityType() : base()
	{
	}

	protected override string TypesConfigPath {
		get { return ConfigConstants.AbilitiesEntity + ".entity"; }
	}

	protected override string TypesConfigFile {
		get { return ConfigConstants.ConfigFileAbilities; }
	}

	public string Name { get; private set; }

	public string DisplayName {
		get { return Name; }
	}

	public string Sprite { get; private set; }

	public string CommandSound { get; private set; }

	/// <summary>
	/// In tiles, like weapon ranges.
	/// </summary>
	public float Range { get; private set; }

	/// <summary>
	/// Seconds the doer works on the ability before it takes effect.
	/// </summary>
	public float PerformTime { get; private set; }

	/// <summary>
	/// Uses per combat; unlimited when not configured.
	/// </summary>
	public int MaxUses { get; private set; }

	public Inventory Costs { get; private set; }

	public bool IsCostsAvailable {
		get { return GameState.Instance.inventory.CheckHasItems(Costs); }
	}

	public string PerformAnimation { get; private set; }

	public string TriggerAnimation { get; private set; }

	public string WeaponPrefab { get; private set; }

	/// <summary>
	/// The equipment slot whose item is used up by the ability, or null.
	/// </summary>
	public string UsedItemSlot { get; private set; }

	/// <summary>
	/// Status effect id to duration, applied to the targets.
	/// </summary>
	public Dictionary<string, float> StatusEffects { get; private set; }

	public TargetSelectionManagerScript.SelectionMode TargetMode { get; private set; }

	public string[] EffectPrefabs { get; private set; }

	public string[] EffectSounds { get; private set; }

	public string FullDescription {
		get {
			var properties = GetDisplayPropertiesStr();
			if (string.IsNullOrEmpty(Description)) {
				return properties;
			}
			return string.Format("{0}\n\n{1}", Description.Replace("\\n", "\n"), properties);
		}
	}

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		var entity = TypesConfig.GetChild(id);

		Name = TextUtils.GetTextOrReturnKey(entity.GetValue(ConfigConstants.PropertyName));
		Sprite = entity.GetValueOrDefault(ConfigConstants.PropertySprite, "ability_" + id);
		CommandSound = entity.GetValueOrDefault(ConfigConstants.PropertySound, "combat_command");
		Range = float.Parse(entity.GetValueOrDefault(ConfigConstants.PropertyRange, "0"));
		PerformTime = float.Parse(entity.GetValueOrDefault("performtime", "0"));
		MaxUses = int.Parse(entity.GetValueOrDefault("maxuses", int.MaxValue.ToString()));
		Costs = ConfigUtils.ParseInventory(entity, ConfigConstants.PropertyCosts);
		PerformAnimation = entity.GetValueOrDefault(ConfigConstants.PropertyAnimation, null);
		TriggerAnimation = entity.GetValueOrDefault(ConfigConstants.PropertyTriggerAnimation, null);
		WeaponPrefab = entity.GetValueOrDefault(ConfigConstants.PropertyPrefab, null);
		UsedItemSlot = entity.GetValueOrDefault("useditemslot", null);
		StatusEffects = ConfigUtils.ParseDictionary<float>(entity, "statuseffects");
		// The value must be a SelectionMode name (Tile, AnyUnit, Enemy, Ally).
		TargetMode = (TargetSelectionManagerScript.SelectionMode)Enum.Parse(typeof(TargetSelectionManagerScript.SelectionMode), entity.GetValueOrDefault("target", TargetSelectionManagerScript.SelectionMode.Tile.ToString()));
		EffectPrefabs = entity.HasChild(ConfigConstants.PropertyEffectPrefabs) ? entity.GetValue(ConfigConstants.PropertyEffectPrefabs).GetStringArray() : new string[0];
		EffectSounds = entity.HasChild(ConfigConstants.PropertyEffectSounds) ? entity.GetValue(ConfigConstants.PropertyEffectSounds).GetStringArray() : new string[0];
	}

	/// <summary>
	/// Takes the costs from the stock only if all of them are there.
	/// </summary>
	public bool RemoveCosts()
	{
		return GameState.Instance.inventory.RemoveItems(Costs, false);
	}

	/// <summary>
	/// The ability's lines in stats texts: its name, range, the shown properties and status
	/// effects.
	/// </summary>
	public string GetDisplayPropertiesStr()
	{
		var stringBuilder = new StringBuilder();
		stringBuilder.Append(String.Format("Ability: {0}", Name));
		if (Range > 0) {
			stringBuilder.AppendLine();
			stringBuilder.Append(String.Format("Range: {0}", Range));
		}
		foreach (var key in displayedProperties.Keys) {
			if (Properties.ContainsKey(key)) {
				stringBuilder.AppendLine();
				stringBuilder.Append(String.Format("{0}: {1}", displayedProperties[key], Properties[key]));
			}
		}
		if (MaxUses != int.MaxValue) {
			stringBuilder.AppendLine();
			stringBuilder.Append(String.Format("Uses: {0}", MaxUses));
		}
		foreach (var statusEffect in StatusEffects) {
			stringBuilder.AppendLine();
			stringBuilder.Append(String.Format("{0}: {1}s", EntityTypeGetter<StatusEffectType>.GetEntityType(statusEffect.Key).Name, statusEffect.Value));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Lets the player pick a target of the ability's target mode, showing the ability's range
	/// around the selected survivors meanwhile. The callback gets the target, then null when
	/// picking stops.
	/// </summary>
	public virtual void SelectAbilityTarget(TargetSelectionManagerScript targetSelectionManagerScript, Region region, Action<object> callback)
	{
		foreach (ICombatant selectedCombatant in GameManager.Instance.SelectionManager.SelectedCombatants)
		{
			if (selectedCombatant is Survivor)
			{
				GameManager.Instance.RegionMapScript.GetSurvivorScript((selectedCombatant as Survivor).Uid).SetRangeOverride(Range);
			}
		}
		targetSelectionManagerScript.EnterPlacementMode(region, TargetMode, callback, GetHighlightFunc());
	}

	/// <summary>
	/// Null keeps the default highlight of the hovered tile.
	/// </summary>
	public virtual Func<RegionTile, GameObject> GetHighlightFunc()
	{
		return null;
	}

	/// <summary>
	/// Orders the doer to use the ability on the picked tile or combatant.
	/// </summary>
	public virtual void InitiateAbility(ICombatant doer, object target)
	{
		CombatManager combat = GameManager.Instance.CombatManager;
		if (combat == null)
		{
			Debug.LogErrorFormat("Ability used outside of combat");
			return;
		}

		CombatUnit doerCombatUnit = combat.GetCombatUnit(doer);
		if (target is RegionTile)
		{
			doerCombatUnit.CommandUseAbilityPosition(this, (target as RegionTile).position);
		}
		else if (target is ICombatant)
		{
			doerCombatUnit.CommandUseAbilityUnit(this, combat.GetCombatUnit(target as ICombatant));
		}
		else
		{
			Debug.LogErrorFormat("Ability target is of unhandled type {0}", target.GetType());
		}
	}

	/// <summary>
	/// Plays the effect sounds, starts the effect prefabs on the target and, once they report done,
	/// performs the ability.
	/// </summary>
	public void ActivateAbilityEffects(CombatUnit user, object target)
	{
		foreach (var sound in EffectSounds)
		{
			GameManager.Instance.SoundManager.PlayCombatSound(sound);
		}

		var effects = new List<IAbilityEffectScript>();
		foreach (var prefabName in EffectPrefabs)
		{
			var prefab = ResourceLoader<GameObject>.GetLoader(StringConstants.AttackPrefabsDir).GetResource(prefabName);
			if (prefab == null)
			{
				continue;
			}
			var effect = UnityEngine.Object.Instantiate(prefab).GetComponent<IAbilityEffectScript>();
			if (effect == null)
			{
				Debug.LogErrorFormat("Ability effect prefab {0} has no IAbilityEffectScript", prefabName);
				continue;
			}
			effects.Add(effect);
		}

		if (effects.Count == 0)
		{
			PerformAbility(user.Combatant, target);
			return;
		}

		int effectsLeft = effects.Count;
		foreach (var effect in effects)
		{
			effect.StartEffect(this, user, target, () =>
			{
				effectsLeft--;
				if (effectsLeft == 0)
				{
					PerformAbility(user.Combatant, target);
				}
			});
		}
	}

	/// <summary>
	/// Applies the status effects to a combatant target; the subclasses do their own work.
	/// </summary>
	public virtual void PerformAbility(ICombatant doer, object target)
	{
		CombatManager combat = GameManager.Instance.CombatManager;
		if (combat == null || !(target is ICombatant))
		{
			Debug.LogErrorFormat("Ability {0} has no effect on target {1}", Id, target);
			return;
		}

		var targetCombatUnit = combat.GetCombatUnit(target as ICombatant);
		foreach (var statusEffect in StatusEffects)
		{
			targetCombatUnit.StatusEffects.AddEffect(new StatusEffect(statusEffect.Key, statusEffect.Value));
		}
	}
}

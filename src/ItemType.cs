/*
 * Loads an item's name, sprite, description, value, difficulty band, attribute bonuses, equipment
 * slots and granted abilities from the items config. It also builds the text shown for the item in
 * info panels and hovers. GetDisplayPropertiesStr assembles a stats block from selected
 * properties, computed damage-per-second lines, attribute bonuses and ability text. GetDescription
 * joins that block to the prose description, and Hover puts the name on top. CraftingType searches
 * every recipe for the one producing this item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ItemType : TypeBase, IIdentifiable, IInfoPanelItem, IDisplayName, ITextAndSprite {

	/// <summary>
	/// Config property key to the label shown in the stats block.
	/// </summary>
	private static readonly Dictionary<string, string> displayedProperties = new Dictionary<string, string>() {
		{ "damage", "Damage" }, 
		{ "attackspeed", "Attack Speed" }, 
		{ "range", "Range" }, 
		{ "accuracy", "Accuracy" },
		{ "nutrition", "Nutrition" },
		{ "defense", "Armor" },
		{ "evade", "Evasion" }
	};

	/// <summary>
	/// Attribute key to label; these are listed with a sign as bonuses.
	/// </summary>
	private static readonly Dictionary<string, string> displayedAttributes = new Dictionary<string, string>() {
		{ "health", "Max Health" }, 
		{ "nutrition", "Max Nutrition" }, 
		{ "energy", "Max Energy" }
	};

	public static string[] AllTypes {
		get { return GetItemTypes<ItemType> (); }
	}
	
	protected override string TypesConfigPath { get { return "items.entity"; } }
	
	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileItems; } }
	
	public string Sprite { get; private set; }
	
	public string Name { get; private set; }

	public string DisplayName {
		get { return Name; }
	}
	
	public float MinDifficulty { get; private set; }

	public float MaxDifficulty { get; private set; }

	public float Value { get; private set; }

	public List<AbilityType> Abilities { get; private set; }

	public Dictionary<string, int> AttributeEffects { get; private set; }
	
	public List<string> EquipableInSlots { get; private set; }
	
	public bool ShowInInventory { get; private set; }

	public string Hover {
		get {
			var desc = GetDescription(true);
			// Name alone when there is neither description text nor stats; otherwise the name, a
			// blank line, then the text.
			return string.IsNullOrEmpty(desc) ? Name : string.Format("{0}\n\n{1}", Name , desc); }
	}

	public CraftingType CraftingType {
		get {
			// Resolves every crafting type on each read and returns the first whose output is this
			// item, or null when there is none.
			return CraftingType.AllTypes.Select(x => EntityTypeGetter<CraftingType>.GetEntityType(x)).Where (x => x.CraftedObject == this).FirstOrDefault();
		}
	}

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		Sprite = entity.GetValueOrDefault (ConfigConstants.PropertySprite, "item_" + id);
		Name = TextUtils.GetText(entity.GetValueOrDefault (ConfigConstants.PropertyName, String.Format(TextUtils.KeyItemName, id)));
		// Missing description text becomes an empty string rather than the key.
		Description = TextUtils.GetTextOrDefault(entity.GetValueOrDefault (ConfigConstants.PropertyDescription, String.Format(TextUtils.KeyItemDesc, id)), string.Empty);
		
		// Value defaults to float.MaxValue and the maximum difficulty to positive infinity,
		// leaving both open when not set.
		Value = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyValue, float.MaxValue.ToString()));
		MinDifficulty = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyMinimumDifficulty, "0"));
		MaxDifficulty = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyMaximumDifficulty, float.PositiveInfinity.ToString()));
		ShowInInventory = Boolean.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyShowInInventory, "true"));

		AttributeEffects = ConfigUtils.ParseDictionary<int> (entity, ConfigConstants.PropertyAttributes);

		EquipableInSlots = new List<string> ();
		if (entity.HasChild ("equipable")) {
			var equipEnt = entity.GetChild("equipable");
			var slotsEnt = equipEnt.GetChild ("slots");
			foreach (var slot in slotsEnt.ChildNames) {
				// Only slots whose value is exactly the string "true" count as equipable; any
				// other value, including "True", is skipped.
				if (slotsEnt.GetValue (slot) == "true") {
					EquipableInSlots.Add (slot);
				}
			}
		}

		Abilities = new List<AbilityType> ();
		if (entity.HasChild(ConfigConstants.AbilitiesEntity)) {
			var abilitiesEntity = entity.GetChild(ConfigConstants.AbilitiesEntity);
			// Each child of the abilities entity names one ability by id.
			foreach (var entityChildName in abilitiesEntity.ChildNames) {
				var abilityEntity = abilitiesEntity.GetChild(entityChildName);
				var abilityType = EntityTypeGetter<AbilityType>.GetEntityType(abilityEntity.GetValue(ConfigConstants.AbilitiesAbilityId));
				Abilities.Add(abilityType);
			}
		}
	}
	
	public string GetDisplayPropertiesStr() {
		var stringBuilder = new StringBuilder();
		
		foreach (var key in displayedProperties.Keys) {
			if (Properties.ContainsKey(key)) {
				// Each entry after the first starts on a new line.
				if (stringBuilder.Length > 0) stringBuilder.AppendLine();
				stringBuilder.Append(String.Format("{0}: {1}", displayedProperties[key], GetPropertyValue(key)));
			}
		}
		
		// Example: damage 10 and attack speed 2 give 20 divided by AttackSpeedSeconds. The second
		// line uses max(10 - 5, 1) = 5, giving 10 divided by it; damage 3 clamps to 1.
		if (Properties.ContainsKey(ConfigConstants.PropertyDamage) && Properties.ContainsKey(ConfigConstants.PropertyAttackSpeed)) {
			var damage = Single.Parse(Properties[ConfigConstants.PropertyDamage]);
			var speed = Single.Parse(Properties[ConfigConstants.PropertyAttackSpeed]);
			stringBuilder.AppendLine();
			stringBuilder.AppendLine(String.Format("{0}: {1}", TextUtils.GetText("stats.dps.label"), damage * speed / CombatUnit.AttackSpeedSeconds));
			stringBuilder.Append(String.Format("{0}: {1}", TextUtils.GetText("stats.dpsvsarmor.label"), Mathf.Max(damage - 5, 1) * speed / CombatUnit.AttackSpeedSeconds));
		}
		
		foreach (var key in displayedAttributes.Keys) {
			if (AttributeEffects.ContainsKey(key)) {
				if (stringBuilder.Length > 0) stringBuilder.AppendLine();
				// Zero and positive values get a plus, e.g. "Max Health: +5"; negatives keep their
				// own minus sign.
				stringBuilder.Append(String.Format("{0}: {2}{1}", displayedAttributes[key], AttributeEffects[key], AttributeEffects[key] >= 0 ? "+" : ""));
			}
		}
		
		foreach (var abilityType in Abilities) {
			if (stringBuilder.Length > 0) stringBuilder.AppendLine();
			stringBuilder.Append(abilityType.GetDisplayPropertiesStr());
		}
		
		return stringBuilder.ToString();
	}
	
	public string GetDescription(bool newlines) {
		var displayPropertiesStr = GetDisplayPropertiesStr();
		// Literal backslash-n sequences from the config become real newlines.
		var description = Description.Replace("\\n", "\n");
		// For single-line use, newlines become spaces and double spaces are reduced in one pass.
		if (!newlines) description = description.Replace("\n", " ").Replace("  ", " ");
		
		// With no description only the stats are returned, and with no stats only the text;
		// otherwise both are returned, separated by a blank line.
		if (string.IsNullOrEmpty(Description)) {
			return GetDisplayPropertiesStr();
		}
		
		if (string.IsNullOrEmpty(displayPropertiesStr)) {
			return description;
		}
		
		return description + "\n\n" + GetDisplayPropertiesStr();
	}

	string IInfoPanelItem.Description {
		// Exposes the inherited Description to info panels.
		get { return Description; }
	}
}

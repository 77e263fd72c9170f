/*
 * Loads an enemy's combat stats, health, loot, AI weights, model, animation settings and
 * difficulty band from the Enemies config. Every number is parsed with the invariant culture, so
 * config decimals use a dot whatever the system locale. Evasion, defense, maximum difficulty,
 * icon, animation and description have fallbacks; the other values are read with GetValue, which
 * has none.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class EnemyType : TypeBase {

	public static string[] AllTypes {
		get { return GetItemTypes<EnemyType> (); }
	}

	protected override string TypesConfigFile { get { return "Enemies"; } }

	protected override string TypesConfigPath { get { return "enemies.entity"; } }
	
	public string Name { get; private set; }
	
	public string IconSprite { get; private set; }
	
	public float Damage { get; private set; }
	
	public float Range { get; private set; }
	
	public float AttackSpeed { get; private set; }
	
	public float Accuracy { get; private set; }
	
	public float Evasion { get; private set; }
	
	public float Defense{ get; private set; }
	
	/// <summary>
	/// AI type key to weight, parsed as floats.
	/// </summary>
	public Dictionary<string, float> AiChances { get; private set; }
	
	public string ModelPrefab { get; private set; }
	
	/// <summary>
	/// All three difficulty values are the config numbers multiplied by
	/// ConfigUtils.DifficultyEnemyValue.
	/// </summary>
	public float DifficultyValue { get; private set; }
	
	public float MinDifficulty { get; private set; }
	
	public float MaxDifficulty { get; private set; }
	
	public float WalkAnimationSpeedMultiplier { get; private set; }
	
	public float MaxSpeed { get; private set; }

	public float BaseHealth { get; private set; }

	public Inventory Loot { get; private set; }

	public string AnimationController { get; private set; }

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild (id);
		
		// Icon falls back to "enemy_icon_" plus the id.
		IconSprite = entity.HasChild(ConfigConstants.PropertyIcon) ? entity.GetValue (ConfigConstants.PropertyIcon) : "enemy_icon_" + id;
		Name = entity.GetValue (ConfigConstants.PropertyName);
		
		Damage = float.Parse (entity.GetValue (ConfigConstants.PropertyDamage), CultureInfo.InvariantCulture);
		Range = float.Parse (entity.GetValue (ConfigConstants.PropertyRange), CultureInfo.InvariantCulture);
		AttackSpeed = float.Parse (entity.GetValue (ConfigConstants.PropertyAttackSpeed), CultureInfo.InvariantCulture);
		Accuracy = float.Parse (entity.GetValue (ConfigConstants.PropertyAccuracy), CultureInfo.InvariantCulture);
		// Evasion and defense default to 0.
		Evasion = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyEvade, "0"), CultureInfo.InvariantCulture);
		Defense = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyDefense, "0"), CultureInfo.InvariantCulture);
		BaseHealth = float.Parse (entity.GetValue (ConfigConstants.PropertyHealth), CultureInfo.InvariantCulture);

		Loot = Utils.GetInventoryFromConfig (entity, ConfigConstants.PropertyLoot);

		AnimationController = entity.GetValueOrDefault(ConfigConstants.PropertyAnimation, null);

		AiChances = ParseDictionary<float>(entity, ConfigConstants.PropertyAiType);

		ModelPrefab = entity.GetValue (ConfigConstants.PropertyPrefab);

		// Example: a config value of 2 is stored as 2 times DifficultyEnemyValue.
		DifficultyValue = float.Parse (entity.GetValue (ConfigConstants.PropertyDifficultyValue), CultureInfo.InvariantCulture) * ConfigUtils.DifficultyEnemyValue;
		MinDifficulty = float.Parse (entity.GetValue (ConfigConstants.PropertyMinimumDifficulty), CultureInfo.InvariantCulture) * ConfigUtils.DifficultyEnemyValue;
		// With no maximum, float.MaxValue is written out and read back with the invariant culture
		// before scaling, leaving the upper bound effectively open.
		MaxDifficulty = float.Parse (entity.GetValueOrDefault (ConfigConstants.PropertyMaximumDifficulty, float.MaxValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture) * ConfigUtils.DifficultyEnemyValue;
		WalkAnimationSpeedMultiplier = float.Parse (entity.GetValue (ConfigConstants.PropertyWalkAnimationSpeedMultiplier), CultureInfo.InvariantCulture);
		MaxSpeed = float.Parse (entity.GetValue (ConfigConstants.PropertyMaxSpeed), CultureInfo.InvariantCulture);
		
		// Without an explicit description, the id is formatted into the enemy description key,
		// which is then resolved through TextUtils.GetTextOrReturnKey.
		Description = TextUtils.GetTextOrReturnKey (entity.GetValueOrDefault(ConfigConstants.PropertyDescription, string.Format(TextUtils.KeyEnemyDesc, id)));
	}
}

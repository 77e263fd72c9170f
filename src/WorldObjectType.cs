/*
 * Region object type for objects on the world map. LoadFromConfig reads a dynamic sprite, the name
 * of an enemy generation method, a legend flag and loot tables keyed by difficulty tier.
 * GenerateInventory uses the object's bottom-left difficulty to pick the highest tier at or below
 * it. It takes a maximum item count from the general loot config, draws weighted random items and
 * shares the difficulty among them as amounts. GenerateEnemies looks up the configured method name
 * in a table built by the constructor and calls it with the bottom-left position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldObjectType : RegionObjectType
{
	#region Private Fields

	private delegate List<IEnumerable<string>> EnemyGenerateFunc(MapPosition position);

	private Dictionary<string, EnemyGenerateFunc> enemyGenerationMethods;
	private string enemyGenerationMethod;
	/// <summary>
	/// Tier threshold mapped to item id and weight.
	/// </summary>
	private Dictionary<float, Dictionary<string, float>> lootChances;

	#endregion Private Fields

	public WorldObjectType()
	{
		// Maps config names to generators; a name not listed here makes GenerateEnemies return an
		// empty list.
		enemyGenerationMethods = new Dictionary<string, EnemyGenerateFunc>()
		{
			{ "EnemiesByDistance", EnemyGenerator.GetEnemiesForScavenge },
			{ "EnemiesForRescue", EnemyGenerator.GetEnemiesForRescue },
			{ "EnemiesForRandom", GetEnemiesForRandom },
			{ "StaticEnemies", GetStaticEnemies },
		};
	}

	#region Public Properties

	public override bool IsWorld
	{
		get { return true; }
	}

	public bool ShowInLegend { get; private set; }

	#endregion Public Properties

	#region Public Methods

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		var type = TypesConfig.GetChild(id);
		DynamicSprite = new DynamicSprite(type, "worldobject_" + id);
		enemyGenerationMethod = type.GetValue(ConfigConstants.PropertyEnemyGenerationMethod);
		// The legend flag defaults to false.
		ShowInLegend = bool.Parse(type.GetValueOrDefault("legend", false.ToString()));

		lootChances = new Dictionary<float, Dictionary<string, float>>();
		if (type.HasChild(ConfigConstants.PropertyLoot))
		{
			var loot = type.GetChild(ConfigConstants.PropertyLoot);
			// Each loot child name is a tier threshold parsed as a float. Its value alternates ids
			// and weights: "a,3,b,1" gives {a:3, b:1}.
			foreach (var chance in loot.ChildNames)
			{
				var lootStr = loot.GetValue(chance);
				var lootSplit = lootStr.Split(',');
				// An odd number of fields is reported as a format error.
				if (lootSplit.Length % 2 != 0)
				{
					Debug.LogErrorFormat("Wrong format for loot for object {0}: {1}", this.Id, lootStr);
				}
				var lootItems = new Dictionary<string, float>();
				for (int i = 0; i < lootSplit.Length; i += 2)
				{
					lootItems[lootSplit[i]] = float.Parse(lootSplit[i + 1]);
				}
				lootChances[float.Parse(chance)] = lootItems;
			}
		}
	}

	public override Inventory GenerateInventory(RegionObject obj)
	{
		RectangulareRegionObject rectObj = obj as RectangulareRegionObject;
		if (rectObj == null)
		{
			Debug.LogErrorFormat("World object {0} is not Rectangular but {1}", obj.Name, obj.GetType());
			return new Inventory();
		}

		float difficulty = EnemyGenerator.GetScavengeDifficultyForMapPosition(rectObj.BottomLeft);

		Inventory inv = new Inventory();
		var lootChances = GetLootChances(difficulty);

		// With no loot tier matching, the base inventory generation is used.
		if (lootChances.Count == 0)
		{
			return base.GenerateInventory(obj);
		}

		int maxItems = 1;

		var maxItemsConfig = ConfigUtils.GeneralConfig
			.GetConfig(ConfigConstants.PathLoot)
			.ParseDictionary<int>(ConfigConstants.LootMaxItems);
		// Entries are taken in enumeration order, keeping the value of the last key not above the
		// difficulty and stopping at the first larger key. With keys 0:1, 10:2, 20:3 and
		// difficulty 15, maxItems is 2.
		foreach (var item in maxItemsConfig)
		{
			if (float.Parse(item.Key) <= difficulty)
			{
				maxItems = item.Value;
			}
			else
			{
				break;
			}
		}

		List<ItemType> potentialItemTypes = new List<ItemType>();
		float totalLootChance = 0f;
		foreach (var itemId in lootChances.Keys)
		{
			var itemType = EntityTypeGetter<ItemType>.GetEntityType(itemId);
			// Items outside their own difficulty range are left out, and their weight is not
			// counted in the total.
			if (difficulty < itemType.MinDifficulty || difficulty > itemType.MaxDifficulty)
			{
				continue;
			}
			potentialItemTypes.Add(itemType);
			totalLootChance += lootChances[itemId];
		}

		List<ItemType> itemsInLoot = new List<ItemType>();
		for (int i = 0; i < maxItems; ++i)
		{
			if (potentialItemTypes.Count == 0)
			{
				break;
			}
			// Weighted draw. With weights a=3 and b=1 the total is 4. A random value of 0.9 gives
			// 3.6; a leaves 0.6, then b reaches -0.4 and is chosen. The list is not reduced, so an
			// item can be drawn more than once.
			float itemLoot = UnityEngine.Random.value * totalLootChance;
			foreach (var item in potentialItemTypes)
			{
				itemLoot -= lootChances[item.Id];
				if (itemLoot <= 0)
				{
					itemsInLoot.Add(item);
					break;
				}
				else if (potentialItemTypes.IndexOf(item) == potentialItemTypes.Count - 1)
				{
					Debug.LogErrorFormat("Last item but no item chosen. Items: {0}, random: {1}", potentialItemTypes.Count, itemLoot);
				}
			}
		}

		// The difficulty is shared evenly among the draws. Difficulty 12 with two draws gives 6
		// each; an item whose Value is 2 then gets 3 units, and every item gets at least 1. With
		// no draws the quotient goes unused.
		float itemsLoot = difficulty / itemsInLoot.Count;
		foreach (var item in itemsInLoot)
		{
			long itemAmount = Mathf.RoundToInt(Mathf.Max(1, itemsLoot / item.Value));
			inv.AddItems(item.Id, itemAmount);
		}

		return inv;
	}

	public List<IEnumerable<string>> GenerateEnemies(RectangulareRegionObject obj)
	{
		if (!enemyGenerationMethods.ContainsKey(enemyGenerationMethod))
		{
			return new List<IEnumerable<string>>();
		}

		// Enemies are generated from the object's bottom-left cell.
		return enemyGenerationMethods[enemyGenerationMethod](obj.BottomLeft);
	}

	public List<IEnumerable<string>> GetStaticEnemies(MapPosition position)
	{
		// Parses the "staticenemies" property, using an empty string when it is absent.
		return GetPropertyValue<string>("staticenemies", string.Empty).ParseEnemies();
	}

	public List<IEnumerable<string>> GetEnemiesForRandom(MapPosition position)
	{
		// Random enemies, plus the static ones when the property exists.
		List<IEnumerable<string>> result = EnemyGenerator.GetEnemiesForRandom(position);

		if (Properties.ContainsKey("staticenemies"))
		{
			result.AddRange(GetStaticEnemies(position));
		}

		return result;
	}

	#endregion Public Methods

	#region Private Methods

	private Dictionary<string, float> GetLootChances(float difficulty)
	{
		if (lootChances.Count == 0)
		{
			return new Dictionary<string, float>();
		}

		// Picks the highest tier not above the difficulty: tiers 0, 5 and 10 with difficulty 7
		// give 5.
		float loottier = float.MinValue;
		foreach (var tier in this.lootChances.Keys)
		{
			if (tier <= difficulty && tier > loottier)
			{
				loottier = tier;
			}
		}

		// If the sentinel is still set, every tier is above the difficulty; the error is logged
		// and no loot is returned.
		if (loottier == float.MinValue)
		{
			Debug.LogError("Couldn't find any loot chances that match difficulty: " + difficulty);
			return new Dictionary<string, float>();
		}

		return this.lootChances[loottier];
	}

	#endregion Private Methods
}

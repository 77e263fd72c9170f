/*
 * Shows the outcome of a scavenge: killed enemies grouped by type with counts, the loot inventory,
 * and extra info items, each in its own auto list. Only Enemy combatants are counted. The loot
 * slab whose item id equals the bonus resource string gets its bonus image shown by a callback
 * that runs as each slab is initialized.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displaying loot and kills after a mission
/// </summary>
public class MissionSummaryPanelScript : WindowPanelBaseScript
{
	[SerializeField]
	private EnemyAutoListScript killedEnemiesList;
	[SerializeField]
	private InventoryAutoListScript lootList;
	[SerializeField]
	private InfoAutoListScript infoList;

	[SerializeField]
	private Text killsLabel;
	[SerializeField]
	private Text lootLabel;

	private string bonusResources;

	protected override void Awake()
	{
		base.Awake();
		killsLabel.text = TextConstants.KilledEnemies;
		lootLabel.text = TextConstants.AquiredLoot;
	}

	public void Initialize(CombatStats combatStats, Inventory loot, string bonusResources, IContainer<CombatSummaryInfoItem> infoItems)
	{
		Initialize(TextConstants.TitleScavenge);

		this.bonusResources = bonusResources;
		Dictionary<EnemyType, int> enemyTypeCounts = new Dictionary<EnemyType, int>();
		// Kills of the same type are tallied together, so three kills of one type give a single
		// entry with count 3.
		foreach (ICombatant combatant in combatStats.killedCombatants)
		{
			// don't display kills for the player
			if (combatant is Enemy)
			{
				Enemy enemy = combatant as Enemy;
				if (!enemyTypeCounts.ContainsKey(enemy.Type))
				{
					enemyTypeCounts[enemy.Type] = 0;
				}
				enemyTypeCounts[enemy.Type]++;
			}
		}

		MyContainer<EnemyCount> container = new MyContainer<EnemyCount>(
			enemyTypeCounts.Cast<KeyValuePair<EnemyType, int>>().Select(pair => new EnemyCount(pair.Key, pair.Value)));

		killedEnemiesList.Initialize(container);
		killedEnemiesList.RefreshDisplay();

		lootList.Initialize(loot);
		lootList.getProperties = item => new object[] { false };
		// Assigned before RefreshDisplay so the callback is in place while the loot slabs are
		// built.
		lootList.slabInitialized = LootSlabInitialized;
		lootList.RefreshDisplay();

		infoList.Initialize(infoItems);
		infoList.RefreshDisplay();
	}

	private void LootSlabInitialized(ItemSlabScript slab, InventoryItemStack stack, int index)
	{
		// Compares item ids with the bonus string stored in Initialize.
		if (stack.Item.Id == this.bonusResources)
		{
			slab.bonusImage.gameObject.SetActive(true);
		}
	}
}

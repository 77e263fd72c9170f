/*
 * Fills a window with what a region tile holds: the title names the tile's world object type and
 * position, the enemy grid shows one slab per distinct enemy type with its count, and the loot
 * grid shows one slab per item stack in the object's inventory. Both grids are emptied first so
 * that initializing again for another tile starts from empty grids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displaying location informations
/// </summary>
public class LocationInfoPanelScript : WindowPanelBaseScript
{
	[SerializeField]
	private Text enemiesTitle;
	[SerializeField]
	private Text lootTitle;
	[SerializeField]
	private GridLayoutGroup enemiesGrid;
	[SerializeField]
	private GridLayoutGroup lootGrid;

	[SerializeField]
	private EnemySlabScript enemyPrefab;
	[SerializeField]
	private ItemSlabScript itemPrefab;

	protected override void Awake()
	{
		enemiesTitle.text = TextConstants.Enemies;
		lootTitle.text = TextConstants.Loot;
	}


	public void Initialize(RegionTile locationTile)
	{
		Initialize(string.Format("{0} ({1})", locationTile.WorldObject.Type.Name, locationTile.position.ToString()));

		ClearGrid(enemiesGrid);
		ClearGrid(lootGrid);

		// Enemies
		Dictionary<EnemyType, int> enemyTypeCounts = new Dictionary<EnemyType, int>();
		// Enemies arrive as groups of id strings. Ids are resolved to types and tallied across all
		// groups, so groups [a, a] and [a, b] give one slab for a with count 3 and one for b with
		// count 1.
		foreach (IEnumerable<string> enemies in locationTile.Enemies)
		{
			foreach (string id in enemies)
			{
				EnemyType enemyType = EntityTypeGetter<EnemyType>.GetEntityType(id);
				if (!enemyTypeCounts.ContainsKey(enemyType))
				{
					enemyTypeCounts[enemyType] = 0;
				}
				enemyTypeCounts[enemyType]++;
			}
		}

		// One properties array is built once and shared by every loot slab created below.
		object[] itemProperties = new object[] { false };
		foreach (KeyValuePair<EnemyType, int> pair in enemyTypeCounts)
		{
			EnemySlabScript enemy = Instantiate<EnemySlabScript>(enemyPrefab).GetComponent<EnemySlabScript>();
			enemy.transform.SetParent(enemiesGrid.transform);
			// SetParent without the worldPositionStays flag keeps the world scale, which changes
			// the local scale under a scaled canvas, so the scale is reset to one afterwards.
			enemy.transform.localScale = Vector3.one;
			enemy.Initialize(new EnemyCount(pair.Key, pair.Value), null, null);
		}

		// Items
		Inventory inventory = (locationTile.WorldObject as RectangulareRegionObject).Contents;
		foreach (InventoryItemStack item in inventory.Contents)
		{
			ItemSlabScript slab = Instantiate<ItemSlabScript>(itemPrefab).GetComponent<ItemSlabScript>();
			slab.transform.SetParent(lootGrid.transform);
			slab.transform.localScale = Vector3.one;
			slab.Initialize(item, null, itemProperties);
		}
	}

	/// <summary>
	/// Walks the children from last to first and destroys each one; Destroy takes effect at the end
	/// of the frame, so the old slabs still exist while new ones are added in the same call.
	/// </summary>
	private void ClearGrid(GridLayoutGroup items)
	{
		int childCount = items.transform.childCount;
		for (int i = childCount - 1; i >= 0; --i)
		{
			Destroy(items.transform.GetChild(i).gameObject);
		}
	}
}

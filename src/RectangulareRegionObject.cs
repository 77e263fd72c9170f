/*
 * Models a rectangular map object and moves its stored items into the global inventory when it is
 * harvested. The object's inventory is created from its type the first time it is needed.
 * BottomRight, TopLeft and TopRight are computed from bottomLeft plus the type's Width and Height.
 * TilePositions and the center properties instead use the stored topRight, so the two agree only
 * when topRight equals bottomLeft plus size minus one. Each harvest path scales amounts through
 * GetItemCountWithEfficiency, adds them to GameState's inventory and shows a "+N" icon above the
 * doer. Harvest and RepeatHarvest drain Contents, while HarvestItems grants items without touching
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A region object that's located on a tile and is a specific entity type (such as building or monster).
/// Different from things manufactured by players (see Item).
/// </summary>
[Serializable]
public class RectangulareRegionObject : RegionObject
{
	/// <summary>
	/// Null means the inventory has not been generated yet. Contents fills it on first access, and
	/// ResetInventory sets it back to null so the next access regenerates it from the type.
	/// </summary>
	protected Inventory _contents;

	// The initial position of this object (bottom left of oreintation)
	protected MapPosition bottomLeft;
	
	/// <summary>
	/// Inclusive upper-right tile, read by TilePositions and the center properties but not by the
	/// corner properties.
	/// </summary>
	protected MapPosition topRight;

	public RectangulareRegionObject(string regionId, string objTypeId, MapPosition bottomLeft, MapPosition topRight)
		: base(regionId, objTypeId)
	{
		this.Initialize(bottomLeft, topRight);
	}


	public MapPosition BottomLeft
	{
		get
		{
			return bottomLeft;
		}
	}

	public MapPosition BottomRight
	{
		get
		{
			// Both ends are inclusive, hence the minus one: bottomLeft (3,5) with Width 2 gives
			// (4,5).
			return MapPosition.Position(this.bottomLeft.x + this.Type.Width - 1, this.bottomLeft.y);
		}
	}

	public MapPosition TopLeft
	{
		get
		{
			return MapPosition.Position(this.bottomLeft.x, this.bottomLeft.y + this.Type.Height - 1);

		}
	}

	public MapPosition TopRight
	{
		get
		{
			return MapPosition.Position(this.bottomLeft.x + this.Type.Width - 1, this.bottomLeft.y + this.Type.Height - 1);

		}
	}

	public RegionTile BottomLeftTile
	{
		get
		{
			// Resolves the region by id through GameState on every call instead of holding a
			// reference.
			return GameState.Instance.regions.GetRegion(this.regionId).GetTile(BottomLeft);
		}
	}

	public override Vector3 CenterWorldPosition
	{
		get
		{
			// Adding (1,1,0) stretches the span to the far side of the top-right tile. For corner
			// tiles mapped to (0,0) and (1,1), the span becomes (2,2), so the center is (1,1).
			return (RegionMapScript.ToWorldPosition(this.topRight) + new Vector3(1, 1, 0) - RegionMapScript.ToWorldPosition(this.bottomLeft)) / 2 + RegionMapScript.ToWorldPosition(this.bottomLeft);
		}
	}

	public override Vector3 CenterWorldPositionForBottomLeftPivot
	{
		get
		{
			// Without the extra unit, this is the midpoint between the two corner tiles' own world
			// positions, for sprites pivoted at their bottom-left.
			return (RegionMapScript.ToWorldPosition(this.topRight) - RegionMapScript.ToWorldPosition(this.bottomLeft)) / 2 + RegionMapScript.ToWorldPosition(this.bottomLeft);
		}
	}

	public override IEnumerable<IInfoSlab> DisplayInfos
	{
		get
		{
			// Appends one line per stack with a positive count. Each lambda captures its stack, so
			// the text re-reads Count whenever it is evaluated. Reading Contents here may trigger
			// inventory generation.
			return base.DisplayInfos.Concat(Contents.AllItems.Cast<ItemStack>()
																.Where<ItemStack>((stack) => { return stack.Count > 0; })
																.Select<ItemStack, UpdatingString>((stack) => { return new UpdatingString(() => stack.Item.Name + ": " + stack.Count); }).Cast<IInfoSlab> ());
		}
	}

	public Inventory Contents
	{
		get
		{
			if (_contents == null)
			{
				// Passes this object so the type can build an inventory for this instance.
				this._contents = Type.GenerateInventory(this);
			}
			return _contents;
		}
	}

	public override IEnumerable<MapPosition> TilePositions
	{
		get
		{
			List<MapPosition> ret = new List<MapPosition>();
			// Inclusive on both axes with y varying fastest: (2,3)-(3,4) yields (2,3), (2,4),
			// (3,3), (3,4). If topRight lies below or left of bottomLeft, the list is empty.
			for(int cx=bottomLeft.x; cx<=topRight.x; cx++)
			{
				for(int cy=bottomLeft.y; cy<=topRight.y; cy++)
				{
					ret.Add(MapPosition.Position(cx, cy));
				}
			}
			return ret;
		}
	}

	public override MapPosition BasePosition
	{
		get
		{
			return this.BottomLeft;
		}
	}



	public override List<IEnumerable<string>> GenerateEnemies()
	{
		// Only world-object types produce enemies from this instance; every other type falls back
		// to the base behaviour.
		if (this.Type is WorldObjectType)
		{
			return (this.Type as WorldObjectType).GenerateEnemies(this);
		}
		else
		{
			return base.GenerateEnemies();
		}
	}

	public override IEnumerable<MyEdge> GetEdges()
	{
		List<MyEdge> ret = new List<MyEdge>();
		// The cast succeeds because GetCorners builds a List; an override returning another
		// collection type would throw InvalidCastException here.
		List<Vector2> corners = (List<Vector2>)GetCorners();
		for (int c = 0; c < corners.Count; ++c)
		{
			// The modulo wraps the last corner back to the first, so four corners yield four edges
			// closing the outline.
			ret.Add(new MyEdge(corners[c], corners[(c + 1) % corners.Count]));
		}
		return ret;
	}

	public override IEnumerable<Vector2> GetCorners()
	{
		// Corners are ordered bottom-left, bottom-right, top-right, top-left, so consecutive
		// entries trace the outline. The index picked on each corner tile's 2×2 array selects that
		// tile's outer corner.
		return new List<Vector2>
		{
			RegionMapScript.GetCorners(this.BottomLeft, 0)[0, 0],
			RegionMapScript.GetCorners(this.BottomRight, 0)[1, 0],
			RegionMapScript.GetCorners(this.TopRight, 0)[1, 1],
			RegionMapScript.GetCorners(this.TopLeft, 0)[0, 1]
		};
	}

	private void Initialize(MapPosition bottomLeft, MapPosition topRight)
	{
		this.bottomLeft = bottomLeft;
		this.topRight = topRight;
	}

	public override bool ShouldRenderAt(MapPosition position)
	{
		// Only the bottom-left tile reports true, so a multi-tile object is drawn once rather than
		// once per tile.
		return position == this.BottomLeft;
	}







	/// <summary>
	/// Called when a tank harvests a camp etc.
	/// Put all items from this objects inventory to storage.
	/// </summary>
	public virtual void Harvest(object[] items, Survivor doer, TaskBase task)
	{
		// Each element is cast to string by the foreach; a non-string element throws
		// InvalidCastException.
		foreach (string itemId in items)
		{
			// The count removed from Contents is scaled by the doer's efficiency for the task's
			// skillset and by the gather-rate effect multiplier.
			var takenAmount = this.GetItemCountWithEfficiency(this.Contents.RemoveItems(itemId), doer.GetEfficiencyMultiplier(task.Skillset), ConfigConstants.EffectGatherRate);
			GameState.Instance.inventory.AddItems(itemId, takenAmount);

			if (takenAmount > 0)
			{
				var t = EntityTypeGetter<ItemType>.GetEntityType(itemId);
				var label = string.Format("+{0}", takenAmount);

				GameManager.Instance.FeedbackSpawner.CreateIconFeedback(label, ConfigUtils.GreenColor, this.Region, doer.WorldPosition + Vector2.up, t.Sprite);
			}
		}

		// Destroys the object after the loop whatever remains in Contents.
		this.DestroyObject();
	}

	/// <summary>
	/// Called when an item is harvested.
	/// Take the given amount of given item from the inventory to the global inventory.
	/// </summary>
	public virtual bool RepeatHarvest(object[] items, Survivor doer, TaskBase task)
	{

		// items is a flat list of pairs: an item id, then a range string. An odd length makes
		// items[i + 1] run past the end and throw.
		for (int i = 0; i < items.Length; i += 2)
		{
			var itemId = items[i].ToString();
			var amount = ConfigUtils.GetRandomFromRangeInt(items[i + 1].ToString());
			// The scaled amount is based on what RemoveItems returns, not on the rolled amount.
			long takenAmount = Contents.RemoveItems(itemId.ToString(), amount, true);

			var itemsGained = this.GetItemCountWithEfficiency(takenAmount, doer.GetEfficiencyMultiplier(task.Skillset), ConfigConstants.EffectGatherRate);

			GameState.Instance.inventory.AddItems(itemId, itemsGained);

			if (itemsGained > 0)
			{
				var t = EntityTypeGetter<ItemType>.GetEntityType(itemId);
				var label = string.Format("+{0}", itemsGained);

				GameManager.Instance.FeedbackSpawner.CreateIconFeedback(label, ConfigUtils.GreenColor, this.Region, doer.WorldPosition + Vector2.up, t.Sprite);
			}
		}
		// The object is destroyed once drained. AttributeChanged still runs afterwards, and the
		// return value reports whether Contents is now empty.
		if (this.Contents.IsEmpty)
		{
			this.DestroyObject();
		}
		this.AttributeChanged("harvest");
		return this.Contents.IsEmpty;
	}

	/// <summary>
	/// Called when an item is harvested.
	/// Take the given amount of given item from the inventory to the global inventory.
	/// </summary>
	public void HarvestItems(object[] items, Survivor doer, TaskBase task)
	{
		for (int i = 0; i < items.Length; i += 2)
		{
			var itemId = items[i].ToString();
			var amount = ConfigUtils.GetRandomFromRangeInt(items[i + 1].ToString());

			// No gather-rate multiplier id is passed, so only efficiency applies. Contents is
			// never reduced here, so this path never depletes the object.
			var itemsGained = this.GetItemCountWithEfficiency(amount, doer.GetEfficiencyMultiplier(task.Skillset));
			GameState.Instance.inventory.AddItems(itemId, itemsGained);

			if (itemsGained > 0)
			{
				var t = EntityTypeGetter<ItemType>.GetEntityType(itemId);
				var label = string.Format("+{0}", itemsGained);

				GameManager.Instance.FeedbackSpawner.CreateIconFeedback(label, ConfigUtils.GreenColor, this.Region, doer.WorldPosition + Vector2.up, t.Sprite);
			}	
		}

		this.AttributeChanged("harvest");
	}


	public void ResetInventory()
	{
		this._contents = null;
	}


	private long GetItemCountWithEfficiency(long originalAmount, float efficiency, params string[] multiplierIds)
	{
		// The early zero return keeps the minimum-of-one floor below from granting items out of
		// nothing.
		if (originalAmount == 0) { return 0; }

		var itemFloat = efficiency * originalAmount;
		foreach (var id in multiplierIds)
		{
			itemFloat *= GameState.Instance.effectManager.GetMultiplier(id);
		}

		// Worked example: efficiency 1.5, amount 3 and multiplier 1 give 4.5. That floors to 4
		// with extraChance 0.5, so there is a 50% chance of getting 5. For 0.3, the value is
		// raised to 1, extraChance is negative, and no extra is ever added.
		var itemInt = Mathf.Max(1, Mathf.FloorToInt(itemFloat));
		var extraChance = itemFloat - itemInt;

		if (Random.value < extraChance)
		{
			itemInt++;
		}

		return itemInt;
	}
}

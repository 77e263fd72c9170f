/*
 * Defines a region object type that is filled by mines: its harvestable item ids come from a
 * comma-separated resource list in config, not from harvest ranges. Its harvest amounts are not
 * rolled at random. Instead they are totalled from the contents of the resource objects that sit
 * on the mine's tiles.
 */
using System;
using System.Collections.Generic;

public class MineObjectType : RegionObjectType
{
	public MineObjectType() : base()
	{
	}

	public string[] ResourceTypes {get; private set;}

	public override IEnumerable<string> HarvestTypes {
		get {
			return ResourceTypes;
		}
	}

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		ConfigEntity entity = TypesConfig.GetChild(id);

		// The whole value is split on commas with no trimming, so "coal, iron" yields "coal" and "
		// iron". This array replaces the base harvest keys through HarvestTypes.
		ResourceTypes = entity.GetValue(ConfigConstants.PropertyResource).Split(',');
	}

	public override RegionObject Create (string regionId, MapPosition position)
	{
		MapPosition maxPosition = MapPosition.Position (position.x + Width - 1, position.y + Height - 1);
		return new MineRegionObject(regionId, Id, position, maxPosition);
	}

	/// <summary>
	/// Overrides the random roll in the base type. GenerateInventory calls this once per resource
	/// type, and each call gets the item's total count across all tiles.
	/// </summary>
	public override long GenerateHarvestAmount(string item, RegionObject obj)
	{
		long result = 0;
		foreach (RegionTile tile in obj.Tiles) {
			if (tile.Resource != null) {
				// This assumes each tile resource is a RectangulareRegionObject, because any other
				// type makes the cast yield null before Contents is read.
				result += (tile.Resource as RectangulareRegionObject).Contents.GetItemCount (item);
			}
		}
		return result;
	}
}

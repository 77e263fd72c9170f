/*
 * Region object type for towers, adding a "bonus" dictionary read from config, such as cover and
 * range. Create spans the tower from the given bottom-left cell over its width and height. The
 * display text appends one localised line per bonus to the base properties text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class TowerObjectType : RegionObjectType
{
	private Dictionary<string, float> towerBonuses;

	#region Public Properties

	public float BonusCover
	{
		// Throws if the config's bonus block has no "cover" key; the same holds for "range" below.
		get { return towerBonuses["cover"]; }
	}

	public float BonusRange
	{
		get { return towerBonuses["range"]; }
	}

	#endregion Public Properties

	#region Public Methods

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		var type = TypesConfig.GetChild(id);
		towerBonuses = ParseDictionary<float>(type, "bonus");
	}

	public override RegionObject Create(string regionId, MapPosition position)
	{
		// The top-right cell is inclusive: a 2×3 tower at (5,5) gives (6,7).
		MapPosition topRightPosition = MapPosition.Position(position.x + this.Width - 1, position.y + this.Height - 1);
		return new TowerRegionObject(regionId, this.Id, position, topRightPosition);
	}

	/// <summary>
	/// Joins base properties and bonuses with a newline, returning either part alone when the other
	/// is empty.
	/// </summary>
	public override string GetDisplayPropertiesStr()
	{
		string towerExtraProperties = this.GetDisplayBonusesStr();
		string towerProperties = base.GetDisplayPropertiesStr();

		if (string.IsNullOrEmpty(towerProperties))
		{
			return towerExtraProperties;
		}

		if (string.IsNullOrEmpty(towerExtraProperties))
		{
			return towerProperties;
		}

		return towerProperties + "\n" + towerExtraProperties;
	}

	public string GetDisplayBonusesStr()
	{
		StringBuilder bonusSB = new StringBuilder();
		foreach (var bonus in towerBonuses.Keys)
		{
			// A line break goes before every bonus except the first, so there is none at the end.
			if(bonusSB.Length > 0)
			{
				bonusSB.AppendLine(string.Empty);
			}

			bonusSB.Append(
				string.Format("{0}: {1}", TextUtils.GetText(string.Format(TextUtils.KeyTowerbonusName, bonus)), towerBonuses[bonus]));
		}

		return bonusSB.ToString();
	}

	#endregion Public Methods
}

/*
 * Reads terrain definitions from the general config under the terrain path. Each entry gives a
 * display name, sprite, sorting order and minimap colour, plus an optional decoration block with
 * sprites, amount and an obscuring flag. Name and sprite fall back to values derived from the id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TerrainType : TypeBase
{
	#region Public Properties

	public static string[] AllTypes
	{
		get { return GetItemTypes<TerrainType>(); }
	}

	public string Name { get; private set; }

	public string Sprite { get; private set; }

	public int SortingOrder { get; private set; }

	public string[] DecoSprites { get; private set; }

	public string DecoAmount { get; private set; }

	public bool DecoObscure { get; private set; }

	public string MinimapColor { get; private set; }

	protected override string TypesConfigFile
	{
		get { return ConfigConstants.ConfigFileGeneral; }
	}

	protected override string TypesConfigPath
	{
		get { return ConfigConstants.TypePathTerrain; }
	}

	#endregion Public Properties

	#region Public Methods

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		var terrainType = TypesConfig.GetChild(id);

		// Default name upper-cases the id's first letter: "grass" becomes "Grass".
		Name = terrainType.GetValueOrDefault("name", char.ToUpper(id[0]) + id.Substring(1));
		// Default sprite is "terrain_" plus the id, e.g. "terrain_grass".
		Sprite = terrainType.GetValueOrDefault(ConfigConstants.PropertySprite, "terrain_" + id);
		// The display order key must be present and parse as an int.
		SortingOrder = int.Parse(terrainType.GetValue(ConfigConstants.PropertyDisplayOrder));
		MinimapColor = terrainType.GetValueOrDefault(ConfigConstants.PropertyDisplayColor, null);

		// Without a decoration block the amount is "0", DecoSprites is not set and DecoObscure is
		// not set.
		DecoAmount = "0";
		if (terrainType.HasChild(ConfigConstants.TerrainDecoConfig))
		{
			ConfigEntity deco = terrainType.GetChild(ConfigConstants.TerrainDecoConfig);
			DecoSprites = deco.GetValue(ConfigConstants.PropertySprite).Split(',');
			DecoAmount = deco.GetValue(ConfigConstants.PropertyAmount);
			// The obscuring flag defaults to "false" when absent.
			DecoObscure = bool.Parse(deco.GetValueOrDefault(ConfigConstants.PropertyObscuring, "false"));
		}
	}

	#endregion Public Methods
}

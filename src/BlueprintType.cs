/*
 * Describes a placeable construction loaded from the "blueprints.entity" section of the Objects
 * config. It sets which region object gets built, the placeholder that stands in while building,
 * the work, inventory costs, placement mode, research gate and random attribute ranges.
 * LoadFromConfig must run before other members are used, since every property is filled there.
 * Placement checks go from CanBuildBasedIn, which places a trial object at a tile, through
 * CanTileHoldObject for each covered tile, into CheckRestrictions and its per-key checks.
 * Subclasses override these virtual checks to add their own rules.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlueprintType : TypeBase, IIdentifiable, IDisplayName, ITextAndSprite {
	/// <summary>
	/// Whether the blueprint may sit on interior and on exterior tiles; both default to true in
	/// LoadFromConfig.
	/// </summary>
	private bool interior;
	private bool exterior;
	/// <summary>
	/// Attribute name to range string, read by GenerateAttribute; replaced wholesale when the
	/// config loads.
	/// </summary>
	private Dictionary<string, string> generatedAttributes = new Dictionary<string, string> ();
	
	public static string[] AllTypes {
		get { return GetItemTypes<BlueprintType> (); }
	}
	
	protected override string TypesConfigFile { get { return "Objects"; } }
	
	protected override string TypesConfigPath { get { return "blueprints.entity"; } }
	
	public RegionObjectType ConstructedObject { get; private set; }
	
	public RegionObjectType UnderConstructionObject { get; private set; }

	public string Sprite { get; private set; }

	public string DisplayName {
		get { return ConstructedObject.Name; }
	}
	
	public float WorkCost { get; private set; }

	public string Verb { get; private set; }
	
	public Inventory Costs { get; private set; }
	
	public bool CostsAvailable {
		get { return GameState.Instance.inventory.CheckHasItems (Costs); }
	}

	public IEnumerable<string> GeneratedAttributes {
		get { return generatedAttributes.Keys; }
	}

	public enum PlacementType {
		Single,
		Area,
		Line
	}

	public PlacementType Placement { get; private set; }

	public ResearchType ResearchRequired { get; private set; }
	
	public bool ResearchAvailable {
		get {
			// Unlocked when no research is configured, when its technology is researched, or when
			// the global unlock-all flag is set.
			return ResearchRequired == null || GameState.Instance.researchedTechnologies.ContainsKey(ResearchRequired.Id) || GameManager.UNLOCK_ALL_BUILDINGS;
		}
	}
	
	public string GeneratedTasks { get; private set; }

	public Dictionary<string, string> Restrictions { get; private set; }
	
	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		// The built object defaults to the blueprint's own id. The placeholder defaults to a
		// size-specific construction object, so ConstructedObject must be resolved first.
		ConstructedObject = EntityTypeGetter<RegionObjectType>.GetEntityType(entity.GetValueOrDefault("object", id));
		UnderConstructionObject = EntityTypeGetter<RegionObjectType>.GetEntityType(entity.GetValueOrDefault("placeholder", "construction_" + ConstructedObject.SizeStr));
		Sprite = entity.HasChild(ConfigConstants.PropertySprite) ? entity.GetValue(ConfigConstants.PropertySprite) : "build_" + id;
		// work has no default, so it must be present as a number.
		WorkCost = float.Parse (entity.GetValue ("work"));
		// For example, no verb entry and an object named Wall give "Build Wall".
		Verb = entity.GetValueOrDefault (ConfigConstants.PropertyVerb, "Build") + " " + ConstructedObject.Name;
		GeneratedTasks = entity.GetValueOrDefault (ConfigConstants.PropertyGeneratedTasks, null);
		
		Costs = ConfigUtils.ParseInventory (entity, "costs");
		generatedAttributes = ParseDictionary<string> (entity, "generateattribute");

		// Absent placement means Single; Enum.Parse needs the exact member name, so a value like
		// "area" fails to parse.
		var placeResult = entity.HasChild ("placement") ? entity.GetValue("placement") : PlacementType.Single.ToString();
		Placement = (PlacementType)Enum.Parse (typeof(PlacementType), placeResult);

		// Without a research child ResearchRequired stays null, which ResearchAvailable treats as
		// unlocked.
		if (entity.HasChild ("research")) {
			ResearchRequired = EntityTypeGetter<ResearchType> .GetEntityType(entity.GetValue ("research"));
		}
		
		interior = Boolean.Parse(entity.GetValueOrDefault (ConfigConstants.PropertyInterior, "true"));
		exterior = Boolean.Parse(entity.GetValueOrDefault (ConfigConstants.PropertyExterior, "true"));
		Restrictions = ConfigUtils.ParseDictionary<string>(entity, ConfigConstants.PropertyRestrictions);
	}
	
	/// <summary>
	/// Creates a trial object at the tile only to read which positions it would block; out of
	/// bounds yields an empty list.
	/// </summary>
	public virtual IEnumerable<RegionTile> GetBlockingTiles (Region region, RegionTile tile) {
		var nextPos = tile.position;
		var obj = ConstructedObject.Create(region.Id, nextPos);
		
		if (!obj.IsInBounds) {
			return new List<RegionTile>();
		}
		
		return obj.BlockingPositions;
	}
	
	/// <summary>
	/// Every tile the trial object covers must pass CanTileHoldObject; one failing tile rejects the
	/// spot.
	/// </summary>
	public virtual bool CanBuildBasedIn(Region region, RegionTile tile) {
		var nextPos = tile.position;
		var obj = ConstructedObject.Create(region.Id, nextPos);

		if (!obj.IsInBounds) {
			return false;
		}
		
		foreach (var objTile in obj.Tiles) {
			if (!CanTileHoldObject (objTile)) {
				return false;
			}
		}
		
		return true;
	}
	
	public virtual bool CanTileHoldObject(RegionTile tile) {
		// Example: interior false and exterior true admits only buildable non-interior tiles that
		// also pass every restriction.
		return tile.CanBuild && (interior && tile.IsInterior || exterior && !tile.IsInterior) && CheckRestrictions(tile);
	}
	
	/// <summary>
	/// Unconfigured attributes yield 0; otherwise a random value is drawn from the configured range
	/// string.
	/// </summary>
	public virtual float GenerateAttribute(string attribute) {
		if (!generatedAttributes.ContainsKey(attribute)) {
			return 0;
		}

		return ConfigUtils.GetRandomFromRangeFloat (generatedAttributes [attribute]);
	}

	public bool CheckRestrictions(RegionTile tile) {
		// An empty restriction set passes; otherwise every entry must pass.
		foreach (var restriction in Restrictions) {
			if (!CheckRestriction (restriction.Key, restriction.Value, tile)) {
				return false;
			}
		}
		
		return true;
	}

	private bool CheckRestriction(string key, string val, RegionTile tile) {
		if (key == "mapedge") {
			return CheckMapEdge (val, tile);
		}
		
		if (key == "nearother") {
			return CheckNearOther (val, tile);
		}
		
		// Any key other than mapedge or nearother is logged and fails the tile.
		Debug.LogError("Unkown restriction: " + key);
		return false;
	}

	private bool CheckMapEdge(string val, RegionTile tile) {
		var edgeDistance = Int32.Parse (val);
		var position = tile.position;
		var region = tile.Region;
		
		// Passes only within edgeDistance of a border. With edgeDistance 2 and SizeX 20, x from 0
		// to 2 or from 17 to 19 passes, while 3 to 16 fails unless y is likewise near an edge.
		return !(position.x > edgeDistance && position.x < region.SizeX - edgeDistance - 1 
			&& position.y > edgeDistance && position.y < region.SizeY - edgeDistance - 1);
	}

	private bool CheckNearOther(string val, RegionTile tile) {
		// val has the form "typeId~distance". Example: "tree~3" rejects the tile when any tree
		// tile is within the minimum distance; both sides are scaled by 100 and the comparison is
		// inclusive.
		var parts = val.Split ('~');
		var otherTypeId = parts [0].Trim ();
		var minDistance = Int32.Parse (parts [1].Trim ());
		var position = tile.position;
		
		foreach (var other in tile.Region.objects.GetObjectsOfType (otherTypeId)) {
			foreach (var otherPos in other.TilePositions) {
				if (Utils.GetDistanceMultiplied (position, otherPos, 100) <= minDistance * 100) {
					return false;
				}
			}
		}
		
		// Objects of that type still under construction count as well.
		foreach (var other in tile.Region.objects.GetConstructionObjectsOfType (otherTypeId)) {
			foreach (var otherPos in other.TilePositions) {
				if (Utils.GetDistanceMultiplied (position, otherPos, 100) <= minDistance * 100) {
					return false;
				}
			}
		}
		
		return true;
	}
}

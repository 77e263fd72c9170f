using System.Collections.Generic;
using System.Linq;
using Apocalypse.CellularAutomata;
using UnityEngine;

// Procedural generation of regions: empty regions, terrain and objects from cellular automata, objects in clusters
// and objects scattered by their generation chances. Every random pick goes through UnityEngine.Random, so a region
// generated after the same seed is the same region.
//
// A generator config file (e.g. "TerrainGenerator", "Generator") holds:
//   automata.config.spawn.<cell> = chance        starting chance of each cell value (as CellularAutomataTest reads it)
//   automata.runs.<n>.iterations = int           runs 1, 2, ... of the automata, each with its rules
//   automata.runs.<n>.rules.<m> = rule string    (see Rule)
//   automata.cells.<cell> = id                   what a cell value becomes: a terrain id (terrain) or an object id
//                                                (objects); values without an entry are left as they are
//   clusters.<name>.obj = objectId               objects placed in clusters, with the ClusterDistributor keys
//   minimums.<objectId> = int                    least number of each object a generated region must hold
public static class RegionGenerator
{
	private static readonly string AutomataPath = "automata";
	private static readonly string AutomataConfig = "config";
	private static readonly string AutomataRuns = "runs";
	private static readonly string AutomataCells = "cells";
	private static readonly string Minimums = "minimums";

	// Creates a region with every tile empty and of the default terrain, and registers it, replacing (and clearing
	// the objects of) any region with the same id. The default (generateFog true) gives a region seen in full, as the
	// base; generateFog false leaves every tile unseen and unscouted until scouting reveals it, as on the world map.
	// backgroundSprite is the sprite drawn under the whole map (the world map's), or null to draw each tile's terrain.
	public static Region CreateEmptyRegion(string regionId, int sizeX, int sizeY, bool generateFog = true, string backgroundSprite = null)
	{
		return GameState.Instance.regions.CreateNewRegion(() => new Region(regionId, sizeX, sizeY, generateFog, backgroundSprite));
	}

	// Sets the terrain of every tile from a cellular automata run with the given generator config file.
	public static void GenerateTerrainAutomata(Region region, string configFile)
	{
		CellularAutomata automata = RunAutomata(region, configFile);
		Dictionary<string, string> terrainIds = GetCellIds(configFile);

		region.IterateTiles((x, y, tile) =>
		{
			string cell = automata.Map[x, y].ToString();
			if (terrainIds.ContainsKey(cell))
			{
				tile.TerrainType = EntityTypeGetter<TerrainType>.GetEntityType(terrainIds[cell]);
			}
		});
	}

	// Places objects on the tiles from a cellular automata run with the given generator config file. A tile already
	// holding an object in the same place keeps it.
	public static void GenerateObjectsAutomata(Region region, string configFile)
	{
		CellularAutomata automata = RunAutomata(region, configFile);
		Dictionary<string, string> objectIds = GetCellIds(configFile);

		region.IterateTiles((x, y, tile) =>
		{
			string cell = automata.Map[x, y].ToString();
			if (objectIds.ContainsKey(cell))
			{
				region.objects.AddRegionGenerationObject(EntityTypeGetter<RegionObjectType>.GetEntityType(objectIds[cell]), tile.position);
			}
		});
	}

	// Places the clusters listed under "clusters" in the given generator config file, in the order they are listed.
	public static void GenerateObjectsFromClusters(Region region, string configFile)
	{
		ConfigParser config = ConfigParser.GetInstance(configFile);
		if (!config.HasPath(ConfigConstants.ClusterConfig))
		{
			return;
		}

		ConfigEntity clustersConfig = config.GetConfig(ConfigConstants.ClusterConfig);
		foreach (string clusterName in clustersConfig.ChildNames)
		{
			ConfigEntity clusterConfig = clustersConfig.GetChild(clusterName);
			RegionObjectType objType = EntityTypeGetter<RegionObjectType>.GetEntityType(clusterConfig.GetValue(ConfigConstants.PropertyObject));
			GenerateObjectsFromClusters(region, objType, new ClusterDistributor(region, clusterConfig));
		}
	}

	// Places objects of one type around the centres the distributor chose. Positions that are out of the region or
	// already taken are skipped.
	public static void GenerateObjectsFromClusters(Region region, RegionObjectType objType, ClusterDistributor distributor)
	{
		foreach (ClusterData cluster in distributor.Clusters)
		{
			foreach (MapPosition position in cluster.GenerateObjectPositions(region, objType.Width, objType.Height))
			{
				region.objects.AddRegionGenerationObject(objType, position);
			}
		}
	}

	// Scatters objects by their generation chances: every object type with "generatechance.<key>" gets, on each tile,
	// that chance of being placed there. Tiles are visited row by row and the types in config order; a tile takes at
	// most one object, the first whose roll succeeds and that fits.
	public static void GenerateObjects(Region region, string key)
	{
		List<RegionObjectType> types = EntityTypeGetter<RegionObjectType>.GetAllEntities()
			.Where(type => type.SpawnChance.ContainsKey(key)).ToList();
		if (types.Count == 0)
		{
			return;
		}

		region.IterateTiles((x, y, tile) =>
		{
			foreach (RegionObjectType type in types)
			{
				if (Random.value < type.SpawnChance[key] && region.objects.AddRegionGenerationObject(type, tile.position) != null)
				{
					break;
				}
			}
		});
	}

	// Returns true if the region holds at least the number of each object listed under "minimums" in the given
	// generator config file.
	public static bool ValidateMinimums(Region region, string configFile)
	{
		ConfigParser config = ConfigParser.GetInstance(configFile);
		if (!config.HasPath(Minimums))
		{
			return true;
		}

		ConfigEntity minimums = config.GetConfig(Minimums);
		foreach (string objectId in minimums.ChildNames)
		{
			int minimum = int.Parse(minimums.GetValue(objectId));
			int count = region.objects.GetObjectsOfType(objectId).Count;
			if (count < minimum)
			{
				Debug.LogFormat("Generated region {0} has {1} {2}, needs {3}", region.Id, count, objectId, minimum);
				return false;
			}
		}

		return true;
	}

	// Runs every configured run of the automata, in order, over a map the size of the region.
	private static CellularAutomata RunAutomata(Region region, string configFile)
	{
		ConfigEntity automataConfig = ConfigParser.GetInstance(configFile).GetConfig(AutomataPath);
		CellularAutomata automata = new CellularAutomata(region.SizeX, region.SizeY, automataConfig.GetChild(AutomataConfig));

		ConfigEntity runs = automataConfig.GetChild(AutomataRuns);
		// Runs are numbered 1, 2, 3 and so on; the first missing number ends them, as in CellularAutomataTest.
		for (int i = 1; runs.HasChild(i.ToString()); i++)
		{
			automata.Simulate(runs.GetChild(i.ToString()));
		}

		return automata;
	}

	// Returns what each cell value becomes, keyed by the value as written in the config.
	private static Dictionary<string, string> GetCellIds(string configFile)
	{
		return ConfigUtils.ParseDictionary<string>(ConfigParser.GetInstance(configFile).GetConfig(AutomataPath), AutomataCells);
	}
}

using System.Collections.Generic;
using UnityEngine;

// Decides where the clusters of one kind of object go in a region and how many objects each cluster gets. It reads a
// config entity holding:
//   clustercount       - number of clusters (int range, e.g. "2-3")
//   objectspercluster  - objects in each cluster (int range, rolled per cluster), or instead
//   totalobjects       - objects in all clusters together (int range), shared out evenly
//   clusterseparation  - optional, the least distance in tiles between two cluster centres (default 0)
//   distancefromedge   - optional, the least distance in tiles between a centre and the map edge (default 0)
// All random picks are made here, in the constructor, through UnityEngine.Random, so a seed gives the same clusters.
public class ClusterDistributor
{
	// Tries made to find a centre far enough from the others before the last try is taken anyway.
	private static readonly int CenterTries = 100;

	// The clusters decided for the region.
	private List<ClusterData> clusters = new List<ClusterData>();

	// Decides the clusters for the region from the config.
	public ClusterDistributor(Region region, ConfigEntity config)
	{
		int clusterCount = ConfigUtils.GetRandomFromRangeInt(config.GetValue(ConfigConstants.ClusterTotalClusters));
		int separation = int.Parse(config.GetValueOrDefault(ConfigConstants.ClusterSeparation, "0"));
		int distanceFromEdge = int.Parse(config.GetValueOrDefault(ConfigConstants.ClusterDistanceFromEdge, "0"));

		bool countPerCluster = config.HasChild(ConfigConstants.ClusterObjectsPerCluster);
		int totalObjects = countPerCluster ? 0 : ConfigUtils.GetRandomFromRangeInt(config.GetValue(ConfigConstants.ClusterTotalObjects));

		for (int i = 0; i < clusterCount; i++)
		{
			int objectCount;
			if (countPerCluster)
			{
				objectCount = ConfigUtils.GetRandomFromRangeInt(config.GetValue(ConfigConstants.ClusterObjectsPerCluster));
			}
			else
			{
				// The remainder goes to the first clusters: 7 objects in 3 clusters gives 3, 2 and 2.
				objectCount = totalObjects / clusterCount + (i < totalObjects % clusterCount ? 1 : 0);
			}

			clusters.Add(new ClusterData(objectCount, FindCenter(region, separation, distanceFromEdge)));
		}
	}

	// The clusters, each with its centre and object count.
	public IEnumerable<ClusterData> Clusters
	{
		get { return clusters; }
	}

	// Picks a random centre at least distanceFromEdge tiles inside the map, and at least separation tiles (counted
	// along the longer axis) from the centres already picked.
	private MapPosition FindCenter(Region region, int separation, int distanceFromEdge)
	{
		int minX = Mathf.Min(distanceFromEdge, region.SizeX - 1);
		int minY = Mathf.Min(distanceFromEdge, region.SizeY - 1);
		int maxX = Mathf.Max(minX + 1, region.SizeX - distanceFromEdge);
		int maxY = Mathf.Max(minY + 1, region.SizeY - distanceFromEdge);

		MapPosition center = null;
		for (int tries = 0; tries < CenterTries; tries++)
		{
			center = MapPosition.Position(Random.Range(minX, maxX), Random.Range(minY, maxY));
			if (IsSeparated(center, separation))
			{
				break;
			}
		}

		return center;
	}

	// Returns true if the position is at least separation tiles from every centre picked so far.
	private bool IsSeparated(MapPosition position, int separation)
	{
		foreach (ClusterData cluster in clusters)
		{
			int distance = Mathf.Max(Mathf.Abs(cluster.centerPosition.x - position.x), Mathf.Abs(cluster.centerPosition.y - position.y));
			if (distance < separation)
			{
				return false;
			}
		}

		return true;
	}
}

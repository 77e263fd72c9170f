using System.Collections.Generic;
using UnityEngine;

// Cluster data used to distrubte map objects in an area, suchs as trees in a forest, or thugs in a village.
public class ClusterData
{
	// The number of object to spawn around a given center position.
	public int objectCount;

	// The position around which to distribute the cluster.
	public MapPosition centerPosition;
	
	// Constructs a new cluster given the size and position.
	public ClusterData(int objectCount, MapPosition centerPosition)
	{
		this.objectCount = objectCount;
		this.centerPosition = centerPosition;
	}
	
	// Generates positions for the objcts of this cluster, using the object count of the cluster.
	public IEnumerable<MapPosition> GenerateObjectPositions(Region region, int width, int height)
	{
		return GenerateObjectPositions(region, width, height, objectCount);
	}

	// Generates a number of spawn positions around the position of the cluster, adhering to the parameters. A particular
	// distribution will theoretically look something like this, with C being the center. The ring starts at distance 2, 
	// as it happens to be the min distance, but min distance might be increased. This will also only yield firm results
	// if the cluster fits inside the map. The position within the ring sets is completely randomized.
	//
	//   x x x x x
	//   x 2 2 2 x
	//   x 2 C 2 x
	//   x 2 2 2 x 
	//   x x x x x
	public IEnumerable<MapPosition> GenerateObjectPositions(Region region, int width, int height, int count)
	{
		List<MapPosition> positions = new List<MapPosition>();
		HashSet<MapPosition> takenPositions = new HashSet<MapPosition>();
		// The centre is always taken first, without a bounds check, so it counts toward the object
		// count.
		AddPosition(centerPosition, positions, takenPositions, width, height);
		var minDistance = Mathf.Min(width, height);
		// The largest offset starts at minDistance plus 2. For example, 1x1 objects give an offset
		// range of 1 to 3.
		var maxDistance = Mathf.Min(minDistance + 2);
		
		for (var i = positions.Count; i < count; i++)
		{
			for (var tries = 1; tries < 1000; tries++)
			{
				// Generate a position within the given range.
				int distanceX = Random.Range(0, maxDistance + 1);
				if (Random.value > 0.5)
				{
					distanceX = -distanceX;
				}

				// An x offset below minDistance forces a y offset of at least minDistance. Because
				// the sign is applied after this check, a negative x offset always takes this
				// branch.
				int distanceY = distanceX < minDistance ? Random.Range(minDistance, maxDistance + 1) : Random.Range(0, maxDistance + 1);
				if (Random.value > 0.5)
				{
					distanceY = -distanceY;
				}

				// Take the position if it's free, otherwise expand the ring every so many tries.
				var position = MapPosition.Position(centerPosition.x + distanceX, centerPosition.y + distanceY);
				if (CanAddPosition(region, takenPositions, position, width, height))
				{
					AddPosition(position, positions, takenPositions, width, height);
					break;
				}
                
				// The search is widened every 250 tries. For 1x1 objects the maximum grows 3, 4,
				// 5, 6.
				if (tries % 250 == 0)
				{
					maxDistance += minDistance;
				}
                
				// After 999 failed tries the object is skipped, so fewer positions than count may
				// be returned.
				if (tries == 999)
				{
					Debug.LogError("Couldn't find proper position around " + (string)centerPosition);
				}
			}
		}
		
		return positions;
	}

	// Determines whether a position is available and the position is in bounds.
	private bool CanAddPosition(Region region, HashSet<MapPosition> takenPositions, MapPosition position, int width, int height)
	{
		if (!region.IsInBounds(position) || 
			!region.IsInBounds(position.x + width, position.y + height))
		{
			return false;
		}

		for (var subX = 0; subX < width; subX++)
		{
			for (var subY = 0; subY < height; subY++)
			{
				if (takenPositions.Contains(MapPosition.Position(position.x + subX, position.y + subY)))
				{
					return false;
				}
			}
		}

		return true;
	}

	// Adds a position to the list of positions. This will also mark off space occupied by objects.
	private void AddPosition(MapPosition position, List<MapPosition> positions, HashSet<MapPosition> takenPositions, int width, int height)
	{
		positions.Add(position);
		// Every tile of the footprint is marked, so later objects cannot overlap this one.
		for (var subX = 0; subX < width; subX++)
		{
			for (var subY = 0; subY < height; subY++)
			{
				takenPositions.Add(MapPosition.Position(position.x + subX, position.y + subY));
			}
		}
	}
}

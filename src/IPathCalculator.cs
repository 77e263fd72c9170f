/*
 * Contract for path and distance queries between map positions. A path can go to one target or a
 * set of targets within a distance, optionally forcing caching.
 */
using System.Collections.Generic;

public interface IPathCalculator
{
	#region Public Methods

	AstarPathCalculator.AstarResult GetPath(MapPosition source, IEnumerable<MapPosition> targets, int distance, bool forceCaching = false);

	AstarPathCalculator.AstarResult GetPath(MapPosition source, MapPosition target, int distance, bool forceCaching = false);

	int GetDistance(MapPosition source, MapPosition target, bool forceCaching = false);

	#endregion Public Methods
}

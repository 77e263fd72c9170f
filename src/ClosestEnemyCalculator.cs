/*
 * Finds tiles from which any of the given targets can be shot within a range, and picks the one
 * the region's path calculator reaches first from a source. Line-of-sight answers for each ordered
 * pair of tiles are memoised for the life of the calculator. Repeated queries therefore call
 * Region.CanShoot only once per pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Finds the positions from which targets can be shot, and the one closest to a source
/// </summary>
public class ClosestEnemyCalculator {

    Region region;
    /// <summary>
    /// Indexed as [fromX, fromY, toX, toY]. Size grows with the square of the tile count: a 50x50
    /// region needs 6,250,000 entries per array.
    /// </summary>
    bool[,,,] canShoot;
    bool[,,,] canShootCalculated;

    /// <summary>
    /// distance is whatever region.PathCalculator.GetDistance reports from source to
    /// shootingPosition.
    /// </summary>
    public class ShootingPosition {
        public MapPosition source;
        public MapPosition target;
        public MapPosition shootingPosition;
        public int distance;

        public ShootingPosition(MapPosition source, MapPosition target, MapPosition shootingPosition, int distance) {
            this.source = source;
            this.target = target;
            this.shootingPosition = shootingPosition;
            this.distance = distance;
        }
    }

    public ClosestEnemyCalculator(Region region) {
        this.region = region;
        canShoot = new bool[region.SizeX, region.SizeY, region.SizeX, region.SizeY];
        canShootCalculated = new bool[region.SizeX, region.SizeY, region.SizeX, region.SizeY];
    }

    /// <summary>
    /// Candidate tiles are collected into a set, so overlapping target ranges do not repeat them.
    /// One multi-target search with distance 0 then ends on the nearest reachable candidate.
    /// Returns null when that search returns null.
    /// </summary>
    public MapPosition GetClosestShootingPosition(MapPosition source, IEnumerable<MapPosition> targets, float distance, Func<MapPosition, bool> filter) {
        // Pick the node we can shoot from that is closest
        IEnumerable<MapPosition> shootingPositions = new HashSet<MapPosition>(GetShootingPositions(source, targets, distance, filter).Select(x => x.shootingPosition));
        AstarPathCalculator.AstarResult path = region.PathCalculator.GetPath(source, shootingPositions, 0);
        if (path == null) {
            return null;
		}   
		return path.chosenTarget;
    }
        
    /// <summary>
    /// Scans a square of side 2*ceil(distance)+1 around each target. It keeps tiles that are within
    /// distance*100 by weighted distance, in bounds, accepted by filter and in line of sight. With
    /// distance 1.5, ceil gives 2 and a 5x5 square is scanned. Each kept tile costs a separate path
    /// query from source.
    /// </summary>
    public IEnumerable<ShootingPosition> GetShootingPositions(MapPosition source, IEnumerable<MapPosition> targets, float distance, Func<MapPosition, bool> filter) {
        List<ShootingPosition> shootingPositions = new List<ShootingPosition>();
        
        int distanceCeil = Mathf.CeilToInt(distance);

        foreach (MapPosition shootingTarget in targets) {
            // Check all positions in a circle of 'distance' around target
            for (int x = -distanceCeil; x <= distanceCeil; x++)
                for (int y = -distanceCeil; y <= distanceCeil; y++) {
                    MapPosition shootingPosition = MapPosition.Position(shootingTarget.x + x, shootingTarget.y + y);
                    if (Utils.GetDistanceMultiplied(shootingPosition, shootingTarget, 141) > distance * 100) {
                        continue;
                    }
                    if (!region.IsInBounds(shootingPosition)) {
                        continue;
                    }
                    if (!filter(shootingPosition)) {
                        continue;
                    }
                    if (Utils.GetDistanceMultiplied(shootingTarget, shootingPosition, 141) > distance * 100) {
                        continue;
                    }
                    if (!CanShoot(shootingPosition, shootingTarget)) {
                        continue;
                    }
                    shootingPositions.Add(new ShootingPosition(source, shootingTarget, shootingPosition, region.PathCalculator.GetDistance(source, shootingPosition)));
                }
        }
        return shootingPositions;
    }

    /// <summary>
    /// The first query of a pair fills both arrays, and later queries read them. Pairs are
    /// directional, so (a,b) and (b,a) are cached separately.
    /// </summary>
    private bool CanShoot(MapPosition source, MapPosition target) {
        if (canShootCalculated[source.x, source.y, target.x, target.y]) {
            return canShoot[source.x, source.y, target.x, target.y];
        }
        canShootCalculated[source.x, source.y, target.x, target.y] = true;
        canShoot[source.x, source.y, target.x, target.y] = region.CanShoot(source, target);
        return canShoot[source.x, source.y, target.x, target.y];
    }
}

/*
 * Holds a blood puddle's world position, region and creation time, and picks a random sprite
 * variant when created. Its tile and region are looked up on each access, and ShouldDestroy
 * reports when a full in-game day has passed since the puddle appeared.
 */
using UnityEngine;
using System;

[Serializable]
public class BloodPuddle {

    float worldX;
    float worldY;

    string regionId;

    float timeCreated;

    public int puddleType;

    public BloodPuddle(string regionId, Vector2 position) {
        this.regionId = regionId;
        worldX = position.x;
        worldY = position.y;
        timeCreated = GameManager.Instance.TimeManager.GameTime;
        // The integer overload of Random.Range excludes its upper bound, so puddleType is always a
        // valid index into BloodPuddleSprites.
        puddleType = UnityEngine.Random.Range(0, ConfigUtils.BloodPuddleSprites.Length);
    }

    public Vector3 WorldPosition {
        get {
            return new Vector3(worldX, worldY, 0);
        }
        protected set {
            worldX = value.x;
            worldY = value.y;
        }
    }

    public MapPosition MapPosition {
        get {
            return RegionMapScript.ToMapPosition(WorldPosition);
        }
    }

    public Region Region {
        get {
            return GameState.Instance.regions.GetRegion(regionId);
        }
    }

    public RegionTile Tile {
        get {
            return Region.GetTile(MapPosition);
        }
    }

    public string Sprite {
        get {
            return ConfigUtils.BloodPuddleSprites[puddleType];
        }
    }

    /// <summary>
    /// Becomes true once GameTime has advanced by Utils.DayLength or more since creation.
    /// </summary>
    public bool ShouldDestroy {
        get {
            return GameManager.Instance.TimeManager.GameTime >= timeCreated + Utils.DayLength;
        }
    }
}

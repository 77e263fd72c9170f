using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Puts one configured object on a visible world tile near the base that is empty or holds an
/// "openfield" object, replacing whatever object is on that tile and then generating the new
/// object's attributes.
/// </summary>
[EventStepActionType("creatingworldobject")]
public class EventActionCreateWorldObject : EventStepAction {
    
    public string ObjectId { get; private set; }
    public int MinDistance { get; private set; }

    public EventActionCreateWorldObject(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        this.ObjectId = config.GetValue(ConfigConstants.PropertyObject);
        this.MinDistance = int.Parse(config.GetValueOrDefault(ConfigConstants.PropertyDistance, "1"));
    }

    public override void PerformAction(RandomEvent randomEvent) {
        var region = GameState.Instance.regions.WorldRegion;

        RegionTile[] freeTiles = new RegionTile[0];
        int distance = MinDistance;
        // Widens the search one step at a time from MinDistance, passing the step times 100 as the
        // radius; when the step reaches the region's width, the action logs an error and returns
        // without placing anything.
        while (freeTiles.Length == 0) {
            freeTiles = region.GetNeighbours(Utils.BasePosition, distance * 100).Where(IsEmptyWorldTile).ToArray();
            if (distance == region.SizeX) {
                Debug.LogError("Can't find empty spot");
                return;
            }
            distance++;
        }

        var pos = freeTiles[Random.Range(0, freeTiles.Length)];
        
        var obj = region.objects.ReplaceRegionObject(pos.WorldObject, ObjectId, pos.position);
        obj.GenerateAttributes();
    }

    private static bool IsEmptyWorldTile(RegionTile tile) {
        return tile.Visible && (tile.WorldObject == null || tile.WorldObject.Type.Id == "openfield");
    }
}

/*
 * A rectangular mine that forwards harvesting to the resource objects on its own tiles. Harvest
 * has every such resource harvest and then destroys the mine. RepeatHarvest takes from one allowed
 * resource per call and destroys the mine once its contents are empty.
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class MineRegionObject : RectangulareRegionObject {
    public MineRegionObject(string regionId, string objTypeId, MapPosition bottomLeft, MapPosition topRight) : base(regionId, objTypeId, bottomLeft, topRight) {
    }

    public override void Harvest(object[] items, Survivor doer, TaskBase task) {
        foreach (var tile in Tiles) {
            // Tiles with no resource are skipped.
            if (tile.Resource != null) {
                ((tile.Resource as RectangulareRegionObject)).Harvest(items, doer, task);
            }
        }
        _contents = null;
        DestroyObject();
    }

    public override bool RepeatHarvest(object[] items, Survivor doer, TaskBase task) {
        foreach (var tile in Tiles) {
            // Only resources whose type id is listed in HarvestTypes count, and the break stops
            // after the first, so each call harvests from one resource.
            if (tile.Resource != null && Type.HarvestTypes.Contains(tile.Resource.Type.Id)) {
                ((tile.Resource as RectangulareRegionObject)).RepeatHarvest(items, doer, task);
                break;
            }
        }
        // Contents is read right after this, so _contents is cleared first to drop the value
        // cached before the harvest.
        _contents = null;
        if (Contents.IsEmpty) {
            DestroyObject();
        }
        // Signals that "harvest" changed. The return value is true exactly when the mine was just
        // destroyed for being empty.
        AttributeChanged("harvest");
        return Contents.IsEmpty;
    }
}

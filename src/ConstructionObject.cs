/*
 * Represents a blueprint under construction. It reports the shared under-construction type,
 * borrows the finished object's minimap colour and footprint passability, and never blocks shots.
 * BuildContent swaps it for the finished object, while Cancelled destroys it and refunds the
 * blueprint's costs to inventory.
 */
using System;
using System.Linq;

[Serializable]
public class ConstructionObject : RectangulareRegionObject {

    ConstructionObject(string regionId, string typeId, MapPosition bottomLeft, MapPosition topRight) : base(regionId, typeId, bottomLeft, topRight) {
    }

    public override RegionObjectType Type {
        get {
            return BlueprintType.UnderConstructionObject;
        }
    }

    public BlueprintType BlueprintType {
        get {
            return (EntityTypeGetter<BlueprintType>.GetEntityType(typeId));
        }
    }

    public override string MinimapColor {
        get {
            return BlueprintType.ConstructedObject.MinimapColor;
        }
    }

    /// <summary>
    /// Builds a temporary finished object at the same bottom-left corner on every call and asks it
    /// about the tile, so the site blocks movement where the finished building will. If that object
    /// would exceed the map, every tile is impassable.
    /// </summary>
    public override bool IsPassable(MapPosition position) {
        RegionObject constructedObject = BlueprintType.ConstructedObject.Create(Region.Id, bottomLeft);
        if (!constructedObject.IsInBounds) {
            // The region object exceeds map boundaries, so there's no way this is passable
            return false;
        }
        return constructedObject.IsPassable(position);
    }

    public override bool IsShotBlocking(MapPosition position) {
        // We need to be able to build stuff in here - so stay passable
        return false;
    }

    /// <summary>
    /// topRight is inclusive: a 3x2 object placed at (4,4) spans to (6,5).
    /// </summary>
    public static ConstructionObject Create(string regionId, BlueprintType objType, MapPosition position) {
        MapPosition topRight = MapPosition.Position(position.x + objType.ConstructedObject.Width - 1, position.y + objType.ConstructedObject.Height - 1);
        return new ConstructionObject(regionId, objType.ConstructedObject.Id, position, topRight);
    }

    /// <summary>
    /// Replaces this object with the finished one at the same corner, then applies the blueprint's
    /// attributes, posts a notification at its first tile and logs analytics.
    /// </summary>
    public void BuildContent() {
        RegionObject newObj = GameState.Instance.regions.GetRegion(regionId).objects.ReplaceRegionObject(this, BlueprintType.ConstructedObject.Id, BottomLeft);
        newObj.GenerateAttributes(BlueprintType);
        NotificationCenter.InfoLog(newObj.Type.Name + " built", newObj.TilePositions.First());
        AnalyticsManager.Instance.LogBuildingBuilt(BlueprintType.ConstructedObject.Name);
    }

    /// <summary>
    /// Destroys the site first, then returns the full cost list to inventory.
    /// </summary>
    public void Cancelled() {
        DestroyObject();
        GameState.Instance.inventory.AddItems(BlueprintType.Costs);
    }
}

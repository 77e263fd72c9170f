/*
 * Models a rectangular building whose outer ring of tiles are walls, except for a door tile on the
 * bottom row. The wall map is built lazily and is not serialized. It decides passability, shot
 * blocking and whether another object may be built on a tile.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BuildingRegionObject : RectangulareRegionObject {

    [NonSerialized]
    Dictionary<MapPosition, bool> _walls;
    /// <summary>
    /// Keys are the perimeter tiles of the footprint, and a value of true means wall. For a 4x3
    /// building at (10,5), the perimeter is x 10..13 on rows 5 and 7, plus (10,6) and (13,6). With
    /// DoorPosition 1, (11,5) stays a key but is set to false.
    /// </summary>
    Dictionary<MapPosition, bool> Walls {
        get {
            if (_walls == null) {
                _walls = new Dictionary<MapPosition, bool>();
                for (int i = BottomLeft.x; i < BottomLeft.x + Type.Width; i++) {
                    for (int j = BottomLeft.y; j < BottomLeft.y + Type.Height; j++) {
                        if (i == BottomLeft.x || i == BottomLeft.x + Type.Width - 1 ||
                            j == BottomLeft.y || j == BottomLeft.y + Type.Height - 1) {
                            _walls[MapPosition.Position(i, j)] = true;
                        }
                    }
                }
                _walls[MapPosition.Position(BottomLeft.x + (Type as BuildingObjectType).DoorPosition, BottomLeft.y)] = false;
            }
            return _walls;
        }
    }

    public BuildingRegionObject(string regionId, string objTypeId, MapPosition bottomLeft, MapPosition topRight) : base(regionId, objTypeId, bottomLeft, topRight) {
    }

    /// <summary>
    /// The door tile is passable because its stored value is false; interior tiles are passable
    /// because they have no key.
    /// </summary>
    public override bool IsPassable(MapPosition position) {
        return !(Walls.ContainsKey(position) && Walls[position]);
    }

    /// <summary>
    /// A null position is treated as blocking.
    /// </summary>
    public override bool IsShotBlocking(MapPosition position) {
        if (position == (MapPosition)null) {
            return true;
        }

        return Walls.ContainsKey(position) && Walls[position];
    }

    /// <summary>
    /// Any perimeter tile, including the door, forbids building; interior tiles allow it.
    /// </summary>
    public override bool CanBuildInTile(MapPosition position) {
        return !Walls.ContainsKey(position);
    }
}

/*
 * Wraps a blueprint type id and forwards questions about costs, research, names, sprites and build
 * locations to the BlueprintType, which is resolved from the id on every access. Only the id is
 * kept as state.
 */
using System;

[Serializable]
public class Blueprint : IIdentifiable, IDisplayName, ITextAndSprite {

    string typeId;

    public Blueprint(string typeId) {
        this.typeId = typeId;
    }

    public BlueprintType Type {
        get {
            return EntityTypeGetter<BlueprintType>.GetEntityType(typeId);
        }
    }

    public string Id {
        get {
            return typeId;
        }
    }

    public bool CostsAvailable {
        get {
            return Type.CostsAvailable;
        }
    }

    public bool ResearchAvailable {
        get {
            return Type.ResearchAvailable;
        }
    }

    public string DisplayName {
        get {
            return Type.ConstructedObject.Name;
        }
    }

    public string Sprite {
        get {
            return Type.Sprite;
        }
    }

    /// <summary>
    /// Removes the type's whole cost list from the shared inventory and returns what RemoveItems
    /// reports.
    /// </summary>
    public bool RemoveCosts() {
        return GameState.Instance.inventory.RemoveItems(Type.Costs, false);
    }

    /// <summary>
    /// Uses the first entry of the finished object's default sprite list.
    /// </summary>
    public string PreviewSprite {
        get {
            return Type.ConstructedObject.DefaultSprite[0];
        }
    }

    public bool CanBuildBasedIn(RegionTile tile) {
        return Type.CanBuildBasedIn(tile.Region, tile);
    }
}

/*
 * Builds the map legend in Start. It collects every region object type that is a WorldObjectType
 * flagged ShowInLegend, adds a random-event entry at the end, binds that container and draws the
 * slabs.
 */
using System.Linq;

public class MapLegendAutoListScript : AutoListComponentScript<ITextAndSprite, MapLegendSlabScript>
{
    public override MapLegendSlabScript SlabPrefab 
    {
        get 
        {
            // Looked up every time it is read; the result is not cached.
            return ResourceLoader<MapLegendSlabScript>.GetLoader("Prefabs").GetResource("MapLegendSlabPrefab", false);
        }
    }

    protected void Start()
    {
        var mCont = new MyContainer<ITextAndSprite>(
            RegionObjectType.AllTypes.Select(x => EntityTypeGetter<RegionObjectType>.GetEntityType(x)).
                Where(x => x is WorldObjectType).
                Cast<WorldObjectType>().Where(x => x.ShowInLegend).
                Select(x => (ITextAndSprite)x));
        mCont.Add(new TextAndSprite("randomevent", "worldobject_randomevent", TextUtils.GetText("map.legend.randomevent", true)));
        Initialize(mCont);
        RefreshDisplay();
    }
}

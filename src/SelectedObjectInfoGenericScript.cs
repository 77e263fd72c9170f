/*
 * List window of info slabs in which each item supplies its own prefab, so SlabPrefab is bypassed
 * and throws. The region overload prefers the object's display infos over the tile's and titles
 * the list with the name and tile position. The combatant overload uses the combatant's own info
 * and name. The overload that takes many combatants only clears subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel that displays information about selected RegionObject and Survivor skills and attributes.
/// Information may be multipaged.
/// </summary>
public class SelectedObjectInfoGenericScript : ListWindowBaseScript<IInfoSlab, SlabBase>
{
    private RegionObject displayedObject;

    protected override SlabBase SlabPrefab
    {
        // Never used, because GetPrefabForItem returns each item's own prefab.
        get { throw new NotImplementedException("Shouldn't call this on SelectedObjectInfoPanelScript"); }
    }

    protected override SlabBase GetPrefabForItem(IInfoSlab item)
    {
        return item.Prefab;
    }

    public bool Initialize(RegionTile tile, RegionObject obj)
    {
        displayedObject = obj;

        ClearSubscriptions();

        IEnumerable<IInfoSlab> infos = null;
        if (displayedObject != null)
        {
            infos = displayedObject.DisplayInfos;
        }
        else if (tile != null)
        {
            infos = tile.DisplayInfos;
        }

        // If neither the object nor the tile has infos, the method returns false and the list is
        // left as it was.
        if (infos == null)
            return false;

        var cont = new MyContainer<IInfoSlab>(infos);
        // The title looks like "Name (position)". It reads tile.position even when an object is
        // given, so a tile is needed here.
        base.Initialize(cont, string.Format("{0} ({1})", displayedObject != null ? displayedObject.Type.Name : tile.InfoTitle, tile.position.ToString()));

        return true;
    }

    public void Initialize(ICombatant combatant)
    {
        ClearSubscriptions();
        // A null combatant returns without changing the list.
        if (combatant == null)
        {
            return;
        }

        base.Initialize(combatant.DisplayInfo, combatant.Name);
    }

    public void Initialize(IEnumerable<ICombatant> combatants)
    {
        ClearSubscriptions();
    }

    private void ClearSubscriptions()
    {
    }
}

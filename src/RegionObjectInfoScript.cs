/*
 * Info window for a region object on a tile. Initialize sends a deselect for the previous object,
 * drops the old tile subscription, and fills the title and attribute list from the object's
 * display infos. It then subscribes to the tile, so any change on the tile runs Initialize again,
 * and it raises a select event. OnDisable sends the matching deselect and forgets the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel that displays information about RegionObjects
/// </summary>
public class RegionObjectInfoScript : WindowPanelBaseScript
{
    [SerializeField]
    private ObjectAttributeAutoListScript attributeList;
    [SerializeField]
    private Image objectImage;

    private RegionTile displayedTile;
    private RegionObject displayedObject;

    protected override void OnDisable()
    {
        base.OnDisable();
        if (displayedObject != null)
        {
            // This matches the select event raised in Initialize, so closing the window always
            // pairs each selection with a deselection.
            EventDispatch.TriggerRegionObjectSelected(displayedObject, false);
            displayedObject = null;
        }
    }

    public bool Initialize(RegionTile tile, RegionObject obj)
    {
        if (displayedObject != null)
        {
            EventDispatch.TriggerRegionObjectSelected(displayedObject, false);
        }
        // The old tile must be unsubscribed before the fields are overwritten; otherwise it would
        // keep calling TileDisplayInfoChanged.
        ClearSubscriptions();
        displayedTile = tile;
        displayedObject = obj;

        // A null object returns false with nothing shown, and no tile is subscribed.
        if (displayedObject == null)
        {
            displayedTile = null;
            return false;
        }

        // Title is either name of region object or of tile
        Initialize(displayedObject != null ? displayedObject.Type.Name : tile.InfoTitle);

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

        if (infos == null)
            return false;

        var cont = new MyContainer<IInfoSlab>(infos);
        attributeList.Initialize(cont);

        // The tile is assigned again here because ClearSubscriptions above set the field to null.
        displayedTile = tile;
        // The handler runs Initialize again, which unsubscribes first, so this handler is
        // registered only once at a time.
        tile.onDisplayInfoChange += TileDisplayInfoChanged;

        RefreshDisplay();
        // The select event is raised only for an object that has not been destroyed.
        if (obj != null && !obj.IsDestoyed)
        {
            EventDispatch.TriggerRegionObjectSelected(obj, true);
        }
        return true;
    }

    private void ClearSubscriptions()
    {
        if (displayedTile != null)
        {
            displayedTile.onDisplayInfoChange -= TileDisplayInfoChanged;
        }
        displayedTile = null;
    }

    /// <summary>
    /// Updates the attribute list when the associated tile changes.
    /// </summary>
    private void TileDisplayInfoChanged()
    {
        Initialize(displayedTile, displayedObject);
    }

    protected override void RefreshDisplay()
    {
        base.RefreshDisplay();
        if (objectImage != null && displayedObject != null)
        {
            objectImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObject.Sprite, false);
        }
        attributeList.RefreshDisplay();
    }
}

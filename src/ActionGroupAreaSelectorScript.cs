/*
 * Lets the player mark one tile or a rectangle of tiles for an action group, then creates one
 * action in each in-bounds tile the group accepts. It uses the base selector's two-phase coroutine
 * flow and overrides the preview, availability and end-of-selection hooks. When the area is
 * confirmed, CreateMultiAction runs before the base AreaSelected stops placement. The stored
 * action group is the shared state that every availability check reads.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ActionGroupAreaSelectorScript : AreaSelectorScript
{
    private ActionGroup actionGroup;

    public void EnterPlacementMode(ActionGroup actionGroup)
    {
        // Set before the base call because the selection coroutine it starts calls IsAvailable,
        // which reads this group.
        this.actionGroup = actionGroup;

        EnterPlacementMode(GameState.Instance.regions.BaseRegion);
    }

    protected override GameObject GetStartHighlightGameObject(RegionTile tile)
    {
        // Two layers of sprite

        GameObject previewObj = new GameObject("Highlight");
        SpriteRenderer rend = previewObj.AddComponent<SpriteRenderer>();
        rend.sprite = GameManager.Instance.SpriteManager.GetSprite( StringConstants.HighlightWhiteSpriteName );
        rend.color = ConfigUtils.ParseColor(ConfigUtils.DisplayMetadata.GetValue("displaymetadata.color.areaselecttilehighlight"));
        rend.sortingOrder = ZPositions.TileHighlight;

        // The object layer is added only when the group accepts the tile and the tile's region
        // object renders at this position, so other tiles show just the tinted square.
        if (IsAvailable(tile) && tile.RegionObject.ShouldRenderAt(tile.position))
        {
            GameObject objHighlightPrew = new GameObject("Object Highlight");
            objHighlightPrew.transform.SetParent(previewObj.transform);
            objHighlightPrew.transform.localScale = Vector3.one;
            // The offset is local to the base highlight, so the object sprite sits at the region
            // object's offset from the tile.
            objHighlightPrew.transform.localPosition = new Vector3(tile.RegionObject.Offset.x, tile.RegionObject.Offset.y, 0);

            rend = objHighlightPrew.AddComponent<SpriteRenderer>();
            rend.sprite = GameManager.Instance.SpriteManager.GetSprite( tile.RegionObject.Sprite );
            rend.color = ConfigUtils.ParseColor(ConfigUtils.DisplayMetadata.GetValue("displaymetadata.color.areaselectobjecthighlight"));
            rend.sharedMaterial = GameManager.Instance.spriteHighlightMaterial;
            rend.sortingOrder = ZPositions.DarkenDisplay;
        }
        return previewObj;
    }

    protected override GameObject GetAreaHighlightGameObject(RegionTile tile)
    {
        return GetStartHighlightGameObject(tile);
    }

    protected override float GetPreviewZ()
    {
        return -20f;
    }

    /// <summary>
    /// Availability shows instead in whether GetStartHighlightGameObject added the object layer.
    /// </summary>
    protected override void SetPreviewAvailability(GameObject obj, bool available)
    {
        // Action groups always show availability representation
        obj.SetActive(true);
    }

    protected override bool IsTileSelectionEnded(MapPosition startPosition, MapPosition endPosition)
    {
        // For example, clicking tile (3,4) and releasing without moving leaves start and end
        // equal, so the release is ignored. The next left click outside UI, say over (6,8), ends
        // the selection with that rectangle. Dragging to another tile ends it on mouse-up instead.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
            return true;

        if (startPosition != endPosition)
            return base.IsTileSelectionEnded(startPosition, endPosition);

        return false;
    }

    protected override bool IsAvailable(RegionTile tile)
    {
        // Action group ignores preview availability check
        return actionGroup.IsAvailableInTile(tile);
    }

    protected override void AreaSelected(MapPosition pos1, MapPosition pos2)
    {
        CreateMultiAction(pos1, pos2);

        base.AreaSelected(pos1, pos2);
    }

    private void CreateMultiAction(MapPosition pos1, MapPosition pos2)
    {
        int minX = Mathf.Min(pos1.x, pos2.x);
        int minY = Mathf.Min(pos1.y, pos2.y);
        int maxX = Mathf.Max(pos1.x, pos2.x);
        int maxY = Mathf.Max(pos1.y, pos2.y);

        // The area-task tutorial counts as read only when the rectangle spans more than one tile.
        if (pos1 != pos2)
            GameState.Instance.tutorialManager.MarkTutorialRead(ConfigConstants.HelpIdAreaTasks);

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                if (!region.IsInBounds(i, j))
                    continue;

                RegionTile tile = region.GetTile(i, j);
                // Each tile is checked again here, so unavailable tiles inside the rectangle are
                // skipped without notice.
                if (IsAvailable(tile))
                {
                    CreateSingleAction(tile);
                }
            }
        }
    }

    private void CreateSingleAction(RegionTile tile)
    {
        actionGroup.CreateActionInTile(tile);
    }
}

/*
 * Places buildings from a blueprint on the base region, either one at a time under the cursor or
 * over a dragged rectangle, using the base selector's coroutine flow. Each time the selected area
 * changes, it works out whether the planned buildings would cut off parts of the base, using a
 * ConnectivityTester built on entry. It also refreshes a field of pooled colored markers around
 * the area that show which tiles could hold the object. Placement checks blocking, tile
 * availability and cost in that order, then creates one build task per placed tile. A failure
 * re-enters placement with the same blueprint, and a success does so only while the multi-build
 * input is held.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingPlacerScript : AreaSelectorScript
{
    private Blueprint blueprint;
    private ConnectivityTester connectivityTester;
    /// <summary>
    /// Set in SelectedAreaChanged and read by IsAvailable and the placement methods, so it always
    /// reflects the area as it last changed.
    /// </summary>
    private bool isBlocking;

    private Transform _availabilityParent;
    // Availability displays
    private Dictionary<MapPosition, SpriteRenderer> availabilityDisplays = new Dictionary<MapPosition, SpriteRenderer>();
    // Availability display pool for previously made objects
    private Stack<SpriteRenderer> availabilityDisplayPool = new Stack<SpriteRenderer>();

    private static int AvailabilityDisplayRange
    {
        get { return int.Parse(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataPlacementPreviewAvailabilityRange)); }
    }

    private static Color AvailabilityDisplayAvailableColor
    {
        get { return ConfigUtils.ColorPlacementAvailabile; }
    }

    private static Color AvailabilityDisplayUnavailableColor
    {
        get { return ConfigUtils.ColorPlacementUnavailabile; }
    }

    private Transform AvailabilityParent
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so the parent is rebuilt if
            // it was destroyed.
            if(_availabilityParent == null)
            {
                _availabilityParent = new GameObject("Build Availability").transform;
            }

            return _availabilityParent;
        }
    }

    public void EnterPlacementMode(Blueprint blueprint)
    {
        this.blueprint = blueprint;

        EnterPlacementMode(GameState.Instance.regions.BaseRegion);

        // Made after the base call. The selection coroutine first waits a frame, so
        // SelectedAreaChanged, which uses the tester, only runs later.
        connectivityTester = new ConnectivityTester(region);
    }

    protected override GameObject GetStartHighlightGameObject(RegionTile tile)
    {
        GameObject previewObj = new GameObject("Build Preview");
        SpriteRenderer rend = previewObj.AddComponent<SpriteRenderer>();
        rend.sprite = GameManager.Instance.SpriteManager.GetSprite( blueprint.PreviewSprite );
        rend.sortingOrder = ZPositions.BuildPreview;
        return previewObj;
    }

    protected override GameObject GetAreaHighlightGameObject(RegionTile tile)
    {
        return GetStartHighlightGameObject(tile);
    }

    protected override float GetPreviewZ()
    {
        return -10f;
    }

    public override void StopPlacement()
    {
        base.StopPlacement();

        // For example, with range 3, minX becomes int.MaxValue - 3 and maxX wraps past
        // int.MaxValue to a negative value in unchecked arithmetic. Every shown marker is then out
        // of range and goes back to the pool, and the rebuild loop runs no times.
        ClearAvailabilityOutOfRange(MapPosition.Position(int.MaxValue, int.MaxValue), MapPosition.Position(int.MaxValue, int.MaxValue));
    }

    protected override bool IsAvailable(RegionTile tile)
    {
        // A blocking result makes every tile unavailable, so the whole preview turns red.
        return !isBlocking && blueprint.CanBuildBasedIn(tile);
    }

    protected override void SetPreviewAvailability(GameObject obj, bool available)
    {
        // Unavailable previews are tinted red instead of hidden. The object must carry a
        // SpriteRenderer, which GetStartHighlightGameObject adds.
        obj.GetComponent<SpriteRenderer>().color = available ? Color.white : Color.red;
    }

    protected override void StartTileSelected(MapPosition position)
    {
        if(blueprint.Type.Placement == BlueprintType.PlacementType.Area)
        {
            base.StartTileSelected(position);
        }
        else
        {
            // A failed single placement restarts placement mode so the same blueprint can be tried
            // again.
            if (!PlaceSingleBuilding(position))
            {
                StopPlacement();
                EnterPlacementMode(blueprint);
            }
            else
            {
                PlayPlacementSound();
                StopPlacement();

                // Without the multi-build input held, the mode ends after one successful
                // placement.
                if (GameManager.Instance.InputManager.MultiBuildSelectionHeld) // multibuild
                    EnterPlacementMode(blueprint);
            }
        }


    }

    protected override void AreaSelected(MapPosition pos1, MapPosition pos2)
    {
        if (!CreateMultiBuildTask(pos1, pos2))
        {
            StopPlacement();
            EnterPlacementMode(blueprint);

        }
        else
        {
            PlayPlacementSound();
            StopPlacement();

            if (GameManager.Instance.InputManager.MultiBuildSelectionHeld) // multibuild
                EnterPlacementMode(blueprint);

        }
    }

    protected override MapPosition GetMapMousePosition()
    {
        Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        MapPosition mapMousePosition = RegionMapScript.ToMapPosition(mousePosition);
        MapPosition objBottomLeft = GetBottomLeftOfObject(mapMousePosition);

        return objBottomLeft;
    }

    protected override void SelectedAreaChanged(MapPosition pos1, MapPosition pos2)
    {
        // Passable objects never block, so they skip the connectivity test.
        isBlocking = !blueprint.Type.ConstructedObject.IsPassable && IsBlocking(pos1, pos2);

        // Set availability
        List<MapPosition> availabilityLocations = ClearAvailabilityOutOfRange(pos1, pos2);

        foreach (MapPosition pos in availabilityLocations)
        {
            SpriteRenderer display = GetAvailabilityObjFromPool();
            display.transform.position = RegionMapScript.ToTileCenter(pos);
            // The color uses CanTileHoldObject rather than IsAvailable, so it ignores the blocking
            // result.
            display.color = IsTileAvailable(pos) ? AvailabilityDisplayAvailableColor : AvailabilityDisplayUnavailableColor;
            display.gameObject.SetActive(true);
            availabilityDisplays[pos] = display;
        }

        base.SelectedAreaChanged(pos1, pos2);
    }

    private bool PlaceSingleBuilding(MapPosition position)
    {
        if (isBlocking)
        {
            NotificationCenter.ErrorLog("Building here will block areas of the base");
            return false;
        }

        RegionTile tile = region.GetTile(position);

        if(!IsAvailable(tile))
        {
            NotificationCenter.ErrorLog(string.Format(TextConstants.CantBuildHere));
            return false;
        }


        // Costs are taken only after the blocking and availability checks pass, and the task is
        // made only once payment works.
        if (!blueprint.RemoveCosts())
        {
            NotificationCenter.ErrorLog(string.Format(TextConstants.NotEnoughResourcesTo, blueprint.Type.Verb));
            return false;
        }

        CreateBuildTask(tile);

        return true;
    }

    private bool CreateMultiBuildTask(MapPosition pos1, MapPosition pos2)
    {
        if (isBlocking)
        {
            NotificationCenter.ErrorLog("Building here will block areas of the base");
            return false;
        }

        bool successfulPlacement = false;

        int minX = Mathf.Min(pos1.x, pos2.x);
        int minY = Mathf.Min(pos1.y, pos2.y);
        int maxX = Mathf.Max(pos1.x, pos2.x);
        int maxY = Mathf.Max(pos1.y, pos2.y);

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                if (!region.IsInBounds(i, j))
                    continue;

                RegionTile tile = region.GetTile(i, j);

                if(IsAvailable(tile))
                    successfulPlacement = PlaceSingleBuilding(tile.position) || successfulPlacement;
            }
        }

        return successfulPlacement;
    }

    private void CreateBuildTask(RegionTile tile)
    {
        GameState.Instance.tasks.CreateBuildTask(blueprint, tile);
    }

    private MapPosition GetBottomLeftOfObject(MapPosition centerTile)
    {
        // For example, with a 3-wide object and the cursor at x 10, the left edge is 10 - 2 + 1 =
        // 9, which centers it on 9..11. A 2-wide object starts at the cursor and covers 10..11.
        return MapPosition.Position(centerTile.x - (blueprint.Type.ConstructedObject.Width + 1) / 2 + 1,
                    centerTile.y - (blueprint.Type.ConstructedObject.Height + 1) / 2 + 1);
    }

    private void PlayPlacementSound()
    {
        GameManager.Instance.SoundManager.PlayInteractionClip("place_building");
    }

    private bool IsBlocking(MapPosition pos1, MapPosition pos2)
    {
        // Blocking of start and end positions
        int minX = Mathf.Min(pos1.x, pos2.x);
        int minY = Mathf.Min(pos1.y, pos2.y);
        int maxX = Mathf.Max(pos1.x, pos2.x);
        int maxY = Mathf.Max(pos1.y, pos2.y);

        HashSet<RegionTile> blockingTiles = new HashSet<RegionTile>();

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                if (!region.IsInBounds(i, j))
                    continue;

                if (blueprint.CanBuildBasedIn(region.GetTile(i, j)))
                {
                    // The blocking tiles of every buildable tile in the area go into one set, so
                    // overlapping footprints count once.
                    foreach (RegionTile blockingTile in blueprint.Type.GetBlockingTiles(region, region.GetTile(i, j)))
                    {
                        blockingTiles.Add(blockingTile);
                    }
                }
            }
        }

        // The area blocks if removing those tiles splits the graph or if the tester reports
        // interactive objects blocked. The flag is true when the area spans more than one tile.
        return !connectivityTester.IsGraphConnectedWithout(blockingTiles) ||
            connectivityTester.DoesBlockInteractiveObjects(blockingTiles, (pos1 != pos2));
    }

    private List<MapPosition> ClearAvailabilityOutOfRange(MapPosition pos1, MapPosition pos2)
    {
        // The window is the selected rectangle grown by the display range on every side.
        int minX = Mathf.Min(pos1.x, pos2.x) - AvailabilityDisplayRange;
        int minY = Mathf.Min(pos1.y, pos2.y) - AvailabilityDisplayRange;
        int maxX = Mathf.Max(pos1.x, pos2.x) + AvailabilityDisplayRange;
        int maxY = Mathf.Max(pos1.y, pos2.y) + AvailabilityDisplayRange;


        List<MapPosition> toRemove = new List<MapPosition>();
        foreach (MapPosition pos in availabilityDisplays.Keys)
        {
            if (pos.x < minX || pos.x > maxX || pos.y < minY || pos.y > maxY)
            {
                toRemove.Add(pos);
            }
        }

        foreach (MapPosition pos in toRemove)
        {
            SpriteRenderer availabilityDisplay = availabilityDisplays[pos];
            availabilityDisplays.Remove(pos);
            availabilityDisplay.gameObject.SetActive(false);
            // Hidden markers go back to the pool instead of being destroyed.
            availabilityDisplayPool.Push(availabilityDisplay);
        }

        List<MapPosition> result = new List<MapPosition>();

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                if (!region.IsInBounds(i, j))
                    continue;

                if (availabilityDisplays.ContainsKey(MapPosition.Position(i, j)))
                    continue;

                result.Add(MapPosition.Position(i,j));
            }
        }

        return result;
    }

    private SpriteRenderer GetAvailabilityObjFromPool()
    {
        // A pooled marker keeps the parent, sprite and sorting set when it was made; the caller
        // sets its position, color and active state.
        if (availabilityDisplayPool.Count > 0)
        {
            return availabilityDisplayPool.Pop();
        }

        SpriteRenderer result = new GameObject("Availability Display").AddComponent<SpriteRenderer>();
        // Passing true keeps the marker's world position when it is parented.
        result.transform.SetParent(AvailabilityParent, true);
        result.sprite = GameManager.Instance.availabilityMarkerSprite;
        result.sortingOrder = ZPositions.AvailabilityIndicator;

        return result;
    }

    private bool IsTileAvailable(MapPosition pos)
    {
        RegionTile tile = region.GetTile(pos);
        
        return blueprint.Type.CanTileHoldObject(tile);
    }
}

/*
 * Runs a two-phase tile selection on a region with coroutines and leaves what to draw and which
 * tiles are valid to subclasses. EnterPlacementMode takes over mouse input and starts a loop that
 * moves a one-tile preview under the cursor. A selection-start input switches to a second loop,
 * which redraws the rectangle from the start tile to the cursor until the end input calls
 * AreaSelected. StopPlacement ends either phase, destroys the preview and releases input, and a
 * right click calls it from either loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class AreaSelectorScript : MonoBehaviour
{
    // Subclass uses these
    protected GameObject preview;
    protected Camera mainCamera;
    protected Region region;

    public bool SelectionActive { get; private set; }

    private void Awake()
    {
        mainCamera = Camera.main;
        SelectionActive = false;
    }

    public virtual void StopPlacement()
    {
        StopAllCoroutines();

        SelectionActive = false;

        if (preview != null)
        {
            Destroy(preview);
            preview = null;
        }

        GameManager.Instance.InputManager.ReleaseClicks();
        GameManager.Instance.InputManager.ReleaseRightClicks();
        GameManager.Instance.InputManager.ReleaseDrags();
    }

    protected virtual void EnterPlacementMode(Region region)
    {
        this.region = region;

        // exit previous mode if it exists
        StopPlacement();

        // The intercepts come after StopPlacement, which releases them.
        SelectionActive = true;

        StartCoroutine(SelectAreaStartCoroutine());

        GameManager.Instance.InputManager.InterceptClicks();
        GameManager.Instance.InputManager.InterceptRightClicks();
        GameManager.Instance.InputManager.InterceptDrags();
    }

    protected IEnumerator SelectAreaStartCoroutine()
    {
        bool available = true; // whether obj placement is available
        MapPosition prevMapPosition = null;

        // Waiting one frame keeps a press in the frame that entered placement mode from counting
        // as the selection start.
        yield return null;

        while (true)
        {
            MapPosition mapMousePosition = GetMapMousePosition();
            // Outside the region the last in-bounds position is kept, and it stays null until the
            // cursor has been inside, which the start check below guards against.
            if (!region.IsInBounds(mapMousePosition))
                mapMousePosition = prevMapPosition;

            if (prevMapPosition != mapMousePosition)
            {
                SelectedAreaChanged(mapMousePosition, mapMousePosition);
                // move the object's position
                RegionTile tile = region.GetTile(mapMousePosition);
                available = IsAvailable(tile);


                if (preview !=  null)
                {
                    Destroy(preview.gameObject);
                }
                // The preview is rebuilt only when the tile changes, not every frame.
                preview = GetStartHighlightGameObject(tile);

                SetPreviewAvailability(preview, available);
                RepositionPreview(preview, mapMousePosition);

                prevMapPosition = mapMousePosition;
            }

            // Clicks over UI elements do not start a selection.
            if (mapMousePosition != null && IsTileSelectionStarted() && !EventSystem.current.IsPointerOverGameObject())
                StartTileSelected(mapMousePosition);

            if (ShouldStopSelection())
                StopPlacement();

            yield return null;
        }
    }

    protected virtual bool IsTileSelectionStarted()
    {
        return Input.GetMouseButtonDown(0);
    }

    protected virtual void StartTileSelected(MapPosition position)
    {
        // Second phase in area tasks
        StopAllCoroutines();
        // StopAllCoroutines ends the first-phase loop before the second starts, so only one loop
        // reads input.
        StartCoroutine(SelectAreaEndCoroutine(position));
    }

    protected virtual void SetPreviewAvailability(GameObject obj, bool available)
    {
        // By default, unavailable tiles are hidden rather than tinted.
        obj.SetActive(available);
    }

    protected abstract GameObject GetStartHighlightGameObject(RegionTile tile);

    protected IEnumerator SelectAreaEndCoroutine(MapPosition startPosition)
    {
        // This frame wait stops a subclass that ends on mouse-down from ending on the same press
        // that started the area.
        yield return null;

        MapPosition prevMouseMapPosition = null;

        while (true)
        {
            // No bounds check here, unlike the first phase; MarkTilesBetween skips tiles outside
            // the region.
            MapPosition mapMousePosition = GetMapMousePosition();
            if (prevMouseMapPosition != mapMousePosition)
            {
                SelectedAreaChanged(startPosition, mapMousePosition);
                MarkTilesBetween(startPosition, mapMousePosition);
                prevMouseMapPosition = mapMousePosition;
            }

            if (IsTileSelectionEnded(startPosition, mapMousePosition))
            {
                // The base AreaSelected calls StopPlacement, which also stops this loop.
                AreaSelected(startPosition, mapMousePosition);
            }

            if (ShouldStopSelection())
                StopPlacement();

            yield return null;
        }
    }

    protected virtual bool IsTileSelectionEnded(MapPosition startPosition, MapPosition endPosition)
    {
        return Input.GetMouseButtonUp(0);
    }

    protected virtual void MarkTilesBetween(MapPosition pos1, MapPosition pos2)
    {
        if (preview != null)
            Destroy(preview);

        // A new empty parent at the origin holds one highlight per in-bounds tile. Each child is
        // placed in world space before SetParent, which keeps world position by default. For
        // example, corners (2,5) and (4,3) give x 2..4 and y 3..5, which is nine tiles.
        preview = new GameObject();

        preview.transform.position = Vector3.zero;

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
                GameObject tileObj = GetAreaHighlightGameObject(tile);

                SetPreviewAvailability(tileObj, IsAvailable(tile));
                RepositionPreview(tileObj, tile.position);
                tileObj.transform.SetParent(preview.transform);
            }
        }
    }

    protected virtual void AreaSelected(MapPosition pos1, MapPosition pos2)
    {
        StopPlacement();
    }

    protected virtual MapPosition GetMapMousePosition()
    {
        Vector3 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        MapPosition mapMousePosition = RegionMapScript.ToMapPosition(mousePosition);
        return mapMousePosition;
    }

    protected abstract GameObject GetAreaHighlightGameObject(RegionTile tile);

    protected abstract float GetPreviewZ();

    protected virtual void RepositionPreview( GameObject previewObj, MapPosition mapMousePosition)
    {
        Vector3 position = RegionMapScript.ToWorldPosition(mapMousePosition.x, mapMousePosition.y);
        position.z = GetPreviewZ();
        previewObj.transform.position = position;
    }

    protected abstract bool IsAvailable(RegionTile tile);

    protected virtual bool ShouldStopSelection()
    {
        // A right click cancels placement in both phases.
        return Input.GetMouseButtonDown(1);
     }

    protected AreaSelectorScript()
    {
    }

    protected virtual void SelectedAreaChanged(MapPosition pos1, MapPosition pos2)
    { }
}

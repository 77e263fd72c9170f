/*
 * Turns the area selector into a single-target picker. EnterPlacementMode stores a mode, a result
 * callback and a highlight factory, then sets a centred target cursor. A click on the start tile
 * resolves a tile or a matching combatant, passes it to the callback and ends placement.
 * StopPlacement restores the default cursor.
 */
using System;
using UnityEngine;

public class TargetSelectionManagerScript : AreaSelectorScript
{
    public enum SelectionMode
    {
        None,
        AnyUnit,
        Enemy,
        Ally,
        Tile,
        Self
    }

    [SerializeField]
    public Texture2D targetCursor;

    private SelectionMode selectionMode;
    private Action<object> onSelection;

    private Func<RegionTile, GameObject> highlightFunc;

    public void EnterPlacementMode(Region region, SelectionMode mode, Action<object> onSelection, 
        Func<RegionTile, GameObject> highlightFunc)
    {
        // Self and None need no picked target, so placement is refused for them.
        if(mode == SelectionMode.Self || mode == SelectionMode.None)
        {
            Debug.LogErrorFormat("Selection mode is {0} and still activated target selection", mode.ToString());
            return;
        }
        selectionMode = mode;
        this.onSelection = onSelection;
        this.highlightFunc = highlightFunc;
        EnterPlacementMode(region);

        // The hotspot is the texture centre: a 32x32 cursor gets (16,16).
        Cursor.SetCursor(targetCursor, new Vector2(targetCursor.width / 2, targetCursor.height / 2), new CursorMode());
    }

    public override void StopPlacement()
    {
        base.StopPlacement();

        if (onSelection != null)
        {
            // Also runs after a successful pick, so the callback receives the selected object and
            // then null.
            onSelection(null);
        }

        GameManager.Instance.SetDefaultCursor();
    }

    protected override GameObject GetStartHighlightGameObject(RegionTile tile)
    {
        if (highlightFunc == null)
        {
            // Without a factory, a plain empty object stands in as the highlight.
            return new GameObject("Temp");
        }

        return highlightFunc(tile);
    }

    protected override GameObject GetAreaHighlightGameObject(RegionTile tile)
    {
        return GetStartHighlightGameObject(tile);
    }

    protected override float GetPreviewZ()
    {
        return -10f;
    }

    protected override bool IsAvailable(RegionTile tile)
    {
        // Every tile is accepted; filtering happens in GetSelectedObject.
        return true;
    }

    protected override void StartTileSelected(MapPosition position)
    {
        // Placement ends whether or not a target was found.
        var selected = GetSelectedObject(position);;
        if(selected != null)
        {
            onSelection(selected);
        }
        StopPlacement();
    }

    private object GetSelectedObject(MapPosition position)
    {
        if(selectionMode == SelectionMode.Tile)
        {
            // Tile mode returns the tile at the clicked position regardless of its contents.
            return region.GetTile(position);
        }

        //find if we clicked at the position of any combatant
        var combatantScripts =  GameManager.Instance.InputManager.GetObjectsOfTypeAtMousePosition<CombatantScript>();
        foreach (var combatantScript in combatantScripts)
        {
            if (selectionMode == SelectionMode.AnyUnit ||
                (selectionMode == SelectionMode.Ally && combatantScript.Combatant is Survivor) ||
                (selectionMode == SelectionMode.Enemy && combatantScript.Combatant is Enemy))
            {
                return combatantScript.Combatant;
            }
        }
        return null;
    }
}

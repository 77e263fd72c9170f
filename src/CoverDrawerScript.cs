/*
 * Draws cover markers on the eight tiles around a combatant and moves them when the combatant's
 * position changes. Initialize first clears any earlier markers and subscription, then draws
 * around the current position and subscribes. Cleanup, which also runs on destroy, erases around
 * the last position and unsubscribes. Markers are drawn or erased only while the given region is
 * the displayed one.
 */
using UnityEngine;

public class CoverDrawerScript : MonoBehaviour
{
    CombatantScript combatantScript;
    Region region;
    MapPosition lastPosition;

    void OnDestroy()
    {
        Cleanup();
    }

    public void Initialize(CombatantScript combatantScript, Region region)
    {
        Cleanup();
        this.combatantScript = combatantScript;
        this.region = region;
        lastPosition = combatantScript.Combatant.MapPosition;
        UpdateNeighbours(combatantScript.Combatant.MapPosition, true);
        combatantScript.Combatant.onPositionChanged += PositionChanged;
    }

    private void Cleanup()
    {
        // lastPosition is non-null only after Initialize, so a drawer that was never initialized
        // skips erasing and unsubscribing.
        if (lastPosition != null)
        {
            UpdateNeighbours(lastPosition, false);
            combatantScript.Combatant.onPositionChanged -= PositionChanged;
        }
    }

    private void PositionChanged(MapPosition oldPosition, MapPosition newPosition)
    {
        // The stored lastPosition is erased rather than the event's old position, so the erased
        // tiles are exactly the ones last drawn.
        UpdateNeighbours(lastPosition, false);
        UpdateNeighbours(newPosition, true);
        lastPosition = newPosition;
    }

    private void UpdateNeighbours(MapPosition center, bool display)
    {
        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                // Skip center
                if (i == 0 && j == 0)
                {
                    continue;
                }
                SetCoverDisplay(MapPosition.Position(center.x + i, center.y + j), display);
            }
        }
    }

    private void SetCoverDisplay(MapPosition position, bool display)
    {
        if (GameManager.Instance.DisplayedRegion != region || !region.IsInBounds(position))
        {
            return;
        }

        if (!display)
        {
            GameManager.Instance.RegionMapScript.GetTileScript(position).RemoveCover();
            return;
        }

        var tile = region.GetTile(position);
        if (tile == null)
        {
            return;
        }
        // Only tiles with positive cover get a marker; erasing calls RemoveCover without this
        // check.
        if (tile.CoverPercent > 0)
        {
            GameManager.Instance.RegionMapScript.GetTileScript(position).DrawCover();
        }
    }
}

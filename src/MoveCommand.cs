/*
 * Orders a set of survivors to a chosen region tile and gives each a distinct destination near it.
 * MoveSurvivors first snaps the target to the closest passable tile. For each survivor it then
 * asks the region for the closest tile that is not reserved and not already given out in this
 * call, so the group spreads out instead of stacking. Nothing happens in combat mode or when the
 * set is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Special case for moving survivors on the world map.
/// </summary>
public class MoveCommand : ContextCommandBase
{
    public RegionObject obj;
    private IEnumerable<Survivor> survivors;

    public MoveCommand(IEnumerable<Survivor> survivors)
        : base()
    {
        this.survivors = survivors;
        Id = "move-to-dest";
    }

    #region implemented abstract members of ContextCommandBase

    public override string Id { get; protected set; }

    public override string DisplayName { get { return "Move"; } protected set { } }

    public override string Sprite { get { return "action_move"; } protected set { } }

    public override void ContextCommandSelected(ISelectable selectedEntity)
    {
        // The selected entity is expected to be a RegionTile.
        MoveSurvivors(survivors, selectedEntity as RegionTile);
    }

    #endregion

    public static void MoveSurvivors(IEnumerable<Survivor> survivors, RegionTile destTile)
    {
        if (GameManager.Instance.IsCombatMode) return;
        if (survivors.Count() == 0) return;

        MapPosition closestTile = destTile.Region.GetClosestPassableTile(destTile.position);
        HashSet<MapPosition> destinations = new HashSet<MapPosition>();
        // The lambda reads the destinations set live, so tiles added inside the loop are excluded
        // for every later survivor.
        Func<MapPosition, bool> unreservedDestination = position => !destinations.Contains(position);

        foreach (Survivor survivor in survivors)
        {
            MapPosition destination = destTile.Region.GetClosestUnreservedTile(closestTile, unreservedDestination);

            destinations.Add(destination);
            survivor.OrderMove(destination);
        }

        // Plays once per order, not once per survivor.
        GameManager.Instance.SoundManager.PlayInteractionClip("combat_command");
    }
}

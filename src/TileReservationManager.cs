/*
 * Two dictionaries are kept in step: each unit maps to its one reserved tile, and each tile maps
 * to the unit holding it. Reserving frees the unit's previous tile only if that unit still holds
 * it, then overwrites the tile's holder. A later reservation can therefore take a tile from an
 * earlier holder while that unit's own entry still points at it. The constructor has every given
 * unit reserve its current tile.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the positions that units will try to move to when the AI issues a move command.
/// </summary>
public class TileReservationManager {

    Dictionary<CombatUnit, MapPosition> unitToPosition = new Dictionary<CombatUnit, MapPosition>();
    Dictionary<MapPosition, CombatUnit> positionToUnit = new Dictionary<MapPosition, CombatUnit>();

    public TileReservationManager(IEnumerable<CombatUnit> units) {
        foreach (CombatUnit unit in units) {
            ReservePosition(unit, unit.Combatant.MapPosition);
        }
    }

    public MapPosition GetUnitReservation(CombatUnit unit) {
        if (unitToPosition.ContainsKey(unit)) {
            return unitToPosition[unit];
        }
        Debug.LogErrorFormat("Unit not in dictionary: {0}", unit.Name);
        // An unknown unit is logged and yields null.
        return null;
    }

    public CombatUnit GetReservingUnit(MapPosition position) {
        if (positionToUnit.ContainsKey(position)) {
            return positionToUnit[position];
        }
        return null;
    }

    public void ReservePosition(CombatUnit unit, MapPosition position) {
        // If we have already reserved a position before, free that position to make this new reservation.
        if (unitToPosition.ContainsKey(unit)) {
            MapPosition last = unitToPosition[unit];
            // The ownership check stops one unit from freeing another's claim: if A reserves T, B
            // then reserves T, and A moves on to U, T stays with B.
            if (positionToUnit.ContainsKey(last) && positionToUnit[last] == unit) {
                SetPositionToUnit(last, null);
            }
        }
        unitToPosition[unit] = position;
        SetPositionToUnit(position, unit);
    }

    public void RemoveUnit(CombatUnit unit) {
        if (unitToPosition.ContainsKey(unit)) {
            MapPosition last = unitToPosition[unit];
            // The same ownership check as in ReservePosition applies before the unit's entry is
            // removed.
            if (positionToUnit.ContainsKey(last) && positionToUnit[last] == unit) {
                SetPositionToUnit(last, null);
            }
            unitToPosition.Remove(unit);
        }
        else {
            Debug.LogErrorFormat("Unit not in dictionary: {0}", unit.Name);
        }
    }

    private void SetPositionToUnit(MapPosition position, CombatUnit unit) {
        // Null means release, and releasing a tile nobody holds is a no-op.
        if (unit == null) {
            if (!positionToUnit.ContainsKey(position)) {
                return;
            }
            positionToUnit.Remove(position);
            return;
        }
        positionToUnit[position] = unit;
    }
}

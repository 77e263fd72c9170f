/*
 * Area ability that hits the tiles around a target position with rolled damage and the ability's
 * status effects. InitiateAbility takes the tile the player picked and orders the doer's combat
 * unit to use the ability at its position. PerformAbility, given a MapPosition, gathers the
 * affected tiles and passes them to the CombatManager. The hover highlight uses the same
 * GetAffectedTiles call, so the preview and the hit area match. Each path logs an error and stops
 * without an active CombatManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrenadeAbility : AbilityType {

	/// <summary>
	/// Each read rolls a fresh value from the configured range, and the value is 0 when the damage
	/// key is missing.
	/// </summary>
	private float Damage{get{
		return Properties.ContainsKey("damage")?ConfigUtils.GetRandomFromRangeFloat(Properties["damage"]):0;
	}}

	/// <summary>
	/// The aoe key has no fallback, unlike damage and square.
	/// </summary>
	private float Aoe{get{
		return float.Parse(Properties["aoe"]);
	}}

	private bool Square{get{
		return Properties.ContainsKey("square")?bool.Parse(Properties["square"]):false;
	}}

	public override void PerformAbility (ICombatant doer, object targetObj){
		if (!(targetObj is MapPosition)) {
			Debug.LogErrorFormat("Grenade ability target is not a MapPosition but {0}", targetObj.GetType());
			return;
		}
		var targetPosition = targetObj as MapPosition;

        CombatManager combat = GameManager.Instance.CombatManager;
		if(combat == null)
		{
            Debug.LogErrorFormat("Grenade ability used outside of combat");
			return;
		}

		// Tiles are reduced to positions because the CombatManager calls take MapPositions.
		var tilesIEnum = GetAffectedTiles(targetPosition);
        List<MapPosition> tiles = new List<MapPosition>();
		foreach(var tile in tilesIEnum){
			tiles.Add(tile.position);
		}

		if(Damage > 0)
			combat.DamageUnitsInPositions(tiles, targetPosition, Damage, doer);

		foreach (var statusEffect in StatusEffects) {
			combat.ApplyEffectInPositions(tiles, statusEffect.Key, statusEffect.Value);
		}
	}

	public override void InitiateAbility(ICombatant doer, object targetObj)
	{
		if (!(targetObj is RegionTile)) {
			Debug.LogErrorFormat("Grenade ability target is not a RegionTile but {0}", targetObj.GetType());
			return;
		}

        CombatManager combat = GameManager.Instance.CombatManager;
        if(combat == null)
        {
            Debug.LogErrorFormat("Grenade ability used outside of combat");
            return;
        }

        CombatUnit combatUnit = combat.GetCombatUnit(doer);
        var targetPosition = (targetObj as RegionTile).position;

		combatUnit.CommandUseAbilityPosition(this, targetPosition);
	}

	public override Func<RegionTile,GameObject> GetHighlightFunc(){
		return HighlightFunc;
	}

	/// <summary>
	/// Builds one parent object at the hovered tile with a prefab sprite child for each affected
	/// tile, so the whole preview is a single GameObject.
	/// </summary>
	private GameObject HighlightFunc(RegionTile tile){
		GameObject newHighlight = new GameObject("Highlight");
		newHighlight.transform.position = RegionMapScript.ToWorldPosition(tile.position);
		var highlightTiles = GetAffectedTiles(tile.position);
		var origin = ResourceLoader<SpriteRenderer>.GetLoader("Prefabs").GetResource("AoeHighlightPrefab");
		foreach(RegionTile highlighted in highlightTiles){
			SpriteRenderer renderer = GameObject.Instantiate(origin);
			renderer.transform.SetParent(newHighlight.transform, true);
			renderer.transform.position = RegionMapScript.ToWorldPosition(highlighted.position);
			renderer.transform.localScale = Vector3.one;
			renderer.sortingOrder = ZPositions.DarkenDisplay;
		}
		return newHighlight;
	}

	private IEnumerable<RegionTile> GetAffectedTiles(MapPosition targetPosition){
		var combat = GameManager.Instance.CombatManager;
		if(combat == null)
		{
			Debug.LogErrorFormat("Grenade ability used outside of combat");
			return new List<RegionTile>();
		}
		// The aoe value is scaled by 100 and rounded up, so an aoe of 0.015 gives a range of 2.
		var result = combat.Region.GetNeighbours(targetPosition, Mathf.CeilToInt(Aoe*100), true, Square);
		return result;
	}
}

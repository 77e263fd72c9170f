/*
 * Places an ability's visual effect either on a map tile or on a combatant, then calls onDone
 * straight away; the inherited timer from AnimatedShotEffectScript later removes the object.
 * StartEffect picks one of two overloads from the runtime type of the target. Tile targets are
 * centred on the tile, scaled by the ability's "aoe" property and drawn in the bullets layer.
 * Combatant targets are attached to the combatant's object, so the effect moves with it.
 */
using UnityEngine;

public class AnimatedEffectScript : AnimatedShotEffectScript, IAbilityEffectScript
{
    public void StartEffect(
        AbilityType ability, 
        CombatUnit doer, 
        object target, 
        System.Action onDone)
    {
        // An unhandled target type is logged, and onDone is still invoked so a caller waiting on
        // it can continue.
        if (target is MapPosition)
        {
            StartEffectInternal(ability, doer, (MapPosition)target, onDone);
        }
        else if (target is ICombatant)
        {
            StartEffectInternal(ability, doer, (ICombatant)target, onDone);
        }
        else
        {
            Debug.LogError("Target is of unhandled type: " + target.GetType().ToString());
            if (onDone != null)
            {
                onDone();
            }
            return;
        }
    }

    private void StartEffectInternal(
        AbilityType ability, 
        CombatUnit doer, 
        MapPosition target, 
        System.Action onDone)
    {
        transform.position = RegionMapScript.ToTileCenter(target);

        if (ability.Properties.ContainsKey("aoe"))
        {
            // Worked scale: an aoe of "1" gives 1*2+1 = 3, covering a 3x3 tile area around the
            // centre tile, and "2" gives 5. float.Parse throws if the value is not a number.
            transform.localScale = Vector3.one * (float.Parse(ability.Properties["aoe"]) * 2 + 1);
        }
        
        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.sortingOrder = ZPositions.Bullets;
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    private void StartEffectInternal(
        AbilityType ability, 
        CombatUnit doer, 
        ICombatant target, 
        System.Action onDone)
    {
        // Parenting to the target's CombatantScript transform and zeroing localPosition puts the
        // effect on the combatant's origin before it is moved to the tile bottom.
        transform.parent = GameManager.Instance.CombatManager.GetCombatUnit(target).CombatantScript.transform;

        transform.localPosition = Vector3.zero;
        transform.position = RegionMapScript.ToTileBottom(transform.position);
        transform.localScale = Vector3.one;

        foreach (var renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.sortingOrder = ZPositions.RangeDisplay;
        }

        if (onDone != null)
        {
            onDone();
        }
    }
}

/*
 * Ability aimed at one combatant that can heal it, damage it and add status effects, depending on
 * which properties are configured. InitiateAbility orders the doer's combat unit to use it on the
 * target's unit, and PerformAbility applies the effects.
 */
using UnityEngine;

public class SingleTargetAbility : AbilityType {

	/// <summary>
	/// Damage and HealAmount roll afresh on every read and are 0 when their key is missing, which
	/// turns that step off.
	/// </summary>
	private float Damage{get{
		return Properties.ContainsKey("damage")?ConfigUtils.GetRandomFromRangeFloat(Properties["damage"]):0;
	}}

	private float HealAmount{get{
		return Properties.ContainsKey("healamount")?ConfigUtils.GetRandomFromRangeFloat(Properties["healamount"]):0;
	}}

	public override void PerformAbility (ICombatant doer, object targetObj){
		if (!(targetObj is ICombatant)) {
			Debug.LogErrorFormat("Healing ability target is not a ICombatant but {0}", targetObj.GetType());
			return;
		}

		CombatManager combat = GameManager.Instance.CombatManager;
		if(combat == null)
		{
			Debug.LogErrorFormat("Ability used outside of combat");
			return;
		}

		var targetICombatant = targetObj as ICombatant;
		var targetCombatUnit = combat.GetCombatUnit(targetICombatant);

		if(HealAmount > 0)
			targetICombatant.Heal(HealAmount);

		if (Damage > 0) {
            // The hit direction points from doer to target, so a doer at (1,0) and a target at
            // (3,0) give (2,0).
            var direction = targetICombatant.WorldPosition - doer.WorldPosition;
            targetCombatUnit.GotHit(doer, Damage, direction);
		}

		foreach (var statusEffect in StatusEffects) {
			// A new StatusEffect is built for each use so targets never share one instance.
			targetCombatUnit.StatusEffects.AddEffect(new StatusEffect(statusEffect.Key,statusEffect.Value));
		}
	}

	public override void InitiateAbility(ICombatant doer, object targetObj)
	{
		if (!(targetObj is ICombatant)) {
			Debug.LogErrorFormat("Healing ability target is not a CombatUnit but {0}", targetObj.GetType());
			return;
		}

		CombatManager combat = GameManager.Instance.CombatManager;
		if(combat == null)
		{
			Debug.LogErrorFormat("Ability used outside of combat");
			return;
		}

		CombatUnit doerCombatUnit = combat.GetCombatUnit(doer);
		var targetICombatant = targetObj as ICombatant;
		var targetCombatUnit = combat.GetCombatUnit(targetICombatant);


		doerCombatUnit.CommandUseAbilityUnit(this, targetCombatUnit);
	}
}

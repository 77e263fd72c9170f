/*
 * Contract for a script that plays an ability's effect from a doer on a target and signals
 * completion through a callback.
 */
using System;
using UnityEngine;

public interface IAbilityEffectScript
{
	void StartEffect(AbilityType ability, CombatUnit doer, object target, Action onDone);
}

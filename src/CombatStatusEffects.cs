/*
 * Tracks the status effects on one combat unit, keyed by effect type id, so a unit holds at most
 * one effect of each type. AddEffect and RemoveEffect change that set, then rebuild per-key
 * multiplier and absolute totals from every held effect and raise onChange. Expiry runs on the
 * combat manager's clock. Timed effects get an end time in combatEndTime and sit in
 * expiringEffects sorted by it, and Simulate removes the due ones from the front.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static AllObjects;

public class CombatStatusEffects {
	private CombatUnit unit;
	
	private CombatManager combatManager;
	
	/// <summary>
	/// Maps an effect type id to the single held effect of that type.
	/// </summary>
	private Dictionary<string, StatusEffect> effects = new Dictionary<string, StatusEffect>();

	/// <summary>
	/// End times in combat time, set when an effect is added or re-added; only effects that expire
	/// have an entry.
	/// </summary>
	private Dictionary<StatusEffect, float> combatEndTime = new Dictionary<StatusEffect, float>();
	
	/// <summary>
	/// Kept sorted by end time ascending, so Simulate only has to look at the front entry.
	/// </summary>
	private List<StatusEffect> expiringEffects = new List<StatusEffect>();
	
	private Dictionary<string, float> multipliers = new Dictionary<string, float>();
	
	private Dictionary<string, float> absoluteValues = new Dictionary<string, float>();

	
	public event Action onChange;
	
	public CombatStatusEffects(CombatUnit unit, CombatManager combatManager) {
		this.unit = unit;
		this.combatManager = combatManager;
	}
	
	public IEnumerable<StatusEffect> ActiveEffects {
		get {
			return effects.Values;
		}
	}
	
	public void Simulate(float deltaTime) {
		// Stops at the first effect that is not yet due; RemoveEffect takes the front entry out of
		// the list, so each pass advances.
		while(expiringEffects.Count > 0 && combatEndTime[expiringEffects[0]] <= combatManager.CombatTime) {
			// Don't need to update this multiple times.
			RemoveEffect(expiringEffects[0].Type.Id);
		}
	}
	
	public bool Contains(string effectId) {
		return effects.ContainsKey(effectId);
	}

	public StatusEffect GetEffect(string effectId) {
		return Contains(effectId) ? effects[effectId] : null;
	}
	
	public void RemoveEffect(string effectId) {
		if(Contains(effectId)) {
			StatusEffect effect = effects[effectId];
			effects.Remove(effectId);
			expiringEffects.Remove(effect);
			combatEndTime.Remove(effect);

			RecalculateEffects();
		}

		// Raised even when the id was not held.
		if(onChange != null) {
			onChange();
		}
	}
	
	public void AddEffect(StatusEffect effect) {
		// Re-adding a held type keeps the held instance and only restarts its expiry from now,
		// using its own Duration; the passed effect is not stored and no recalculation runs.
		if(Contains(effect.Type.Id)) {
			// Updated an existing effect.
			EffectUpdated(effects[effect.Type.Id]);
			
			return;
		}
		
		effects[effect.Type.Id] = effect;
		
		EffectUpdated(effect);
		
		RecalculateEffects();

		if(onChange != null) {
			onChange();
		}
	}
	
	public float GetMultiplier(string multiplierId) {
		// Keys that no effect touches give 1, and a product below zero is clamped to 0.
		return multipliers.ContainsKey(multiplierId) ? Mathf.Max(0, multipliers[multiplierId]) : 1f;
	}
	
	public float GetAbsoluteValue(string multiplierId) {
		return absoluteValues.ContainsKey(multiplierId) ? absoluteValues[multiplierId] : 0f;
	}

	private void RecalculateEffects() {
		// Make sure any one-time multipliers are cleared.
		multipliers = new Dictionary<string, float>();
		absoluteValues = new Dictionary<string, float>();
		
		foreach(StatusEffect effect in effects.Values) {
			CalculateEffect(effect.Type);
		}
	}

	private void CalculateEffect(StatusEffectType effect) {
		foreach(string key in effect.Effects.Keys) {
			float val;
			
			// A value that doesn't parse is logged and skipped, so that effect leaves the key
			// untouched.
			if(!float.TryParse(effect.Effects[key], out val)) {
				Debug.LogErrorFormat("Can't parse effect {0} value: {1}", key, effect.Effects[key]);
				
				continue;
			}
			
			if(!multipliers.ContainsKey(key)) {
				multipliers[key] = 1f;
			}

			// Each value v scales the multiplier by 1 + v and adds v to the absolute total: values
			// 0.5 and -0.2 on one key give a multiplier of 1.5 * 0.8 = 1.2 and an absolute of 0.3.
			multipliers[key] *= 1f + val;
			
			if(!absoluteValues.ContainsKey(key)) {
				absoluteValues[key] = 0f;
			}

			absoluteValues[key] += val;
		}
	}
	
	private void EffectUpdated(StatusEffect effect) {
		// An effect with a Duration of zero or less never expires and is never put in the expiry
		// list.
		if(effect.Expires) {
			if(!expiringEffects.Contains(effect)) {
				expiringEffects.Add(effect);
			}

			// Effect may have just been updated.
			combatEndTime[effect] = combatManager.CombatTime + effect.Duration;

			// The list is re-sorted after each add or refresh, so the front is always the soonest
			// end time.
			expiringEffects.Sort((x, y) => combatEndTime[x].CompareTo(combatEndTime[y]));
		}
	}
}

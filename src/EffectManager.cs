/*
 * Holds the region-wide active effects, keyed by type id. It turns them, plus completed research
 * and qualifying base-region object effects, into per-key multipliers, absolute totals and a set
 * of disabled on-update ids. Only regionId and the effects dictionary are serialized, and
 * RecalculateEffects rebuilds every derived table. OnGameLoaded must run after a load to rebuild
 * the expiry list and those tables. Simulate removes effects whose game-time end has passed and
 * also recalculates everything on a randomized real-time interval.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static AllObjects;

[Serializable]
public class EffectManager {
	private string regionId;

	private Dictionary<string, ActiveEffect> effects = new Dictionary<string, ActiveEffect>();
	
	/// <summary>
	/// Sorted by EndTime ascending; holds only effects whose Expires is true.
	/// </summary>
	[NonSerialized] private List<ActiveEffect> expiringEffects = new List<ActiveEffect>();
	
	/// <summary>
	/// Ids collected from every effect's disable-on-update entry during recalculation.
	/// </summary>
	[NonSerialized] private HashSet<string> disabledOnUpdates = new HashSet<string>();
	
	[NonSerialized] private Dictionary<string, float> multipliers = new Dictionary<string, float>();
	
	[NonSerialized] private Dictionary<string, float> absoluteValues = new Dictionary<string, float>();

	/// <summary>
	/// The real time at which the next periodic recalculation is due; starting at 0 makes the first
	/// Simulate recalculate.
	/// </summary>
	[NonSerialized] private float nextCalc;

	public EffectManager() {
		// Completed research feeds the totals through Utils.CompletedResearch, so a change to it
		// forces a rebuild.
		GameState.Instance.researchedTechnologies.onChanged += RecalculateEffects;

		// Auras can be added/removed at any time.
		RegionObjectManager.regionObjectAdded += ObjectsChanged;
		RegionObjectManager.regionObjectRemoved += ObjectsChanged;
		
		EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
	}
	
	public void Simulate(float deltaTime) {
		// Check if any effects have expired.
		while(expiringEffects.Count > 0 && expiringEffects[0].EndTime <= GameManager.Instance.TimeManager.GameTime) {
			// Don't need to update this multiple times.
			RemoveEffect(expiringEffects[0].Type.Id);
		}

		if(GameManager.Instance.TimeManager.RealTimeWithoutPause >= nextCalc) {
			// The interval is drawn from 0.7 to 1.3 seconds of real time, which keeps running
			// while the game is paused.
			nextCalc = GameManager.Instance.TimeManager.RealTimeWithoutPause + UnityEngine.Random.Range(0.7f, 1.3f);
			RecalculateEffects();
		}
	}
	
	public void OnGameLoaded() {
		// OnLoad will have set expiringEffects to null.
		expiringEffects = new List<ActiveEffect>();

		// Rebuilds the expiry order from each loaded effect's saved EndTime.
		foreach(ActiveEffect effect in effects.Values) {
			EffectUpdated(effect);
		}
		
		// Also recreates the derived tables, which are not saved.
		RecalculateEffects();

		GameState.Instance.researchedTechnologies.onChanged += RecalculateEffects;
		
		// Auras can be added/removed at any time.
		RegionObjectManager.regionObjectAdded += ObjectsChanged;
		RegionObjectManager.regionObjectRemoved += ObjectsChanged;
		
		EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
	}

	public void CleanupBeforeLoad() {
		RegionObjectManager.regionObjectAdded -= ObjectsChanged;
		RegionObjectManager.regionObjectRemoved -= ObjectsChanged;

		EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;
	}
	
	public bool Contains(string effectId) {
		return effects.ContainsKey(effectId);
	}

	public ActiveEffect GetEffect(string effectId) {
		return Contains(effectId) ? effects[effectId] : null;
	}
	
	public void RemoveEffect(string effectId) {
		if(Contains(effectId)) {
			Debug.LogFormat("Removing Effect: {0}", effectId);

			ActiveEffect effect = effects[effectId];
			effects.Remove(effectId);
			expiringEffects.Remove(effect);

			RecalculateEffects();
		}
	}
	
	public void AddEffect(ActiveEffect effect) {
		// A duplicate type is removed first, so the new instance replaces the old one with its own
		// end time; this path recalculates twice.
		if(Contains(effect.Type.Id)) {
			Debug.LogError("Replacing an existing effect instead of updating it");
			RemoveEffect(effect.Type.Id);
		}

		Debug.LogFormat("Adding Effect: {0}", effect.Type.Id);

		effects[effect.Type.Id] = effect;
		
		EffectUpdated(effect);
		
		RecalculateEffects();
	}
	
	/// <summary>
	/// Must be called after an effect's end time changes, such as after ExtendDuration, so the
	/// expiry list is re-sorted. Removing first keeps the effect in the list only once.
	/// </summary>
	public void EffectUpdated(ActiveEffect effect) {
		if(effect.Expires) {
			// An updated effect is already listed; it is listed once, at its new end time.
			expiringEffects.Remove(effect);
			expiringEffects.Add(effect);
			
			expiringEffects.Sort((ActiveEffect x, ActiveEffect y) => x.EndTime.CompareTo(y.EndTime));
		}
	}
	
	public bool IsOnUpdateDisabled(string onupdateId) {
		return disabledOnUpdates.Contains(onupdateId);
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
		disabledOnUpdates = new HashSet<string>();
		multipliers = new Dictionary<string, float>();
		absoluteValues = new Dictionary<string, float>();
		
		foreach(ActiveEffect effect in effects.Values) {
			CalculateEffect(effect.Type);
		}

		// Each completed research adds its effects on top of the active effects.
		foreach(ResearchType researched in Utils.CompletedResearch) {
			foreach(EffectType effect in researched.Effects) {
				CalculateEffect(effect);
			}
		}
		
		// Only base-region objects are considered, and each object effect counts only while its
		// requirements are met.
		foreach(RegionObject regionObject in GameState.Instance.regions.BaseRegion.objects.ObjectsWithEffects) {
			foreach(RegionObjectEffect effect in regionObject.Type.Effects) {
				if(effect.DoesMeetRequirements(regionObject)) {
					CalculateEffect(effect.Effect);
				}
			}
		}
	}
	
	private void CalculateEffect(EffectType effect) {
		if(effect.Effects.ContainsKey(ConfigConstants.EffectDisableOnUpdate)) {
			// The value is a comma-separated id list, and entries are added exactly as written,
			// with no trimming.
			foreach(string id in effect.Effects[ConfigConstants.EffectDisableOnUpdate].Split(',')) {
				disabledOnUpdates.Add(id);
			}
		}
		
		// The disable-on-update key is skipped in this loop, since its value is an id list.
		foreach(string key in effect.Effects.Keys) {
			if(key == ConfigConstants.EffectDisableOnUpdate) {
				continue;
			}
			// Both tables gain a key together, so any key in multipliers is also in
			// absoluteValues.
			if(!multipliers.ContainsKey(key)) {
				multipliers[key] = 1f;
				absoluteValues[key] = 0f;
			}
			
			// Each value v multiplies by 1 + v and adds v: two effects of 0.1 on one key give 1.1
			// * 1.1 = 1.21 and 0.2. float.Parse throws on a value that doesn't parse, which ends
			// the whole recalculation.
			multipliers[key] *= 1f + float.Parse(effect.Effects[key]);
			absoluteValues[key] += float.Parse(effect.Effects[key]);
		}
	}
	
	private void ObjectsChanged(Region region, RegionObject obj) {
		// A null argument still forces a full rebuild after logging.
		if(region == null || obj == null) {
			Debug.LogError("Object changed event with null region or object");
			RecalculateEffects();
			
			return;
		}
		
		// Regions can't own effects currently.
		if(region.Id == RegionManager.BaseRegionId && obj.Type.Effects.Count > 0) {
			RecalculateEffects();
		}
	}
}

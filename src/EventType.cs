/*
 * Defines a random event as a set of named steps plus display data and an optional condition
 * formula. LoadFromConfig rebuilds the step table on each call and takes the first step in config
 * order as StartStep. At runtime it asks the orchestrator for its active instances, both to tell
 * whether it is running and to show each instance's current step message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventType : TypeBase {

	public static string[] AllTypes {
		get { return GetItemTypes<EventType>(); }
	}
	
	protected override string TypesConfigPath { get { return "events.entity"; } }

	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileEvents; } }

	/// <summary>
	/// Step name to step; each EventStep is given this type as its owner.
	/// </summary>
	private Dictionary<string, EventStep> steps = new Dictionary<string, EventStep>();

	public string Name { get; protected set; }

	public string NotificationSprite { get; protected set; }
	
	public string StartStep { get; protected set; }

	public string WarningSprite { get; protected set; }

	public string WarningText { get; protected set; }

	public Dictionary<string, string> FloatVars { get; protected set; }

	public string Condition { get; protected set; }

	public bool MeetsCondition {
		// No condition means the event is always eligible.
		get { return String.IsNullOrEmpty (Condition) || FormulaUtils.CalculateCondition (Condition, (Dictionary<string, float>)null, (Dictionary<string, string>)null); }
	}

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);

		Name = entity.GetValue (ConfigConstants.PropertyName);
		WarningSprite = entity.GetValueOrDefault ("warningsprite", null);
		// Warning text falls back to the event name.
		WarningText = entity.GetValueOrDefault ("warningtext", Name);
		FloatVars = ConfigUtils.ParseDictionary<string> (entity, "floatvars");
		NotificationSprite = entity.GetValueOrDefault (ConfigConstants.PropertySprite, String.Format("event_{0}", Id));
		
		steps = new Dictionary<string, EventStep>();
		StartStep = null;
		
		var stepsEntity = entity.GetChild ("steps");
		foreach (var stepName in stepsEntity.ChildNames) {
			// Only the first step name fills StartStep; later steps leave it unchanged.
			if (String.IsNullOrEmpty(StartStep)) {
				StartStep = stepName;
			}
			
			steps [stepName] = new EventStep (this, stepName, stepsEntity.GetChild (stepName));
		}

		Condition = entity.GetValueOrDefault (ConfigConstants.PropertyCondition, null);
	}
	
	public EventStep GetStep(string stepId) {
		if (!steps.ContainsKey (stepId)) {
			// Unknown step ids are logged and give null, so callers must check the result.
			Debug.LogErrorFormat ("Event {0} has no step {1}", Id, stepId);
			return null;
		}

		return steps [stepId];
	}

	public bool IsActive() {
		return !(GameState.Instance.orchestrator.GetActiveEvents (this).IsEmpty());
	}

	public RandomEvent DisplayActiveEvent() {
		var events = GameState.Instance.orchestrator.GetActiveEvents (this);
		foreach (var evt in events) {
			evt.CurrentStep.ShowMessage (evt);
		}
		
		return null;
	}
}

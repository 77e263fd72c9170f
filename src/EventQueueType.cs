/*
 * Configures one event queue with a chance formula per event id, the score it must reach, its
 * start time, whether it starts on, and a score-per-second formula. Formulas are stored as text
 * and evaluated with no variables each time ScorePerSec or GetEventChance is read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventQueueType : TypeBase {

	public static string[] AllTypes {
		get { return GetItemTypes<EventQueueType> (); }
	}

	protected override string TypesConfigPath { get { return "eventqueues.entity"; } }
	
	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileEvents; } }

	public IEnumerable<string> Events {
		get { return EventChanceFormulas.Keys; }
	}
	
	public Dictionary<string, string> EventChanceFormulas { get; private set; }

	public float RequiredEventScore { get; private set; }

	public float StartTime { get; private set; }

	public string ScorePerSecFormula { get; private set; }

	public bool StartsOn { get; private set; }

	public float ScorePerSec {
		get {
			return FormulaUtils.CalculateFormula (ScorePerSecFormula, null);
		}
	}

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		EventChanceFormulas = ConfigUtils.ParseDictionary<string> (entity, ConfigConstants.PropertyEventChances);
		RequiredEventScore = float.Parse (entity.GetValue(ConfigConstants.EventSystemRequiredScore));
		StartTime = float.Parse (entity.GetValue(ConfigConstants.EventSystemStartTime));
		ScorePerSecFormula = entity.GetValue(ConfigConstants.EventSystemScorePerSec);
		
		// startson has no default and must parse as true or false.
		StartsOn = Boolean.Parse (entity.GetValue ("startson"));
	}
	
	public float GetEventChance(string eventId) {
		// An event id not in this queue makes the dictionary lookup throw KeyNotFoundException.
		return FormulaUtils.CalculateFormula (EventChanceFormulas [eventId], null);
	}
}

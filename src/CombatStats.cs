/*
 * Per-fight tallies: combatants killed, plus damage dealt and taken per combatant.
 */
using System.Collections.Generic;

public class CombatStats
{
	public List<ICombatant> killedCombatants = new List<ICombatant>();
	public Dictionary<ICombatant, float> damageDealt = new Dictionary<ICombatant, float>();
	public Dictionary<ICombatant, float> damageTaken = new Dictionary<ICombatant, float>();
}

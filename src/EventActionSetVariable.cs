/*
 * Writes named values into the event's data when the step runs, one for each entry of the "vars"
 * dictionary. Each value has the form type~formula: "number" stores the computed formula,
 * "survivor" stores a random survivor's name, uid and pronoun texts under suffixed keys, and any
 * other type logs an error and stores null.
 */
using UnityEngine;
using System.Collections.Generic;

[EventStepActionType("setvariable")]
public class EventActionSetVariable : EventStepAction {
    
    private Dictionary<string, string> vars;

    public EventActionSetVariable(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        this.vars = ConfigUtils.ParseDictionary<string>(config, "vars");
    }

    public override void PerformAction(RandomEvent randomEvent) {
        foreach (string var in vars.Keys) {
            SetVarValue(randomEvent, var, vars[var]);
            // Every branch of SetVarValue writes eventData[var], so this lookup always finds the
            // key.
            Debug.LogFormat("ser variable {0} to {1}", var, randomEvent.eventData[var]);
        }
    }

    private void SetVarValue(RandomEvent randomEvent, string var, string val) {
        // Splits at the first "~" only, so "number~a~b" gives type "number" and formula "a~b"; a
        // value with no "~" gets an empty formula.
        var pair = val.Split("~".ToCharArray(), 2);
        string type = pair[0];
        string formula = pair.Length > 1 ? pair[1] : string.Empty;

        // Type matching ignores case.
        switch (type.ToLower()) {
            case "number":
                randomEvent.eventData[var] = FormulaUtils.CalculateFormula(formula);
                break;
            case "survivor":
                var survivor = GetSurvivor(randomEvent, formula);
                // The _uid entry is always written, -1 when there are no survivors; the name entry
                // is then null and the pronoun entries are left unset.
                randomEvent.eventData[var + "_uid"] = survivor == null ? -1 : survivor.Uid;
                randomEvent.eventData[var] = survivor == null ? null : survivor.Name;
                if (survivor != null) {
                    randomEvent.eventData[var + "_heshe"] = TextUtils.GetText(survivor.Type.IsMale ? "general.male.he" : "general.female.she");
                    randomEvent.eventData[var + "_hisher"] = TextUtils.GetText(survivor.Type.IsMale ? "general.male.his" : "general.female.her");
                    // The keys ending in C hold the same pronouns with the first letter
                    // capitalised.
                    randomEvent.eventData[var + "_hesheC"] = Utils.CapitalizeWord(TextUtils.GetText(survivor.Type.IsMale ? "general.male.he" : "general.female.she"));
                    randomEvent.eventData[var + "_hisherC"] = Utils.CapitalizeWord(TextUtils.GetText(survivor.Type.IsMale ? "general.male.his" : "general.female.her"));
                }

                break;
            default:
                Debug.LogErrorFormat("Unknown var type {0} = {1}", type, formula);
                randomEvent.eventData[var] = null;
                break;
        }
    }

    /// <summary>
    /// Picks uniformly among all creature-type Survivor objects in the game, or returns null when
    /// there are none.
    /// </summary>
    private Survivor GetSurvivor(RandomEvent randomEVent, string formula) {
        var survivors = new List<Survivor>(GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature));
        if (survivors.Count == 0) {
            return null;
        }

        return survivors[Random.Range(0, survivors.Count)];
    }

}

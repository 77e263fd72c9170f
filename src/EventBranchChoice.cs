/*
 * Holds one choice of an event step: its display text, its cost formulas and an optional
 * condition. When the config gives no text, a key built from the event type, step and choice ids
 * is looked up with TextUtils.GetTextOrReturnKey instead.
 */
using System.Collections.Generic;

public class EventBranchChoice {
    public string id;
    public string text;
    public Dictionary<string, string> costsFormulas;
    public string conditionFormula;

    private EventStep eventStep;

    public EventBranchChoice(EventStep eventStep, string choiceId, ConfigEntity choiceConfig) {
        id = choiceId;
        text = TextUtils.GetTextOrReturnKey(choiceConfig.GetValueOrDefault("text", string.Format("events.{0}.{1}.{2}.text", eventStep.EventType.Id, eventStep.Id, choiceId)));
        costsFormulas = ConfigUtils.ParseDictionary<string>(choiceConfig, ConfigConstants.PropertyCosts);
        conditionFormula = choiceConfig.GetValueOrDefault(ConfigConstants.PropertyCondition, null);
    }

    private string CostsKey {
        get { return string.Format("choicecosts_{0}", id); }
    }
    
    /// <summary>
    /// Cost formulas are evaluated once per event and cached in its data under
    /// choicecosts_&lt;id&gt;, so later calls, including every IsAvailable check, reuse the same
    /// Inventory.
    /// </summary>
    public Inventory CalculateCosts(RandomEvent randomEvent) {
        if (!randomEvent.eventData.ContainsKey(CostsKey)) {
            randomEvent.eventData[CostsKey] = ConfigUtils.ParseInventoryFromFormula(costsFormulas);
        }

        return (Inventory)randomEvent.eventData[CostsKey];
    }

    /// <summary>
    /// Costs are computed and cached even when the condition fails; a null or empty condition
    /// counts as passed.
    /// </summary>
    public bool IsAvailable(RandomEvent randomEvent) {
        var costs = CalculateCosts(randomEvent);
        var conditionPassed = string.IsNullOrEmpty(conditionFormula) || FormulaUtils.CalculateCondition(conditionFormula, randomEvent);

        return conditionPassed && GameState.Instance.inventory.CheckHasItems(costs);
    }
}

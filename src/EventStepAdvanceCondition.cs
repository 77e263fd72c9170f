/*
 * Describes one outgoing transition of an EventStep: an optional gating condition formula, and
 * chance formulas keyed by candidate next-step ids.
 */
using System.Collections.Generic;

public class EventStepAdvanceCondition {
    public EventStepAdvanceCondition(EventStep eventStep, string id, ConfigEntity config) {
        Id = id;
        this.eventStep = eventStep;
        conditionFormula = config.GetValueOrDefault(ConfigConstants.PropertyCondition, null);
        nextChancesFormulas = ConfigUtils.ParseDictionary<string>(config, ConfigConstants.EventSystemChances);
    }

    public string Id { get; protected set; }

    protected EventStep eventStep;

    private string conditionFormula;
    private Dictionary<string, string> nextChancesFormulas;

    public bool CheckCondition(RandomEvent randomEvent) {
        // Without a formula the condition always holds, so it catches every check that reaches it
        // in the step's list.
        if (string.IsNullOrEmpty(conditionFormula)) {
            return true;
        }

        return FormulaUtils.CalculateCondition(conditionFormula, randomEvent);
    }

    public string SelectNextStep(RandomEvent randomEvent) {
        // No chances yields null, the same result as a step without conditions. Otherwise the
        // formulas are evaluated with parameters taken from the event.
        if (nextChancesFormulas.Count == 0) {
            return null;
        }

        var extraParams = FormulaUtils.GetExtraParamsFromEvent(randomEvent);
        var result = ConfigUtils.GetRandomByChancesFormula(nextChancesFormulas, extraParams);
        return result;
    }
}

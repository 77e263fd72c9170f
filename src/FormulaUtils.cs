using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Evaluates formula and condition strings from config (see FormulaProcessor for the syntax and
/// FormulaParams for the variables). Parsed strings are kept, so each text is parsed once.
/// </summary>
public static class FormulaUtils
{
    private static Dictionary<string, FormulaComponent> parsedFormulas = new Dictionary<string, FormulaComponent>();
    private static Dictionary<string, ConditionComponent> parsedConditions = new Dictionary<string, ConditionComponent>();

    /// <summary>
    /// A formula that cannot be parsed gives 0.
    /// </summary>
    public static float CalculateFormula(string formula, Dictionary<string, float> extraParams = null)
    {
        FormulaComponent parsed;
        if (!parsedFormulas.TryGetValue(formula, out parsed))
        {
            parsed = FormulaComponent.Parse(formula);
            parsedFormulas[formula] = parsed;
        }
        if (parsed == null)
        {
            Debug.LogErrorFormat("Can't calculate formula: {0}", formula);
            return 0f;
        }
        return parsed.GetValue(new FormulaParams(extraParams, null));
    }

    /// <summary>
    /// Evaluates with the event's variables: its number variables and times as numbers, its text
    /// variables (such as selectedoption) as strings.
    /// </summary>
    public static bool CalculateCondition(string condition, RandomEvent ev)
    {
        return CalculateCondition(condition, GetExtraParamsFromEvent(ev), GetStringParamsFromEvent(ev));
    }

    /// <summary>
    /// A condition that cannot be parsed is false.
    /// </summary>
    public static bool CalculateCondition(string condition, Dictionary<string, float> numParams, Dictionary<string, string> strParams)
    {
        ConditionComponent parsed;
        if (!parsedConditions.TryGetValue(condition, out parsed))
        {
            parsed = ConditionComponent.Parse(condition);
            parsedConditions[condition] = parsed;
        }
        if (parsed == null)
        {
            Debug.LogErrorFormat("Can't calculate condition: {0}", condition);
            return false;
        }
        return parsed.GetValue(new FormulaParams(numParams, strParams));
    }

    /// <summary>
    /// The event's number variables, plus eventtime and steptime: the game minutes since the event
    /// and its current step started.
    /// </summary>
    public static Dictionary<string, float> GetExtraParamsFromEvent(RandomEvent ev)
    {
        var result = new Dictionary<string, float>();
        foreach (var pair in ev.eventData)
        {
            if (pair.Value is float || pair.Value is int || pair.Value is long || pair.Value is double)
            {
                result[pair.Key] = System.Convert.ToSingle(pair.Value);
            }
        }
        float now = GameManager.Instance.TimeManager.GameTime;
        result["eventtime"] = now - ev.EventStartTime;
        result["steptime"] = now - ev.StepStartTime;
        return result;
    }

    private static Dictionary<string, string> GetStringParamsFromEvent(RandomEvent ev)
    {
        var result = new Dictionary<string, string>();
        foreach (var pair in ev.eventData)
        {
            if (pair.Value is string)
            {
                result[pair.Key] = (string)pair.Value;
            }
        }
        return result;
    }
}

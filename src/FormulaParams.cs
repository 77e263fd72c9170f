using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The variables a formula or condition is evaluated with: numeric parameters (an event's number
/// variables, its times), string parameters (an event's text variables such as selectedoption),
/// and, for any other name, the game values listed in GetGameValue.
/// </summary>
public class FormulaParams
{
    private static HashSet<string> reportedUnknown = new HashSet<string>();

    private Dictionary<string, float> numParams;
    private Dictionary<string, string> strParams;

    public FormulaParams(Dictionary<string, float> numParams, Dictionary<string, string> strParams)
    {
        this.numParams = numParams ?? new Dictionary<string, float>();
        this.strParams = strParams ?? new Dictionary<string, string>();
    }

    public float GetNumParam(string name)
    {
        float value;
        if (numParams.TryGetValue(name, out value))
        {
            return value;
        }
        return GetGameValue(name);
    }

    /// <summary>
    /// Null when the parameter is not set (for example no option selected yet), so a comparison
    /// with a text fails.
    /// </summary>
    public string GetStringParam(string name)
    {
        string value;
        return strParams.TryGetValue(name, out value) ? value : null;
    }

    /// <summary>
    /// Game values any formula can read: day, hour, time (game minutes), survivors (in the base),
    /// awareness (percent) and item_&lt;itemId&gt; (count in the stock). Unknown names count as 0.
    /// </summary>
    private static float GetGameValue(string name)
    {
        switch (name)
        {
            case "day":
                return Utils.GetDay((long)GameManager.Instance.TimeManager.GameTime);
            case "hour":
                return Utils.GetHour((long)GameManager.Instance.TimeManager.GameTime);
            case "time":
                return GameManager.Instance.TimeManager.GameTime;
            case "survivors":
                return Utils.SurvivorCount;
            case "awareness":
                return GameState.Instance.awareness.AwarenessLevelNormalized * 100f;
        }

        if (name.StartsWith("item_"))
        {
            return GameState.Instance.inventory.GetItemCount(name.Substring("item_".Length));
        }

        if (reportedUnknown.Add(name))
        {
            Debug.LogErrorFormat("Unknown formula variable: {0}", name);
        }
        return 0f;
    }
}

using System.Linq;
using UnityEngine;

/// <summary>
/// Text by key from the Texts config file (one "dotted.key = text" line each; "\n" in a text is a
/// line break), the key formats of the configured types and the hover text helpers.
/// </summary>
public static class TextUtils
{
    public static readonly string KeyItemName = "items.{0}.name";
    public static readonly string KeyItemDesc = "items.{0}.description";
    public static readonly string KeySkillName = "skills.{0}.name";
    public static readonly string KeySkillDesc = "skills.{0}.description";
    public static readonly string KeyMissionName = "missions.{0}.name";
    public static readonly string KeyMissionDesc = "missions.{0}.description";
    public static readonly string KeyActionName = "actions.{0}.name";
    public static readonly string KeyActionDesc = "actions.{0}.description";
    public static readonly string KeyEnemyDesc = "enemies.{0}.description";
    public static readonly string KeyTowerbonusName = "towerbonus.{0}.name";
    public static readonly string KeyStatusEffectDescription = "statuseffects.effect.{0}.description";
    public static readonly string KeyAwarenessGrowth = "awareness.growth.label";

    /// <summary>
    /// Hover texts are cut to this many words after the "more info" line.
    /// </summary>
    private static readonly int MoreInfoWordCount = 20;

    private static ConfigParser Texts
    {
        get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileTexts); }
    }

    public static string MoreInfoStr
    {
        get { return GetText("general.moreinfo.label"); }
    }

    public static bool HasKey(string key)
    {
        return Texts.GetValueOrDefault(key, null) != null;
    }

    /// <summary>
    /// The text of the key, formatted with args when there are any. A missing key gives the key
    /// marked as "#key#", logged unless logMissing is false.
    /// </summary>
    public static string GetText(string key, bool logMissing = true, params object[] args)
    {
        string text = Texts.GetValueOrDefault(key, null);
        if (text == null)
        {
            if (logMissing)
            {
                Debug.LogWarning("Text not found: " + key);
            }
            return "#" + key + "#";
        }
        text = text.Replace("\\n", "\n");
        return args.Length > 0 ? string.Format(text, args) : text;
    }

    public static string GetTextOrDefault(string key, string defaultText)
    {
        return HasKey(key) ? GetText(key) : defaultText;
    }

    /// <summary>
    /// For config values that are either a text key or the text itself.
    /// </summary>
    public static string GetTextOrReturnKey(string key)
    {
        return HasKey(key) ? GetText(key) : key;
    }

    public static string GetToolbarHover(string buttonName)
    {
        return GetText("toolbar." + buttonName.ToLower() + ".hover");
    }

    public static string GetSurvivorinfoHover(string equipmentSlot)
    {
        return GetText("survivorinfo." + equipmentSlot + ".hover");
    }

    /// <summary>
    /// The first maxWords words of the text, with "..." when words were cut.
    /// </summary>
    public static string CutText(string text, int maxWords)
    {
        string[] words = text.Split(' ');
        if (words.Length <= maxWords)
        {
            return text;
        }
        return string.Join(" ", words.Take(maxWords).ToArray()) + "...";
    }

    public static string CutTextMoreInfoSize(string text)
    {
        return CutText(text, MoreInfoWordCount);
    }

    /// <summary>
    /// The "more info" line above the cut text, for hovers whose full text is in the info panel.
    /// </summary>
    public static string AddAndCutMoreInfo(string text)
    {
        return MoreInfoStr + "\n\n" + CutTextMoreInfoSize(text);
    }
}

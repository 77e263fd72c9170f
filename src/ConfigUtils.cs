/*
 * Reads game settings from named config files through ConfigParser and turns their text into typed
 * values, inventories, colors and random picks. Most single settings are exposed as properties
 * that go through GetConfigCachedValue, which parses a value once under its integer slot and then
 * serves it from cachedValues; ParseConfigStr does the typed parsing for both the cache and
 * ParseDictionary. The string helpers share one small format: commas separate elements, '~'
 * separates alternatives or groups, and '-' marks a numeric range that the GetRandomFromRange
 * helpers turn into a random number. The chance and step helpers pick among options from weighted
 * or threshold tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ConfigUtils
{
    /// <summary>
    /// Cache for the typed properties, keyed by the integer slot each property passes to
    /// GetConfigCachedValue. Every slot must belong to exactly one property: reusing a number would
    /// return the other property's value, or fail the cast if the types differ. Nothing in this
    /// class removes entries, so a value keeps its first parsed form for the life of the program.
    /// </summary>
    static Dictionary<int, object> cachedValues = new Dictionary<int, object>();

    /// <summary>
    /// Per-creature indicator offsets filled lazily by GetLocationIndicatorOffset; a name gets its
    /// entry on first lookup.
    /// </summary>
    public static Dictionary<string, Vector2> locationIndicatorOffsets = new Dictionary<string, Vector2>();
    #region configs
    /// <summary>
    /// Each of these looks up the parser instance on every access; only the typed properties
    /// further down are cached.
    /// </summary>
    public static ConfigParser GeneralConfig { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileGeneral); } }
    public static ConfigParser DisplayMetadata { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileDisplayMetadata); } }
    public static ConfigParser ObjectsConfig { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileObjects); } }
    public static ConfigParser ModConfig { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileModConfig); } }
    public static ConfigParser EventsConfig { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileEvents); } }
    #endregion
    #region methods
    /// <summary>
    /// Reads the "skills" dictionary under the combat properties section for one property name,
    /// with each value parsed as float. A missing section or child gives an empty dictionary.
    /// </summary>
    public static Dictionary<string, float> GetCombatSkills(string propertyName)
    {
        string path = ConfigConstants.PathCombatProperties + "." + propertyName;
        return ParseDictionary<float>(ConfigConstants.ConfigFileCombat, path, ConfigConstants.PropertySkills);
    }

    /// <summary>
    /// Builds an inventory whose amounts are formulas: each value is evaluated by FormulaUtils and
    /// converted with Convert.ToInt64, which rounds to the nearest whole number rather than
    /// truncating, so 3.7 becomes 4 and 2.5 becomes 2 (ties go to the even number).
    /// </summary>
    public static Inventory ParseInventoryFromFormula(Dictionary<string, string> costs)
    {
        Inventory costInventory = new Inventory();
        foreach (KeyValuePair<string, string> entry in costs)
        {
            costInventory.AddItems(entry.Key, Convert.ToInt64(FormulaUtils.CalculateFormula(entry.Value)));
        }
        return costInventory;
    }

    /// <summary>
    /// Same result shape as ParseInventoryFromFormula, but the amounts are read as plain longs
    /// through ParseDictionary, so a missing dictionary yields an empty inventory.
    /// </summary>
    public static Inventory ParseInventory(ConfigEntity parentEntity, string dictName)
    {
        Dictionary<string, long> costs = ParseDictionary<long>(parentEntity, dictName);
        Inventory costInventory = new Inventory();
        foreach (KeyValuePair<string, long> entry in costs)
        {
            costInventory.AddItems(entry.Key, entry.Value);
        }
        return costInventory;
    }

    /// <summary>
    /// Returns an empty dictionary when the parent path is absent instead of failing, then hands
    /// off to the entity overload.
    /// </summary>
    public static Dictionary<string, T> ParseDictionary<T>(string configFile, string parentPath, string dictName)
    {
        ConfigParser config = ConfigParser.GetInstance(configFile);
        if (!config.HasPath(parentPath)) return new Dictionary<string, T>();
        return ParseDictionary<T>(config.GetConfig(parentPath), dictName);
    }

    /// <summary>
    /// Extension on a config entity: every child of dictName becomes a key, with its value
    /// converted through ParseConfigStr, so T may be Color or string[] as well as a simple type.
    /// Absent dictName gives an empty result.
    /// </summary>
    public static Dictionary<string, T> ParseDictionary<T>(this ConfigEntity parentEntity, string dictName)
    {
        Dictionary<string, T> result = new Dictionary<string, T>();
        if (!parentEntity.HasChild(dictName)) return result;
        ConfigEntity dictEntity = parentEntity.GetChild(dictName);
        foreach (string childName in dictEntity.ChildNames)
        {
            result[childName] = ParseConfigStr<T>(dictEntity.GetValue(childName));
        }
        return result;
    }

    /// <summary>
    /// Reads integer children "x" and "y" of the given entry in the general config; Int32.Parse
    /// throws if either is not a whole number.
    /// </summary>
    public static MapPosition GetRegionSize(string regionKey)
    {
        ConfigEntity regionConfig = ConfigParser.GetInstance(ConfigConstants.ConfigFileGeneral).GetConfig(regionKey);
        return MapPosition.Position(
            Int32.Parse(regionConfig.GetValue("x")),
            Int32.Parse(regionConfig.GetValue("y")));
    }

    #region Properties

    #region metadata
    /// <summary>
    /// A fresh array is built on each read, so a caller changing its elements does not affect other
    /// callers. This pair lists red first and green second; AwarenessBarColors uses the opposite
    /// order.
    /// </summary>
    public static Color[] RedGreenBarColors { get { return new[] { RedColor, GreenColor }; } }
    public static Color[] AwarenessBarColors { get { return new[] { GreenColor, RedColor }; } }
    public static Color[] ColorlessBarColors { get { return new[] { BarColor, BarColor }; } }
    /// <summary>
    /// Not cached: the serial is read from the parser on every access.
    /// </summary>
    public static string Serial { get { return ConfigParser.GetInstance(ConfigConstants.ConfigFileGeneral).GetValue(ConfigConstants.PathSerial); } }

    /// <summary>
    /// Each read draws a new random number from the cached range string, for example "2-5" gives a
    /// value between 2 and 5.
    /// </summary>
    public static float GrassRandomAnimationPauseInterval { get { return GetRandomFromRangeFloat(GrassAnimationPauseInterval); } }
    public static float GrassRandomAnimationPauseTime { get { return GetRandomFromRangeFloat(GrassAnimationPauseTime); } }
    public static float GrassRandomAnimationPauseEaseTime { get { return GetRandomFromRangeFloat(GrassAnimationPauseEaseTime); } }
    /// <summary>
    /// Takes the last dot-separated part of VersionNumber, so "1.4.27" gives 27 and a version with
    /// no dots is parsed whole.
    /// </summary>
    public static int VersionBuildNumber
    {
        get
        {
            string[] parts = VersionNumber.Split('.');
            return Int32.Parse(parts[parts.Length-1]);
        }
    }
    #endregion

    #region gameplay
    /// <summary>
    /// Each property below reads one config path once and caches it under its own slot; the first
    /// argument is that slot and must stay unique across the class.
    /// </summary>
    public static float CoverAngle { get { return GetConfigCachedValue<float>(0, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathCoverAngle); } }
    public static float CombatShootImproveRate { get { return GetConfigCachedValue<float>(2, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathCombatShootSkillImproveRate); } }
    public static float CoverEvadeEffect { get { return GetConfigCachedValue<float>(3, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathCoverEffectEvade); } }
    public static float CoverAimEffect { get { return GetConfigCachedValue<float>(4, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathCoverEffectAim); } }
    public static float MoveMultiplierEvade { get { return GetConfigCachedValue<float>(5, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathMoveMultiplierEvade); } }
    public static float FlankAngle { get { return GetConfigCachedValue<float>(6, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathFlankAngle); } }
    public static float SkillGainRate { get { return GetConfigCachedValue<float>(9, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathSkillGainRate); } }
    public static string VersionNumber { get { return GetConfigCachedValue<string>(10, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathVersionNumber); } }
    #endregion

    #region colors
    public static Color RedColor { get { return GetConfigCachedValue<Color>(11, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorBarRed); } }
    public static Color GreenColor { get { return GetConfigCachedValue<Color>(12, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorBarGreen); } }
    public static Color BarColor { get { return GetConfigCachedValue<Color>(21, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorBarColorless); } }

    public static Color EnemyColor { get { return GetConfigCachedValue<Color>(13, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorLabelEnemy); } }
    public static Color SurvivorColor { get { return GetConfigCachedValue<Color>(14, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorLabelSurvivor); } }

    public static Color SelectedTabColor { get { return GetConfigCachedValue<Color>(23, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorSelectedTab); } }
    public static Color DarkGreenColor { get { return GetConfigCachedValue<Color>(24, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorDarkGreen); } }
    public static Color ColorDisabled { get { return GetConfigCachedValue<Color>(25, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorDisabled); } }
    public static Color ColorDisabledText { get { return GetConfigCachedValue<Color>(28, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorDisabledText); } }

    public static Color ResearchTextColor { get { return GetConfigCachedValue<Color>(30, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorResearchText); } }
    public static Color HealTargetColor { get { return GetConfigCachedValue<Color>(32, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataColor + "." + ConfigConstants.MetadataColorHealTarget); } }
    public static Color ColorPlacementAvailabile { get { return GetConfigCachedValue<Color>(33, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataPlacementPreviewAvailableColor); } }
    public static Color ColorPlacementUnavailabile { get { return GetConfigCachedValue<Color>(34, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataPlacementPreviewUnavailableColor); } }
    #endregion

    #region graphics
    public static string GrassAnimationPauseInterval { get { return GetConfigCachedValue<string>(16, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataGrassAnimationPauseInterval); } }
    public static string GrassAnimationPauseTime { get { return GetConfigCachedValue<string>(17, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataGrassAnimationPauseTime); } }
    public static string GrassAnimationPauseEaseTime { get { return GetConfigCachedValue<string>(18, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataGrassAnimationPauseEaseTime); } }
    public static string[] BloodPuddleSprites { get { return GetConfigCachedValue<string[]>(19, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataBloodPuddleSprites); } }
    public static string[] SandstormSprites { get { return GetConfigCachedValue<string[]>(20, ConfigConstants.ConfigFileDisplayMetadata, ConfigConstants.MetadataSandstormSprites); } }
    #endregion

    public static float CombatEvadeImproveRate { get { return GetConfigCachedValue<float>(22, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathCombatEvadeSkillImproveRate); } }
    public static int HellgateDistance { get { return GetConfigCachedValue<int>(26, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathHellgateDistance); } }
    public static int InitialScoutDistance { get { return GetConfigCachedValue<int>(27, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathInitialScoutDistance); } }
    public static bool ConfMode { get { return GetConfigCachedValue<bool>(31, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathConfMode); } }
    public static int MinSavegameVersion { get { return GetConfigCachedValue<int>(35, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathMinSaveVersion); } }
    public static bool TrailerMode { get { return GetConfigCachedValue<bool>(36, ConfigConstants.ConfigFileGeneral, ConfigConstants.PathTrailerMode); } }

    public static float TimeFactorSimulation { get { return GetConfigCachedValue<float>(37, ConfigConstants.ConfigFileGeneral, ConfigConstants.TimeFactorSimulation); } }
    public static float TimeFactorCombat { get { return GetConfigCachedValue<float>(38, ConfigConstants.ConfigFileGeneral, ConfigConstants.TimeFactorCombat); } }
    public static float TimeFactorSimulationWalkAdjust { get { return GetConfigCachedValue<float>(39, ConfigConstants.ConfigFileGeneral, ConfigConstants.TimeFactorSimulationWalkAdjust); } }
    public static float TimeFactorCombatWalkAdjust { get { return GetConfigCachedValue<float>(40, ConfigConstants.ConfigFileGeneral, ConfigConstants.TimeFactorCombatWalkAdjust); } }

    public static int EnemyAiFrameFrequency { get { return GetConfigCachedValue<int>(41, ConfigConstants.ConfigFileGeneral, ConfigConstants.EnemyAiFrameFrequency); } }

    /// <summary>
    /// Reads a comma-separated mod list; an absent or empty setting gives an empty array rather
    /// than one empty entry. The parts are returned exactly as split, without trimming.
    /// </summary>
    public static string[] ModList
    {
        get
        {
            string modConfigStr = ModConfig.GetValueOrDefault("modconfig.mods", String.Empty);
            if (String.IsNullOrEmpty(modConfigStr)) return new string[] {};
            return modConfigStr.Split(',');
        }
    }

    /// <summary>
    /// The difficulty multipliers are not cached: each read goes to GameState.Instance, so a game
    /// state must exist before these are used, and a changed difficulty takes effect at once.
    /// </summary>
    public static float DifficultyDefenseGrowth
    {
        get { return GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.DefenseGrowth); }
    }

    public static float DifficultyNeeds
    {
        get { return GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.Needs); }
    }
    public static float DifficultyWorkSpeed
    {
        get { return GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.WorkSpeed); }
    }
    public static float DifficultyEnemyValue
    {
        get { return GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.EnemyValue); }
    }
    #endregion
    #endregion

    /// <summary>
    /// Resolves the indicator offset once per creature name and stores it in
    /// locationIndicatorOffsets. The default entry supplies the value, and a creature-specific
    /// entry overrides it when present; the text is "x,y", so "0.5,1.2" becomes (0.5, 1.2).
    /// </summary>
    public static Vector2 GetLocationIndicatorOffset(string creatureName)
    {
        if (!locationIndicatorOffsets.ContainsKey(creatureName))
        {
            ConfigEntity displayCreatureConfig = ConfigParser.GetInstance(ConfigConstants.ConfigFileDisplayMetadata).GetConfig(ConfigConstants.MetadataCreature);
            string locationIndicator = displayCreatureConfig.GetChild(ConfigConstants.MetadataDefault).GetValue(ConfigConstants.MetadataLocationIndicator);
            if (displayCreatureConfig.HasChild(creatureName))
            {
                ConfigEntity specificCreatureConfig = displayCreatureConfig.GetChild(creatureName);
                locationIndicator = specificCreatureConfig.GetValueOrDefault(ConfigConstants.MetadataLocationIndicator, locationIndicator);
            }
            // Parse from array
            string[] offsets = locationIndicator.Split(',');
            locationIndicatorOffsets[creatureName] = new Vector2(Single.Parse(offsets[0]), Single.Parse(offsets[1]));
        }
        return locationIndicatorOffsets[creatureName];
    }

    /// <summary>
    /// Convenience form for callers that need only the result; the property name is empty and the
    /// reason text is discarded.
    /// </summary>
    public static bool CheckCondition(float value, string condition)
    {
        string reason;
        return CheckCondition(String.Empty, value, condition, out reason);
    }

    /// <summary>
    /// The condition is a comparison prefix followed by a number: "&lt;e5" means value &lt;= 5,
    /// "&lt;5" means value &lt; 5, "&gt;e3" means value &gt;= 3, "&gt;3" means value &gt; 3, and a
    /// bare number such as "7" means value == 7. The two-character prefixes are tested before their
    /// one-character forms because "&lt;e5" also starts with "&lt;". The reason is set on every
    /// path, so callers can show it when the check fails. A matching not-applicable marker passes
    /// only for NaN.
    /// </summary>
    public static bool CheckCondition(string property, float value, string condition, out string reason)
    {
        if (condition.ToLower() == ConfigConstants.ValueNA)
        {
            reason = string.Format("Already has {0}", property);
            return Single.IsNaN(value);
        }
        if (condition.StartsWith("<e"))
        {
            reason = string.Format("{0} too high", Utils.CapitalizeWord(property));
            return value <= ParseConditionValue(condition, 2);
        }
        if (condition.StartsWith("<"))
        {
            reason = string.Format("{0} too high", Utils.CapitalizeWord(property));
            return value < ParseConditionValue(condition, 1);
        }
        if (condition.StartsWith(">e"))
        {
            reason = string.Format("{0} too low", Utils.CapitalizeWord(property));
            return value >= ParseConditionValue(condition, 2);
        }
        if (condition.StartsWith(">"))
        {
            reason = string.Format("{0} too low", Utils.CapitalizeWord(property));
            return value > ParseConditionValue(condition, 1);
        }
        reason = string.Format("Incorrect {0}", property);
        return value == ParseConditionValue(condition, 0);
    }

    /// <summary>
    /// Expands the string with GetStringArray, so ranges such as "tile~1-3" count as separate
    /// options, then returns one element chosen uniformly. Null or empty input returns null.
    /// </summary>
    public static string GetRandomFromString(this string str)
    {
        if (String.IsNullOrEmpty(str)) return null;
        string[] parts = GetStringArray(str);
        return parts[UnityEngine.Random.Range(0, parts.Length)];
    }

    /// <summary>
    /// A leading '-' is removed first so it is not taken as the range separator, then restored to
    /// the lower bound. For example "-2-5" becomes "2-5", splits to "2" and "5", and returns a
    /// random value in [-2, 5]; "-3" alone returns -3. Unity's float Random.Range includes both
    /// ends.
    /// </summary>
    public static float GetRandomFromRangeFloat(string range)
    {
        bool negate = range.StartsWith("-");
        if (negate) range = range.Substring(1);
        string[] rangeStrs = range.Split('-');
        if (rangeStrs.Length == 1)
        {
            return Single.Parse(range) * (negate ? -1 : 1);
        }
        if (negate) rangeStrs[0] = "-" + rangeStrs[0];
        return UnityEngine.Random.Range(Single.Parse(rangeStrs[0]), Single.Parse(rangeStrs[1]));
    }

    /// <summary>
    /// Same format as the float version, but the split is limited to two parts, so everything after
    /// the first '-' goes to the upper bound. Unity's int Random.Range excludes its maximum, hence
    /// the +1: "2-5" yields 2, 3, 4 or 5. Parse failures are logged with the offending text and
    /// then rethrown.
    /// </summary>
    public static int GetRandomFromRangeInt(string range)
    {
        bool negate = range.StartsWith("-");
        if (negate) range = range.Substring(1);
        string[] rangeStrs = range.Split(new[] { '-' }, 2);
        if (rangeStrs.Length == 1)
        {
            try
            {
                return Int32.Parse(range) * (negate ? -1 : 1);
            }
            catch (FormatException e)
            {
                Debug.LogError("Wrong format for int: " + range);
                throw e;
            }
        }
        if (negate) rangeStrs[0] = "-" + rangeStrs[0];
        try
        {
            return UnityEngine.Random.Range(Int32.Parse(rangeStrs[0]), Int32.Parse(rangeStrs[1]) + 1);
        }
        catch (FormatException e)
        {
            Debug.LogErrorFormat("Wrong format for int: {2}: {0} ; {1}", rangeStrs[0], rangeStrs[1], range);
            throw e;
        }
    }

    /// <summary>
    /// Returns a two-element [low, high] array converted to T; a single value fills both slots, so
    /// "4" gives [4, 4] and "3-7" gives [3, 7].
    /// </summary>
    public static T[] GetRange<T>(string entry)
    {
        T[] result = new T[2];
        string[] splitEntry = entry.Split('-');
        result[0] = (T)Convert.ChangeType(splitEntry[0], typeof(T));
        result[1] = splitEntry.Length > 1 ? (T)Convert.ChangeType(splitEntry[1], typeof(T)) : result[0];
        return result;
    }

    /// <summary>
    /// Weighted pick: the roll lies in [0, total] and each option's chance is subtracted until the
    /// roll drops to zero or below. With A=1 and B=3, a roll of 2.5 leaves 1.5 after A and -1.5
    /// after B, so B is chosen. Options with zero chance are skipped, so a roll of exactly 0 cannot
    /// select them. A zero total returns null.
    /// </summary>
    public static T GetRandomByChances<T>(IEnumerable<T> options, Func<T, float> chanceFunc) where T : class
    {
        float totalChance = 0;
        foreach (var option in options)
        {
            totalChance += chanceFunc(option);
        }
        // With nothing to choose from, this logs the option count and returns null instead of
        // rolling.
        if (totalChance == 0)
        {
            Debug.Log("No chances. Options count: " + options.Count());
            return null;
        }

        float roll = UnityEngine.Random.value * totalChance;

        foreach (var option in options)
        {
            float chance = chanceFunc(option);
            if (chance == 0) continue;
            roll -= chance;
            if (roll <= 0) return option;
        }
        return null;
    }

    /// <summary>
    /// Same weighted-roll rule as the enumerable overload, reading the weights straight from the
    /// dictionary values; a zero total returns null without logging.
    /// </summary>
    public static T GetRandomByChances<T>(Dictionary<T, float> chances) where T : class
    {
        float totalChance = 0;
        foreach (float chance in chances.Values)
        {
            totalChance += chance;
        }
        if (totalChance == 0) return null;

        float roll = UnityEngine.Random.value * totalChance;

        foreach (var chancePair in chances)
        {
            if (chancePair.Value == 0) continue;
            roll -= chancePair.Value;
            if (roll <= 0) return chancePair.Key;
        }
        return null;
    }

    /// <summary>
    /// Each chance is a formula, evaluated once with the optional extra parameters; the pick then
    /// follows the dictionary overload, so all-zero results give null.
    /// </summary>
    public static T GetRandomByChancesFormula<T>(Dictionary<T, string> chances, Dictionary<string, float> extraParams = null) where T : class
    {
        Dictionary<T, float> actualChances = new Dictionary<T, float>();
        foreach (var chance in chances)
        {
            actualChances[chance.Key] = FormulaUtils.CalculateFormula(chance.Value, extraParams);
        }
        return GetRandomByChances(actualChances);
    }

    /// <summary>
    /// Components are 0-255 text, so "255,128,0" gives (1, 0.502, 0) with alpha 1 when no fourth
    /// value is present. A leading "hsb" switches to hue in degrees (divided by 360) and saturation
    /// and brightness in 0-255, so "hsb,180,255,128" gives hue 0.5; the HSBColor is converted to
    /// Color by the return.
    /// </summary>
    public static Color ParseColor(string colorStr)
    {
        string[] color = colorStr.Split(',');
        if (color[0] == "hsb")
        {
            return new HSBColor(Single.Parse(color[1]) / 360.0f, Single.Parse(color[2]) / 255.0f, Single.Parse(color[3]) / 255.0f,
                color.Length > 4 ? Single.Parse(color[4]) / 255.0f : 1.0f);
        }

        return new Color(
            Single.Parse(color[0]) / 255.0f,
            Single.Parse(color[1]) / 255.0f,
            Single.Parse(color[2]) / 255.0f,
            color.Length > 3 ? Single.Parse(color[3]) / 255.0f : 1.0f);
    }

    /// <summary>
    /// Parses a '~'-separated list of colors, each in the ParseColor format, keeping their order.
    /// </summary>
    public static Color[] ParseColors(string colorStr)
    {
        string[] colorsStr = colorStr.Split('~');
        return colorsStr.Select(x => ParseColor(x)).ToArray();
    }

    /// <summary>
    /// Options are separated by '~' and each component may be a range, so the color is randomised
    /// twice: first which option, then each value. A leading "grayscale" entry is not an option but
    /// a flag: it moves the start index past itself and makes each option
    /// "base,redOffset,greenOffset,blueOffset[,alpha]", where every channel is base plus its own
    /// offset. Otherwise an option is RGB or "hsb", as in ParseColor.
    /// </summary>
    public static Color GenerateRandomColor(this string colorOptionsStr)
    {
        string[] colorsStr = colorOptionsStr.Split('~');
        int startIndex = 0;
        bool grayscale = false;

        if (colorsStr[0] == "grayscale")
        {
            startIndex = 1;
            grayscale = true;
        }

        string color = colorsStr[UnityEngine.Random.Range(startIndex, colorsStr.Length)];
        string[] rgbParams = color.Split(',');
        if (grayscale)
        {
            float baseValue = GetRandomFromRangeFloat(rgbParams[0]) / 255.0f;
            float redOffset = GetRandomFromRangeFloat(rgbParams[1]) / 255.0f;
            float greenOffset = GetRandomFromRangeFloat(rgbParams[2]) / 255.0f;
            float blueOffset = GetRandomFromRangeFloat(rgbParams[3]) / 255.0f;
            float alpha = rgbParams.Length > 4 ? GetRandomFromRangeFloat(rgbParams[4]) / 255.0f : 1.0f;
            return new Color(baseValue + redOffset, baseValue + greenOffset, baseValue + blueOffset, alpha);
        }

        if (rgbParams[0] == "hsb")
        {
            float alpha = rgbParams.Length > 4 ? GetRandomFromRangeFloat(rgbParams[4]) / 255.0f : 1.0f;
            return new HSBColor(
                GetRandomFromRangeFloat(rgbParams[1]) / 360.0f,
                GetRandomFromRangeFloat(rgbParams[2]) / 255.0f,
                GetRandomFromRangeFloat(rgbParams[3]) / 255.0f,
                alpha);
        }
        else
        {
            float alpha = rgbParams.Length > 3 ? GetRandomFromRangeFloat(rgbParams[3]) / 255.0f : 1.0f;
            return new Color(
                GetRandomFromRangeFloat(rgbParams[0]) / 255.0f,
                GetRandomFromRangeFloat(rgbParams[1]) / 255.0f,
                GetRandomFromRangeFloat(rgbParams[2]) / 255.0f,
                alpha);
        }
    }

    /// <summary>
    /// Each '~'-separated section becomes one group, written as name,count pairs in which each name
    /// is repeated count times. For example "a,2,b,1~c,3" gives [[a, a, b], [c, c, c]].
    /// </summary>
    public static List<IEnumerable<string>> ParseEnemies(this string str)
    {
        List<IEnumerable<string>> groups = new List<IEnumerable<string>>();
        string[] sections = str.Split('~');
        foreach (var section in sections)
        {
            List<string> group = new List<string>();
            string[] options = section.Split(',');
            for (int i = 0; i < options.Length; i += 2)
            {
                for (int j = 0; j < Int32.Parse(options[i + 1]); j++)
                {
                    group.Add(options[i]);
                }
            }
            groups.Add(group);
        }
        return groups;
    }

    /// <summary>
    /// Comma-separated elements are copied as they are, except for "prefix~from-to", which expands
    /// to numbered names with both ends included. For example "x,tile~1-3" gives [x, tile1, tile2,
    /// tile3].
    /// </summary>
    public static string[] GetStringArray(this string valueStr)
    {
        string[] elements = valueStr.Split(',');
        List<string> resultList = new List<string>();
        foreach (var part in elements)
        {
            string[] listParts = part.Split('~');
            if (listParts.Length == 1)
            {
                resultList.Add(part);
            }
            else
            {
                string[] range = listParts[1].Split('-');
                int from = Int32.Parse(range[0]);
                int to = Int32.Parse(range[1]);
                for (int i = from; i <= to; i++)
                {
                    resultList.Add(listParts[0] + i);
                }
            }
        }
        return resultList.ToArray();
    }

    /// <summary>
    /// Keys are thresholds (scaled by stepDifficultyModifier) and values are rates. Working from
    /// the highest threshold down, the part of val above each threshold it reaches is divided (or
    /// multiplied) by that threshold's rate, and val is then lowered to that threshold. With {0: 1,
    /// 10: 2} and val 15: 5 / 2 = 2.5 at 10, then 10 / 1 = 10 at 0, giving 12.5. Two keys that
    /// scale to the same number make SortedDictionary.Add throw.
    /// </summary>
    public static float GetGrowingValue(Dictionary<string, float> divisors, float val, float stepDifficultyModifier = 1, bool multipliersInsteadOfDivisors = false)
    {
        SortedDictionary<float, float> steps = new SortedDictionary<float, float>();
        foreach (var step in divisors)
        {
            float stepCount = Single.Parse(step.Key) * stepDifficultyModifier;
            steps.Add(stepCount, step.Value);
        }
        float result = 0;
        foreach (var pair in steps.Reverse())
        {
            if (val < pair.Key) continue;
            float diff = val - pair.Key;
            result += (multipliersInsteadOfDivisors ? diff * pair.Value : diff / pair.Value);
            val -= diff;
        }
        return result;
    }

    /// <summary>
    /// Returns the value of the highest scaled threshold that val reaches; below every threshold it
    /// falls back to the lowest one. With {0: "low", 10: "high"}, val 12 gives "high" and val -1
    /// gives "low". An empty table makes First() throw.
    /// </summary>
    public static string GetStepValue(Dictionary<string, string> steps, float val, float stepModifier = 1f)
    {
        SortedDictionary<float, string> sortedSteps = new SortedDictionary<float, string>();
        foreach (var step in steps)
        {
            float stepCount = Single.Parse(step.Key) * stepModifier;
            sortedSteps.Add(stepCount, step.Value);
        }
        foreach (var pair in sortedSteps.Reverse())
        {
            if (val < pair.Key) continue;
            return pair.Value;
        }
        return sortedSteps.First().Value;
    }

    #region private methods
    /// <summary>
    /// Parses the number after the condition prefix; the index is the prefix length. Invalid text
    /// is logged and raised as ArgumentException, so a bad config fails loudly.
    /// </summary>
    private static float ParseConditionValue(string str, int index)
    {
        float result;
        if (!Single.TryParse(str.Substring(index), out result))
        {
            Debug.LogError("Invalid condition: " + str);
            throw new ArgumentException("Invalid condition: " + str);
        }
        return result;
    }

    /// <summary>
    /// Reads and parses the path only on the first request for this slot; later calls return the
    /// stored object, ignoring the file and path arguments.
    /// </summary>
    private static T GetConfigCachedValue<T>(int valueIndex, string configFileName, string valuePath)
    {
        if (!cachedValues.ContainsKey(valueIndex))
        {
            string valueStr = ConfigParser.GetInstance(configFileName).GetValue(valuePath);
            cachedValues[valueIndex] = ParseConfigStr<T>(valueStr);
        }
        return (T)cachedValues[valueIndex];
    }

    /// <summary>
    /// Same caching rule, but the value comes from a caller-supplied getter, which runs only when
    /// the slot is empty.
    /// </summary>
    private static T GetConfigCachedValue<T>(int valueIndex, Func<T> getter)
    {
        if (!cachedValues.ContainsKey(valueIndex))
        {
            cachedValues[valueIndex] = getter();
        }
        return (T)cachedValues[valueIndex];
    }

    /// <summary>
    /// Color and string[] have their own parsers; any other T goes through Convert.ChangeType, so
    /// bool accepts "true" or "False" and numbers must match the parse rules of the current
    /// culture.
    /// </summary>
    private static T ParseConfigStr<T>(string valueStr)
    {
        if (typeof(T) == typeof(Color)) return (T)(object)ParseColor(valueStr);
        if (typeof(T) == typeof(string[])) return (T)(object)GetStringArray(valueStr);
        return (T)Convert.ChangeType(valueStr, typeof(T));
    }
    #endregion
}

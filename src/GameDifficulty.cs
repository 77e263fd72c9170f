/*
 * Keeps one named level per DifficultySetting and turns each into a float multiplier read from the
 * general config at a path built from ConfigConstants.Difficulty, the level and the setting's id.
 * Only level names are serialized. multipliers is rebuilt lazily by the first
 * GetDifficultyMultiplier after deserialization, and in full after every SetDifficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

[Serializable]
public class GameDifficulty {
    public enum DifficultySetting {
        DefenseGrowth,
        Needs,
        WorkSpeed,
        EnemyValue,
        EnemyDamage,
        AwarenessGrowth,
        TimeBetweenAttacks
    }

    private Dictionary<DifficultySetting, string> difficultyLevels = new Dictionary<DifficultySetting, string>();

    [NonSerialized]
    private Dictionary<DifficultySetting, float> multipliers;

    public GameDifficulty(string level) {
        // An unknown level is logged and every setting uses normal instead.
        if (!ConfigUtils.GeneralConfig.HasPath(ConfigConstants.Difficulty + "." + level)) {
            Debug.LogErrorFormat("Unknown difficulty level {0}, using normal", level);
            level = "normal";
        }

        foreach (DifficultySetting setting in Enum.GetValues(typeof(DifficultySetting))) {
            difficultyLevels[setting] = level;
        }

        CalculateDifficulties(true);
    }

    /// <summary>
    /// Without force, the map is built only when it is null; a missing key forces a full rebuild,
    /// which also fills absent levels.
    /// </summary>
    public float GetDifficultyMultiplier(DifficultySetting setting) {
        CalculateDifficulties();
        if (!multipliers.ContainsKey(setting)) {
            CalculateDifficulties(true);
        }

        return multipliers[setting];
    }

    public void SetDifficulty(DifficultySetting setting, string level) {
        difficultyLevels[setting] = level;
        CalculateDifficulties(true);
    }

    public string GetDifficultyLevel(DifficultySetting setting) {
        return difficultyLevels[setting];
    }

    private void CalculateDifficulties(bool force = false) {
        if (force || multipliers == null) {
            multipliers = new Dictionary<DifficultySetting, float>();
            foreach (DifficultySetting setting in Enum.GetValues(typeof(DifficultySetting))) {
                // A setting without a level takes the most common level present, and filled
                // entries join later counts.
                if (!difficultyLevels.ContainsKey(setting)) {
                    difficultyLevels[setting] = GetCommonDifficulty();
                }

                multipliers[setting] = GetDifficultySetting(difficultyLevels[setting],
                    ConfigConstants.DifficultySettingIds[setting]);
            }
        }
    }

    private float GetDifficultySetting(string level, string difficultySetting) {
        // Invariant culture makes a value such as 1.5 parse the same under any locale.
        return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.Difficulty + "." + level + "." + difficultySetting), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Example: hard, hard, easy gives hard. A level replaces the leader only when its count
    /// becomes strictly greater, so on a tie the first to reach that count stays. An empty
    /// dictionary gives null.
    /// </summary>
    private string GetCommonDifficulty() {
        Dictionary<string, int> counting = new Dictionary<string, int>();
        string commonLevel = null;
        foreach (var level in difficultyLevels.Values) {
            if (!counting.ContainsKey(level)) {
                counting[level] = 0;
            }
            counting[level] += 1;
            if (string.IsNullOrEmpty(commonLevel) || counting[commonLevel] < counting[level]) {
                commonLevel = level;
            }
        }

        return commonLevel;
    }
}

/*
 * Turns a difficulty number into enemy groups, each a list of enemy type ids. The difficulty comes
 * from the distance to the first tile of the first "base" world object for scavenging, from game
 * time for random attacks, and from game time, survivor count and config ranges for rescues. Each
 * config-backed property re-reads the general config on every access, and the rescue ones draw a
 * fresh random value from their range each time. GetEnemiesForDifficulty splits the total evenly
 * over a group count taken from config thresholds and fills each group with random types until its
 * share is spent.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// creates enemy attackers groups
public static class EnemyGenerator {

    private static float DefenseBaseDifficulty {
        get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.DefenseBaseDifficulty)); }
    }

    private static Dictionary<string, float> DefenseDivisors {
        get {
            return ConfigUtils.ParseDictionary<float>(ConfigUtils.GeneralConfig
                .GetConfig(ConfigConstants.DefenseDifficulty), ConfigConstants.DefenseDifficultyDivisors);
        }
    }

    
    
    private static Dictionary<string, float> MissionMultipliers {
        get {
            return ConfigUtils.ParseDictionary<float>(ConfigUtils.GeneralConfig
                .GetConfig(ConfigConstants.MissionDifficulty), ConfigConstants.MissionDifficultyDistanceMultiplier);
        }
    }

    private static float RescueDefenseMultiplier {
        get { return ConfigUtils.GetRandomFromRangeFloat(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.RescueDifficultyDefenseMultiplier)); }
    }

    private static float RescueSurvivorMultiplier {
        get { return ConfigUtils.GetRandomFromRangeFloat(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.RescueDifficultySurvivorMultiplier)); }
    }
    private static float RescueBaseDifficulty {
        get {
            return ConfigUtils.GetRandomFromRangeFloat(ConfigUtils
                .GeneralConfig.GetValue(ConfigConstants.RescueDifficultyBaseDifficulty));
        }
    }
        
    private static float RescueMinimumDifficulty {
        get { return ConfigUtils.GetRandomFromRangeFloat(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.RescueDifficultyMinimumDifficulty)); }
    }

    private static float MissionBaseDifficulty {
        get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.MissionBaseDifficulty)); }
    }

    private static Dictionary<string, int> DifficultyGroupNumbers {
        get {
            return ConfigUtils.ParseDictionary<int>(ConfigUtils.GeneralConfig
                .GetConfig(ConfigConstants.EnemyDifficulty), ConfigConstants.EnemyDifficultyGroupcount);
        }
    }
        
    public static float GetScavengeDifficultyForMapPosition(MapPosition position) {
        var distance = Utils.GetDistanceMultiplied(position,
            GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType("base")[0].TilePositions.First(), 141);
        float distanceDif = ConfigUtils.GetGrowingValue(MissionMultipliers, distance, 1);
        return MissionBaseDifficulty + distanceDif;
    }
    
    public static List<IEnumerable<string>> GetEnemiesForScavenge(MapPosition position) {
        return GetEnemiesForDifficulty(GetScavengeDifficultyForMapPosition(position));
    }
    
    public static List<IEnumerable<string>> GetEnemiesForRescue(MapPosition position) {
        var count = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).Count();
        // Each Rescue property draws its own random value, so the sum can differ between calls
        // even at the same time and survivor count.
        float diff = GetTimeDifficulty(GameManager.Instance.TimeManager.GameTime) * RescueDefenseMultiplier;
        diff += RescueSurvivorMultiplier * count;
        diff += RescueBaseDifficulty;
        // The minimum is a floor applied after the three terms are added.
        diff = Mathf.Max(diff, RescueMinimumDifficulty);
        return GetEnemiesForDifficulty(diff);
    }

    public static List<IEnumerable<string>> GetEnemiesForRandom(MapPosition position) {
        float diff = GetTimeDifficulty(GameManager.Instance.TimeManager.GameTime) * 1.15f;
        return GetEnemiesForDifficulty(diff);
    }

    /// <summary>
    /// A negative time means the current game time. Time is counted in minutes, as the debug loop
    /// passes i * 24 * 60 for day i.
    /// </summary>
    public static float GetTimeDifficulty(float time = -1) {
        if (time < 0) {
            time = GameManager.Instance.TimeManager.GameTime;
        }
        var timeDif = ConfigUtils.GetGrowingValue(DefenseDivisors, time, ConfigUtils.DifficultyDefenseGrowth, false);
        return timeDif + DefenseBaseDifficulty;
    }
    
    public static List<IEnumerable<string>> GetEnemiesForDifficulty(float difficulty, int maxTypes = 8) {
        var takenEnemyTypes = new HashSet<EnemyType>();
        
        Debug.Log("Difficulty: " + difficulty);
        // Lazy query: each enumeration, including the one made for every group, looks the types up
        // again.
        var enemyDifficulties = EnemyType.AllTypes.Select(x => EntityTypeGetter<EnemyType>.GetEntityType(x));
        float minEnemyDifficultyVal = float.MaxValue;
        foreach (EnemyType enemyType in enemyDifficulties) {
            minEnemyDifficultyVal = Mathf.Min(minEnemyDifficultyVal, enemyType.DifficultyValue);
        }

        // Raising the total to the cheapest type's value lets that type pass the DifficultyValue
        // test in the candidate filter.
        if (difficulty < minEnemyDifficultyVal) {
            Debug.Log("Adjusting to minimum difficulty: " + minEnemyDifficultyVal);
            difficulty = minEnemyDifficultyVal;
        }
        
        int groupCount = GetEnemyGroupCount(difficulty);

        // Example: difficulty 30 with 3 groups gives each group a budget of 10.
        float groupDifficulty = difficulty / groupCount;

        var result = new List<IEnumerable<string>>();
        for (int i = 0; i < groupCount; i++) {
            // takenEnemyTypes is shared across the groups, so the maxTypes cap applies to the
            // whole attack, not to each group.
            result.Add(GetEnemyGroup(difficulty, groupDifficulty, enemyDifficulties, minEnemyDifficultyVal, takenEnemyTypes, maxTypes));
        }

        return result;
    }

    /// <summary>
    /// Keys are parsed as whole numbers and sorted; the result is the value of the largest
    /// threshold strictly below the difficulty, or 1 when none is. With {10: 2, 20: 3}, difficulty
    /// 10 gives 1, 15 gives 2 and 25 gives 3. Two keys that parse to the same number make Add
    /// throw.
    /// </summary>
    private static int GetEnemyGroupCount(float difficulty) {
        var sortedDifficulties = new SortedDictionary<float, int>();
        foreach (var difficultyConfig in DifficultyGroupNumbers) {
            sortedDifficulties.Add(long.Parse(difficultyConfig.Key), difficultyConfig.Value);
        }
        
        int groups = 1;
        foreach (var difficultyConfig in sortedDifficulties) {
            if (difficulty <= difficultyConfig.Key) {
                break;
            }
            groups = difficultyConfig.Value;
        }

        return groups;
    }

    /// <summary>
    /// Keeps picking until the budget is spent, so the last pick may overshoot: a budget of 10 with
    /// picks of 4, 4 and 4 ends at -2 with three enemies. Once chosenTypes holds maxTypes entries,
    /// picks come only from types already used.
    /// </summary>
    private static List<string> GetEnemyGroup(float totalDifficulty, float groupDifficulty, IEnumerable<EnemyType> enemyTypes, float minEnemyDifficultyVal, HashSet<EnemyType> chosenTypes, int maxTypes) {
        Debug.Log("Group difficulty: " + groupDifficulty);
        
        var result = new List<string>();
        while (groupDifficulty > 0) {
            var types = chosenTypes.Count < maxTypes ? enemyTypes : chosenTypes;
            
            var enemyType = GetRandomEnemyOfDifficulty(totalDifficulty, groupDifficulty, types);
            chosenTypes.Add(enemyType);
            result.Add(enemyType.Id);
            groupDifficulty -= enemyType.DifficultyValue;
            Debug.LogFormat("Chosen enemy {0}; difficulty: {1}; remaining: {2}", enemyType.Id, enemyType.DifficultyValue, groupDifficulty);
        }
        
        Debug.Log("Group result: " + string.Join(",", result.ToArray()));
        return result;
    }

    /// <summary>
    /// Candidates are filtered against the total attack difficulty, not the remaining group budget,
    /// so one pick can exceed that budget. At least one type must pass the filter; the int overload
    /// of Random.Range excludes its upper bound.
    /// </summary>
    private static EnemyType GetRandomEnemyOfDifficulty(float totalDifficulty, float difficulty, IEnumerable<EnemyType> enemyTypes) {
        var options = enemyTypes.Where(x => x.DifficultyValue <= totalDifficulty &&
                                            x.MinDifficulty <= totalDifficulty &&
                                            x.MaxDifficulty >= totalDifficulty).ToArray();

        return options[Random.Range(0, options.Length)];
    }

    /// <summary>
    /// Logs the scavenge difficulty for offsets 0 to 29 on each axis from the base, skipping the
    /// base tile and out-of-bounds tiles, then the time difficulty for days 1 to 30.
    /// </summary>
    private static void DebugDifficulties() {
        var basePosition = GameState.Instance.regions.WorldRegion.objects.GetObjectsOfType("base")[0].TilePositions.First();
        for (int i = 0; i < 30; i++) {
            for (int j = 0; j < 30; j++) {
                var tilePosition = MapPosition.Position(basePosition.x + i, basePosition.y + j);
                     
                if (!GameState.Instance.regions.WorldRegion.IsInBounds(tilePosition)) {
                    continue;
                }
                
                if (i == 0 && j == 0) {
                    continue;
                }
                    
                Debug.LogFormat("Difficulty for distance {0},{1}: {2}", i, j, GetScavengeDifficultyForMapPosition(tilePosition));
            }                
        }
        for (int i = 1; i <= 30; ++i) {
            Debug.LogFormat("Difficulty after {0} days: {1}", i, GetTimeDifficulty(i * 24 * 60));
        }
    }
}

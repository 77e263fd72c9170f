/*
 * Tracks an awareness value that rises over time, faster with more survivors, and uses it to
 * decide on the twelfth game hours whether to schedule an attack. Simulate must be called with
 * elapsed time. It refreshes the growth rate at irregular real-time intervals and adds rate times
 * time through a setter that clamps the value and raises the change event. Hour events drive
 * DoesSpawnAttack, whose chance grows with both awareness and time since lastAttack. Only
 * awareness and lastAttack are saved, so OnGameLoaded re-adds the event subscriptions after a
 * load.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AwarenessManager
{
    private float awareness;

    private float lastAttack;

    [System.NonSerialized]
    public Action onAwarenessChanged;

    [System.NonSerialized]
    public Action<float> onAwarenessGrowthChanged;

    [System.NonSerialized]
    private float nextCalc;
    [System.NonSerialized]
    private float awarenessRate;

    public AwarenessManager(float lastAttack = 0)
    {
        awareness = 0;
        this.lastAttack = lastAttack;
        EventDispatch.onHourChanged += OnHourChanged;
        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;
    }

    public float AwarenessLevelNormalized
    {
        get { return Awareness / AwarenessMaxValue; }
    }

    public float AwarenessGrowthNormalizedPercent
    {
        get { return awarenessRate / AwarenessMaxValue * 100; }
    }

    private float Awareness
    {
        get { return awareness; }
        set
        {
            // Clamped to 0..AwarenessMaxValue. The maximum is read from config again and scaled by
            // the difficulty multiplier on every access.
            awareness = Mathf.Clamp(value, 0, AwarenessMaxValue);

            if (onAwarenessChanged != null)
                onAwarenessChanged.Invoke();

            // This check runs on every set, including each Simulate call, while the normalized
            // level is above 0.2.
            if (AwarenessLevelNormalized > 0.2f)
                GameState.Instance.tutorialManager.ShowHelpIfUnseen(ConfigConstants.HelpIdAwareness);
        }
    }

    private static float AwarenessMinAttackSeparation { get
        { return
            float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessMinAttackSeparation)) 
            * GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.TimeBetweenAttacks);
        } }

    private static float AwarenessTimeChanceDivisor { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessTimeChanceDivisor)); } }
    private static float AwarenessTimeChanceFactor { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessTimeChanceFactor)); } }
    private static float AwarenessChanceFactor { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessChanceFactor)); } }
    private static float AwarenessMaxValue { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessMaxValue)) * GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.TimeBetweenAttacks); } }
    private static float AwarenessGrowthBase { get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.AwarenessGrowthBase)); } }

    public void AddAwarenessPercent(float awarenessChange)
    {
        // Counts as a percent of the current maximum: with a maximum of 1000, adding 5 raises
        // awareness by 50.
        Awareness += awarenessChange * AwarenessMaxValue / 100f;
    }

    public void AddAwareness(float awarenessChange)
    {
        Awareness += awarenessChange;
    }

    public void ResetAwareness()
    {
        Awareness = 0;
    }

    public void Simulate(float timePassed)
    {
        if(GameManager.Instance.TimeManager.RealTimeWithoutPause >= nextCalc)
        {
            // The rate is refreshed after a random 0.7 to 1.3 units of unpaused real time rather
            // than on every call.
            nextCalc = GameManager.Instance.TimeManager.RealTimeWithoutPause + UnityEngine.Random.Range(0.7f, 1.3f);
            awarenessRate = GetAwarenessGrowthRate();

            if (onAwarenessGrowthChanged != null)
                onAwarenessGrowthChanged(AwarenessGrowthNormalizedPercent);
        }

        Awareness += awarenessRate * timePassed;
    }

    public void OnGameLoaded()
    {
        EventDispatch.onHourChanged += OnHourChanged;
        // The same subscriptions as the constructor, for an instance restored from a save.
        // CleanupBeforeLoad removes them so an old instance stops getting hour events.
        EventDispatch.onCleanupBeforeLoad += CleanupBeforeLoad;

        Debug.Log("Last attack: " + lastAttack);
        Debug.Log("Now: " + GameManager.Instance.TimeManager.GameTime);
    }

    private void CleanupBeforeLoad()
    {
        EventDispatch.onHourChanged -= OnHourChanged;
        EventDispatch.onCleanupBeforeLoad -= CleanupBeforeLoad;
    }

    private void OnHourChanged(long hour)
    {
        // For example, hours 12, 24 and 36 roll for an attack, while hour 13 never does.
        if(hour % 12 == 0 && DoesSpawnAttack())
        {
            float delay = UnityEngine.Random.Range(0f, 720f);
            GameState.Instance.orchestrator.SpawnDefenseSpawner().eventData["delay"] = delay;
            // lastAttack is set to when the delayed attack is due. Time since it stays negative
            // until then, so the minimum separation counts from the attack, not from scheduling.
            lastAttack = GameManager.Instance.TimeManager.GameTime + delay;
        }
    }

    private bool DoesSpawnAttack()
    {
        Debug.Log("Awareness: " + AwarenessLevelNormalized);
        float timeSinceLastAttack = GameManager.Instance.TimeManager.GameTime - lastAttack;

        if(timeSinceLastAttack < AwarenessMinAttackSeparation)
            return false;

        float awarenessFactor = AwarenessLevelNormalized;
        // The time share starts at zero once the minimum separation has passed and grows linearly
        // after that.
        float timeFactor = (timeSinceLastAttack - AwarenessMinAttackSeparation)/AwarenessTimeChanceDivisor;

        // For example, a level of 0.5 with factor 0.4 gives 0.2. Being 100 time units past the
        // separation, with divisor 1000 and factor 0.3, adds 0.03, for a chance of 0.23. A chance
        // of 1 or more always spawns, since Random.value never exceeds 1.
        float chance = awarenessFactor * AwarenessChanceFactor + timeFactor * AwarenessTimeChanceFactor;
        Debug.LogFormat("Awareness: {0}; LastAttack: {5}; Now: {6}; TimeSinceLastAttack: {1};\nChanceFromAwareness: {2}\nChanceFromLastAttack: {3}\nChance: {4}", 
            AwarenessLevelNormalized, 
            timeSinceLastAttack, 
            awarenessFactor, 
            timeFactor, 
            chance,
            lastAttack,
            GameManager.Instance.TimeManager.GameTime);

        bool result = UnityEngine.Random.value <= chance;
        Utils.DebugTime("Result: " + result);
        return result;
    }

    private float GetAwarenessGrowthRate()
    {
        // The base is multiplied by itself once per survivor, giving base to the power of
        // survivors plus one. For example, base 1.1 with 2 survivors gives about 1.331 before the
        // effect and difficulty multipliers.
        float result = AwarenessGrowthBase;

        // Exponential rise of awareness with survivors
        for (int i = 0, count = Utils.SurvivorCount; i < count; i++)
        {
            result *= AwarenessGrowthBase;
        }

        result *= GameState.Instance.effectManager.GetMultiplier(ConfigConstants.PropertyAwarenessChange);
        result *= GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.AwarenessGrowth);

        return result;
    }
}

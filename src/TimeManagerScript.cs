/*
 * Keeps the in-game clock and sets the global game speed. Speeds come from SpeedToggle buttons
 * whose values are written to Time.timeScale, clamped by MaxSpeed; pause and unpause transitions
 * raise onPause, onUnpause and onPlayerUnpause. Advance adds time to GameTime and fires day and
 * hour events when a boundary is crossed, while Update accumulates real unpaused time for a
 * shader. Static helpers expose frame deltas scaled by configured time factors.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class TimeManagerScript : MonoBehaviour
{
    [SerializeField]
    private Text dayDisplay;
    [SerializeField]
    private Text timeDisplay;
    [SerializeField]
    private ToggleGroup speedToggleGroup;
    [SerializeField]
    private SpeedToggle[] speedButtons;

    public int _maxSpeed = 8;

    public static float WalkSpeedMultiplier
    {
        get
        {
            return GameManager.Instance.IsCombatMode ? ConfigUtils.TimeFactorCombatWalkAdjust : ConfigUtils.TimeFactorSimulationWalkAdjust;
        }
    }

    public static float SimulationTimeFactor { get { return ConfigUtils.TimeFactorSimulation; } }

    public static float CombatTimeFactor { get { return ConfigUtils.TimeFactorCombat; } }

    /// <summary>
    /// Time.deltaTime already includes Time.timeScale, so these factors multiply on top of the
    /// chosen game speed.
    /// </summary>
    public static float SimulationDeltaTime { get { return UnityEngine.Time.deltaTime * SimulationTimeFactor; } }

    public static float CombatDeltaTime { get { return UnityEngine.Time.deltaTime * CombatTimeFactor; } }

    public static float AnimationDeltaTime { get { return UnityEngine.Time.deltaTime; } }

    public static float UnscaledDeltaTime { get { return UnityEngine.Time.unscaledDeltaTime; } }

    /// <summary>
    /// The empty default handlers let these events be invoked without a null check.
    /// </summary>
    public event Action onPlayerUnpause = () => { };

    public event Action onPause = () => { };

    public event Action onUnpause = () => { };

    /// <summary>
    /// Holds the speed in effect before the last pause; Unpause restores it, or 1 while it is still
    /// 0.
    /// </summary>
    private float lastTimescale;

    private readonly float MinutesPerSecond = 1;

    public float GameTime { get; private set; }

    public float RealTimeWithoutPause { get; private set; }

    public bool IsPaused { get { return Time.timeScale == 0; } }

    public int MaxSpeed
    {
        get
        {
            return _maxSpeed;
        }
        // Toggles above the new limit are disabled; if one of them is the active speed,
        // PlayNormalSpeed runs first.
        set
        {
            _maxSpeed = value;
            // Disallow using buttons faster than MaxSpeed
            foreach (var speedButton in speedButtons)
            {
                if (speedButton.speed > _maxSpeed)
                {
                    if (speedButton.toggle.isOn)
                        PlayNormalSpeed();
                    speedButton.toggle.interactable = false;
                }
                else
                    speedButton.toggle.interactable = true;
            }
        }
    }

    void Start()
    {
        UpdateDisplay();
        UpdateSpeedDisplay();
        for (int i = 0; i < speedButtons.Length; i++)
        {
            var button = speedButtons[i];
            // button is declared inside the loop, so each listener captures its own toggle. Only
            // the switch-on event is handled, because the group also reports the toggle turning
            // off. Player clicks pass systemOriginated false, so they can raise onPlayerUnpause.
            button.toggle.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    SetSpeed(button, true, false);
                }
            });
        }
        RealTimeWithoutPause = 0;
    }

    void Update()
    {
        // Dividing by timeScale undoes the scaling in deltaTime: at speed 4, a scaled delta of
        // 0.08 adds 0.02 real seconds. Nothing is added while paused.
        RealTimeWithoutPause += Time.timeScale == 0 ? 0 : (Time.deltaTime / Time.timeScale);
        Shader.SetGlobalFloat("_NormalizedTime", RealTimeWithoutPause / 20f);
    }

    public void Reset()
    {
        GameTime = 0f;
        UpdateDisplay();
    }

    /// <summary>
    /// Days and hours are compared on whole-number times before and after the step, and GameTime is
    /// assigned last because both checks need the old value. A step crossing several days fires one
    /// event, with the final day. Achievement progress receives newDay - 1, the count of completed
    /// days.
    /// </summary>
    public void Advance(float deltaTime)
    {
        float newTime = GameTime + (deltaTime * MinutesPerSecond);

        long newDay = Utils.GetDay((long)newTime);
        long lastDay = Utils.GetDay((long)GameTime);
        if (lastDay != newDay)
        {
            EventDispatch.TriggerDayChanged(newDay);
            GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdSurvive1, newDay - 1);
            GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdSurvive2, newDay - 1);
            GameState.Instance.achievementsManager.DayPassed();

            // Each milestone is logged once, when that day is completed.
            if (newDay - 1 == 20)
                AnalyticsManager.Instance.LogDayComplete(20);
            else if (newDay - 1 == 5)
                AnalyticsManager.Instance.LogDayComplete(5);
            else if (newDay - 1 == 1)
                AnalyticsManager.Instance.LogDayComplete(1);
                
        }

        long newHour = Utils.GetHour((long)newTime);
        long lastHour = Utils.GetHour((long)GameTime);
        if (newHour != lastHour)
            EventDispatch.TriggerHourChanged(newHour);
        GameTime = newTime;
        UpdateDisplay();
    }

    /// <summary>
    /// Unlike Advance, this and Reset set the clock without day or hour events.
    /// </summary>
    public void SetTime(float time)
    {
        GameTime = time;
        UpdateDisplay();
    }

    public void TogglePause(bool systemOriginated = false)
    {
        if (Time.timeScale == 0)
            Unpause(systemOriginated);
        else
            Pause(systemOriginated);
    }

    /// <summary>
    /// Doubling 0 gives 0, so this leaves a paused game paused; a doubled speed with no matching
    /// toggle is logged and ignored.
    /// </summary>
    public void Faster(bool systemOriginated = false)
    {
        SetSpeed(Time.timeScale * 2, false, systemOriginated);
    }

    public void Slower(bool systemOriginated = false)
    {
        if (IsPaused)
        {
            return;
        }
        // The floor of 1 means Slower never pauses.
        SetSpeed(Mathf.Max(Time.timeScale / 2, 1), false, systemOriginated);
    }

    public void Pause(bool systemOriginated = false)
    {
        if (Time.timeScale == 0)
        {
            return;
        }
        SetSpeed(0, false, systemOriginated);
    }


    public void Unpause(bool systemOriginated = false)
    {
        if (Time.timeScale > 0)
        {
            return;
        }
        SetSpeed(Mathf.Max(1, lastTimescale), false, systemOriginated);
    }

    public void PlayNormalSpeed()
    {
        SetSpeed(1, false, true);
    }

    /// <summary>
    /// Return the frame's delta time ignoring the timeScale
    /// </summary>
    public static float GetRealDeltaTime()
    {
        return Time.unscaledDeltaTime; 
    }

    private void SetSpeed(float speed, bool fromButton, bool systemOriginated)
    {
        SpeedToggle matchingButton = GetPressedButton(speed);
        if (matchingButton == null)
            return;

        SetSpeed(matchingButton, fromButton, systemOriginated);
    }

    /// <summary>
    /// Selecting the current speed again does nothing. When the matched toggle is not yet on
    /// because the change came from code, UpdateSpeedDisplay switches it on. Its listener then
    /// calls back here and stops at the first check, since the speed already matches.
    /// </summary>
    private void SetSpeed(SpeedToggle matchingButton, bool fromButton, bool systemOriginated)
    {
        if (matchingButton.speed == Mathf.RoundToInt(Time.timeScale))
            return;

        var oldSpeed = Time.timeScale;

        Time.timeScale = Mathf.Clamp(matchingButton.speed, 0, MaxSpeed);

        if (oldSpeed == 0 && Time.timeScale > 0)
        {
            onUnpause();
            if (!systemOriginated)
                onPlayerUnpause();
        }

        if (oldSpeed > 0 && Time.timeScale == 0)
        {
            lastTimescale = oldSpeed;
            onPause();
        }

        if (!matchingButton.toggle.isOn)
            UpdateSpeedDisplay();
    }

    private void UpdateDisplay()
    {
        timeDisplay.text = Utils.GetTimeString((long)GameTime);
        // "00" pads the day to two digits, so day 3 shows as 03.
        dayDisplay.text = string.Format(TextConstants.DayLabel, Utils.GetDay((long)GameTime).ToString("00"));
    }

    private void UpdateSpeedDisplay()
    {
        GetPressedButton(Time.timeScale).toggle.isOn = true;
    }

    /// <summary>
    /// Rounds the requested speed and returns the first toggle with exactly that value, or null
    /// after logging.
    /// </summary>
    private SpeedToggle GetPressedButton(float speedFloat)
    {
        var targetSpeed = Mathf.RoundToInt(speedFloat);

        foreach (var speedToggle in speedButtons)
        {
            if (speedToggle.speed == targetSpeed)
                return speedToggle;
        }
        Debug.LogError("Speed: " + Time.timeScale + " is not supported");
        return null;
    }
}

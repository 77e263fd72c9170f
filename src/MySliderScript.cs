using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A value bar between a minimum and a maximum (health, energy, experience, awareness), optionally
/// draggable. The fill takes the first colour below colorChangeValue (a fraction of the bar) and the
/// second from there up; the text shows the value with valueFormat ({0} value, {1} maximum).
/// </summary>
public class MySliderScript : MonoBehaviour
{
    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Image fillImage;

    [SerializeField]
    private Text valueText;

    /// <summary>
    /// The fraction of the bar where the colour switches, e.g. 0.3 switches at 30 of 100.
    /// </summary>
    public float colorChangeValue = 0.5f;

    public string valueFormat = "{0}/{1}";

    /// <summary>
    /// Raised whenever the value changes, by the player or by setting Value.
    /// </summary>
    public event Action<float> onValueChanged;

    private float min;
    private float max = 1f;
    private Color[] colors;
    private float lowThreshold;
    private float highThreshold = 1f;
    private float value;
    // Set while this script moves the UI slider, so its change event is not taken as player input.
    private bool settingSlider;

    /// <summary>
    /// Kept between the thresholds (by default the minimum and maximum).
    /// </summary>
    public float Value
    {
        get { return value; }
        set
        {
            this.value = Mathf.Clamp(value, lowThreshold, highThreshold);
            RefreshDisplay();
            if (onValueChanged != null)
            {
                onValueChanged(this.value);
            }
        }
    }

    public bool Interactable
    {
        set { slider.interactable = value; }
    }

    public void Initialize(float min, float max, Color[] colors = null)
    {
        this.min = min;
        this.max = max;
        this.colors = colors;
        lowThreshold = min;
        highThreshold = max;
        value = Mathf.Clamp(value, min, max);
        slider.SetOnValueChanged(SliderMoved);
        RefreshDisplay();
    }

    /// <summary>
    /// Limits the values the bar can take to low..high within its range, e.g. from the current to the
    /// maximum health.
    /// </summary>
    public void SetThresholds(float low, float high)
    {
        lowThreshold = Mathf.Max(low, min);
        highThreshold = Mathf.Min(high, max);
        Value = value;
    }

    private void SliderMoved(float normalized)
    {
        if (settingSlider)
        {
            return;
        }
        Value = min + normalized * (max - min);
    }

    private float Normalized
    {
        get { return max > min ? (value - min) / (max - min) : 0f; }
    }

    private void RefreshDisplay()
    {
        settingSlider = true;
        slider.value = Normalized;
        settingSlider = false;

        if (colors != null && colors.Length > 0)
        {
            fillImage.color = colors.Length == 1 || Normalized < colorChangeValue ? colors[0] : colors[1];
        }
        if (valueText != null)
        {
            valueText.text = string.Format(valueFormat, Mathf.RoundToInt(value), Mathf.RoundToInt(max));
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour picker popup: hue, saturation and brightness sliders, with the saturation slider spanning
/// only minS..maxS. Each change is passed to onColorChanged; Close removes the popup.
/// </summary>
public class ColorSelectionScript : MonoBehaviour
{
    [SerializeField]
    private Slider hueSlider;

    [SerializeField]
    private Slider saturationSlider;

    [SerializeField]
    private Slider brightnessSlider;

    [SerializeField]
    private Image preview;

    [SerializeField]
    private Button closeButton;

    private Action<Color> onColorChanged;
    private float minS;
    private float maxS;
    private float alpha;

    /// <summary>
    /// Shows startColor without calling onColorChanged.
    /// </summary>
    public void Initialize(Action<Color> onColorChanged, Color startColor, float minS, float maxS)
    {
        this.onColorChanged = onColorChanged;
        this.minS = minS;
        this.maxS = maxS;
        alpha = startColor.a;

        // Listeners are cleared before the start values are set, so they do not report a change.
        hueSlider.SetOnValueChanged(null);
        saturationSlider.SetOnValueChanged(null);
        brightnessSlider.SetOnValueChanged(null);

        HsvColor hsv = HSVUtil.ConvertRgbToHsv(startColor);
        hueSlider.value = hsv.normalizedH;
        saturationSlider.value = maxS > minS ? (hsv.normalizedS - minS) / (maxS - minS) : 0f;
        brightnessSlider.value = hsv.normalizedV;
        preview.color = startColor;

        hueSlider.SetOnValueChanged(SliderChanged);
        saturationSlider.SetOnValueChanged(SliderChanged);
        brightnessSlider.SetOnValueChanged(SliderChanged);
        closeButton.SetOnClick(Close);
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    private void SliderChanged(float unused)
    {
        float saturation = minS + saturationSlider.value * (maxS - minS);
        Color color = new HSBColor(hueSlider.value, saturation, brightnessSlider.value, alpha);
        preview.color = color;
        onColorChanged(color);
    }
}

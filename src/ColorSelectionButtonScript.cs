using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A colour swatch for one survivor colour; clicking it opens the customization panel's colour
/// picker, limited to saturations minS..maxS, and every colour picked there is shown and passed on.
/// </summary>
public class ColorSelectionButtonScript : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private Image swatch;

    public float minS = 0f;
    public float maxS = 1f;

    private Color color;
    private Action<Color> onChanged;
    private SurvivorCustomizationPanelScript panel;

    /// <summary>
    /// Shows startColor without calling onChanged.
    /// </summary>
    public void Initialize(Color startColor, Action<Color> onChanged, SurvivorCustomizationPanelScript panel)
    {
        color = startColor;
        this.onChanged = onChanged;
        this.panel = panel;
        swatch.color = color;
        button.SetOnClick(OpenSelection);
    }

    private void OpenSelection()
    {
        // minS and maxS are read here, so limits set after Initialize apply.
        panel.OpenColorSelection(ColorPicked, color, minS, maxS);
    }

    private void ColorPicked(Color newColor)
    {
        color = newColor;
        swatch.color = color;
        onChanged(color);
    }
}

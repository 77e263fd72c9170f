using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A left/right choice among options for one setting. The setting's name and tooltip are the
/// TextFromKey and TextTooltipOnHover on its children; the chosen option's label shows between the
/// arrows, which are disabled at the ends of the list.
/// </summary>
public class SettingsSelectionScript : MonoBehaviour
{
    [SerializeField]
    private Button previousButton;

    [SerializeField]
    private Button nextButton;

    [SerializeField]
    private Text valueLabel;

    private string[] options;
    private string[] labels;
    private int index;
    private Action<string> onChange;

    /// <summary>
    /// Shows selected (the first option when it is not among them) without calling onChange; onChange
    /// gets the option chosen by each later step.
    /// </summary>
    public void Initialize(string[] options, string[] labels, string selected, Action<string> onChange)
    {
        this.options = options;
        this.labels = labels;
        this.onChange = onChange;
        index = Mathf.Max(0, Array.IndexOf(options, selected));

        previousButton.SetOnClick(() => Step(-1));
        nextButton.SetOnClick(() => Step(1));
        RefreshDisplay();
    }

    private void Step(int direction)
    {
        int newIndex = Mathf.Clamp(index + direction, 0, options.Length - 1);
        if (newIndex == index)
        {
            return;
        }
        index = newIndex;
        RefreshDisplay();
        onChange(options[index]);
    }

    private void RefreshDisplay()
    {
        valueLabel.text = options.Length > 0 ? labels[index] : string.Empty;
        previousButton.interactable = index > 0;
        nextButton.interactable = index < options.Length - 1;
    }
}

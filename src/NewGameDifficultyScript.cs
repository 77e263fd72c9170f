/*
 * Wraps one toggle of the difficulty picker. It forwards value changes to an optional callback and
 * tints its image white when on or a configured color when off, and the label copies the image's
 * alpha.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NewGameDifficultyScript : MonoBehaviour
{
	[SerializeField]
	private Toggle toggle;
	[SerializeField]
	private Image image;
	[SerializeField]
	private Text label;

	public Action<bool> onValueChanged;

	public bool Selected
	{
		get
		{
			return toggle.isOn;
		}
		set
		{
			toggle.isOn = value;
		}
	}

	private Color UnselectedDifficultyColor
	{
		get
		{
			return ConfigUtils.ParseColor(ConfigUtils.DisplayMetadata.GetValue(ConfigConstants.MetadataColorNewGameUnselectedDifficulty));
		}
	}

	private Color SelectedDifficultyColor
	{
		get
		{
			return Color.white;
		}
	}

	private void OnEnable()
	{
		// Listeners are reset on each enable so that repeated enables do not stack ValueChanged
		// calls.
		toggle.onValueChanged.RemoveAllListeners();
		toggle.onValueChanged.AddListener(ValueChanged);
		UpdateDisplay();
	}

	private void ValueChanged(bool val)
	{
		if (onValueChanged != null)
		{
			onValueChanged.Invoke(val);
		}

		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		image.color = toggle.isOn ? SelectedDifficultyColor : UnselectedDifficultyColor;
		// Only the alpha is copied, so the label fades with the unselected color while keeping its
		// own hue.
		label.color = new Color(label.color.r, label.color.g, label.color.b, image.color.a);
	}
}

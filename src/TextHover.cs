/*
 * Tooltip box shown and hidden by alpha only. Hide makes the background and text fully
 * transparent, and Show makes both opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextHover : MonoBehaviour
{
	[SerializeField]
	private Text hoverText;

	[SerializeField]
	private Image hoverBg;

	public void Initialize(string text)
	{
		// Turns literal backslash-n sequences into real line breaks.
		hoverText.text = text.Replace("\\n", "\n");
	}

	public void Hide()
	{
		hoverBg.color = new Color(1f, 1f, 1f, 0f);
		hoverText.color = new Color(0f, 0f, 0f, 0f);
	}

	public void Show()
	{
		hoverBg.color = new Color(1f, 1f, 1f, 1f);
		hoverText.color = new Color(0f, 0f, 0f, 1f);
	}
}

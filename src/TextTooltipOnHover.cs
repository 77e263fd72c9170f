/*
 * Shows a text tooltip on a HoverPanel while the pointer is over this object. It uses the
 * localized text for textKey, or hoverText when the key is empty, or a value set through Text,
 * which wins until TextKey is set again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextTooltipOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    [SerializeField] private string hoverText;

    [SerializeField] private string textKey;

    [SerializeField] public HoverPanel hoverPanel;

	/// <summary>
	/// True while this component has a tooltip shown, so disabling clears the panel only in that
	/// case.
	/// </summary>
	private bool hoverActive;

	private string text;
	private bool textOverride;
	
	public string TextKey {
		get {
			return textKey;
		}
		
		set {
			textKey = value;
			textOverride = false;
			CalcText();
		}
	}
	
	public string Text {
		get {
			return text;
		}
		
		set {
			text = value;
			textOverride = true;
		}
	}

	private HoverPanel HoverPanel {
		get {
			// Without an assigned panel, the game manager's shared panel is used.
			return hoverPanel == null ? GameManager.Instance.HoverPanel : hoverPanel;
		}
	}
	
	protected virtual void OnDisable() {
		if(hoverActive) {
			HoverPanel.ClearHover();
			hoverActive = false;
		}
	}

	protected virtual void OnEnable() {
		CalcText();
	}

	public virtual void OnPointerEnter(PointerEventData eventData) {
		// An empty text shows nothing, and a Text value set while hovering appears only on the
		// next enter.
		if(!string.IsNullOrEmpty(text)) {
			HoverPanel.InitializeTextHover(text);
			hoverActive = true;
		}
	}
	
	public virtual void OnPointerExit(PointerEventData eventData) {
		HoverPanel.ClearHover();
		hoverActive = false;
	}

	private void CalcText() {
		if(textOverride) {
			return;
		}

		if(!string.IsNullOrEmpty(textKey)) {
			text = TextUtils.GetText(textKey);
		} else {
			text = hoverText;
		}
	}
}

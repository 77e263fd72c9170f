/*
 * Fills a UI Text from a localized key, or from defaultText when the key is empty, or from a value
 * set through Text, which wins until TextKey is set again. The text is recomputed on each enable
 * and on each key change.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextFromKey : MonoBehaviour {
	[SerializeField] private string defaultText;

    [SerializeField] private string textKey;

    [SerializeField] private Text textObj;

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
			return TextObj.text;
		}
		
		set {
			TextObj.text = value;
			textOverride = true;
		}
	}
	
	/// <summary>
	/// Falls back to the Text on this object when none is assigned, and caches it.
	/// </summary>
	private Text TextObj { 
		get {
			if(textObj == null) {
				textObj = GetComponent<Text>();
			}
			
			return textObj;
		}
	}

	
	protected virtual void OnEnable() {
		CalcText();
	}

	private void CalcText() {
		if(textOverride) {
			return;
		}

		if(!string.IsNullOrEmpty(textKey)) {
			TextObj.text = TextUtils.GetText(textKey);
		} else {
			TextObj.text = defaultText;
		}
	}
}

/*
 * Styles the Text or TextMesh on its object from the display metadata config, which supplies a
 * font name and colour per font type and a size offset per font name. The config tables are parsed
 * once on first use into static dictionaries shared by every instance, and loaded fonts are cached
 * per type in the same way. SetFontValues runs on Awake and again whenever SetFontType changes the
 * type. The size offset is always added to the size the component had the first time an offset was
 * applied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SetGuiFontScript : MonoBehaviour {
	public enum FontType {
		Default,
		DialogText,
		DialogTitle,
		Time,
		PropertyTitle,
		MapLegend,
		CharacterNames,
		Hover,
		TypeWriter,
		SlabTitle,
		SlabShortcut,
		HitChance,
		TextSlab,
		SelectedObjectInfoTitle,
		NumberOnly,
		PortraitTitle
	}

	[SerializeField] private FontType fontType;
	[SerializeField] private bool isTextMesh;
	[SerializeField] private bool overrideFont = true;
	[SerializeField] private bool overrideColor = true;
	[SerializeField] private bool overrideOutline = true;
	/// <summary>
	/// -1 means the base size has not been captured yet.
	/// </summary>
	private int baseTextFontSize = -1;
	private int baseMeshFontSize = -1;

	
	/// <summary>
	/// Loaded fonts per type, shared by all instances and never cleared.
	/// </summary>
	private static Dictionary<FontType, Font> fontsByType = new Dictionary<FontType, Font>();

	private static Dictionary<FontType, string> _fontNamesByType = null;
	private static Dictionary<string, int> _fontSizesByFont = null;
	private static Dictionary<FontType, Color> _colorByType = null;

	private static Dictionary<FontType, int> outlineByFontType = new Dictionary<FontType, int> {
	};

	public static string DefaultFontName {
		get {
			// Throws if the fonts table has no Default entry.
			return fontNamesByType[SetGuiFontScript.FontType.Default];
		}
	}

	private static Dictionary<string, int> fontSizesByFont {
		get {
			if(_fontSizesByFont == null) {
				ConfigEntity config = ConfigParser.GetInstance(ConfigConstants.ConfigFileDisplayMetadata).GetConfig("displaymetadata");

				// Keyed by font name, not font type, so types that share a font also share its
				// offset.
				_fontSizesByFont = ConfigUtils.ParseDictionary<int>(config, "fontsizes");
			}

			return _fontSizesByFont;
		}
	}
		
	private static Dictionary<FontType, Color> colorByFontType {
		get {
			if(_colorByType == null) {
				_colorByType = new Dictionary<FontType, Color>();

				ConfigEntity config = ConfigParser.GetInstance(ConfigConstants.ConfigFileDisplayMetadata).GetConfig("displaymetadata");
				Dictionary<string, string> values = ConfigUtils.ParseDictionary<string>(config, "textcolor");

				foreach(var pair in values) {
					// Every key in the textcolor table must be a FontType name, because Enum.Parse
					// throws otherwise.
					_colorByType[(FontType)Enum.Parse(typeof(FontType), pair.Key)] = ConfigUtils.ParseColor(pair.Value);
				}
			}

			return _colorByType;
		}
	}

	private static Dictionary<FontType, string> fontNamesByType {
		get {
			if(_fontNamesByType == null) {
				_fontNamesByType = new Dictionary<FontType, string>();

				ConfigEntity config = ConfigParser.GetInstance(ConfigConstants.ConfigFileDisplayMetadata).GetConfig("displaymetadata");
				Dictionary<string, string> values = ConfigUtils.ParseDictionary<string>(config, "fonts");

				foreach(var pair in values) {
					_fontNamesByType[(FontType)Enum.Parse(typeof(FontType), pair.Key)] = pair.Value;
				}
			}

			return _fontNamesByType;
		}
	}

	void Awake() {
		SetFontValues();
	}

	public void SetFontType(FontType newType) {
		fontType = newType;

		SetFontValues();
	}

	/// <summary>
	/// Applies everything from scratch on each call, but outline is added on top of the current
	/// component state rather than reset.
	/// </summary>
	private void SetFontValues() {
		// The TextMesh path always replaces the font and material and ignores the override flags.
		if(isTextMesh) {
			TextMesh mesh = GetComponent<TextMesh>();

			if(mesh != null) {
				string fontName = GetFontName(fontType);
				Font font = GetFont(fontType);
				mesh.font = font;

				// A TextMesh renders with its font's material, so the renderer material is swapped
				// along with the font.
				mesh.GetComponent<Renderer>().sharedMaterial = font.material;
				
				if(fontSizesByFont.ContainsKey(fontName)) {
					// Capturing the base once keeps offsets from stacking: with base 14, an offset
					// of 2 gives 16, and a later type whose font has offset -1 gives 13, not 15.
					if(baseMeshFontSize < 0) {
						baseMeshFontSize = mesh.fontSize;
					}
					mesh.fontSize = baseMeshFontSize + fontSizesByFont[fontName];
				}
			}
		} else {
			Text text = GetComponent<Text>();

			if(text != null) {
				if(overrideFont) {
					text.font = GetFont(fontType);
				}

				string fontName = GetFontName(fontType);
				if(fontSizesByFont.ContainsKey(fontName)) {
					if(baseTextFontSize < 0) {
						baseTextFontSize = text.fontSize;
					}
					text.fontSize = baseTextFontSize + fontSizesByFont[fontName];
				}

				if(overrideOutline && outlineByFontType.ContainsKey(fontType)) {
					// For a count n, this adds n Outline components at distances (1,-1) through
					// (n,-n).
					for(int i = 1; i <= outlineByFontType[fontType]; i++) {
						Outline outline = text.gameObject.AddComponent<Outline>();

						outline.effectDistance = new Vector2(i, -i);
					}
				}

				if(overrideColor && colorByFontType.ContainsKey(fontType)) {
					text.color = colorByFontType[fontType];
				}
			}
		}
	}

	private string GetFontName(FontType type) {
		// Types missing from the fonts table use the Default font name.
		return fontNamesByType.ContainsKey(type) ? fontNamesByType[type] : fontNamesByType[FontType.Default];
	}

	private Font GetFont(FontType type) {
		if(!fontsByType.ContainsKey(type)) {
			string fontName = fontNamesByType.ContainsKey(type) ? fontNamesByType[type] : fontNamesByType[FontType.Default];
			fontsByType[type] = ResourceLoader<Font>.GetLoader("Fonts").GetResource(fontName, false);
		}

		return fontsByType[type];
	}
}

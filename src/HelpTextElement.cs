using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A paragraph of a help page. Config keys: text, and optionally font (a name in Resources/Fonts,
/// default the GUI's default font), fontsize (default 16) and align (a TextAnchor name, default
/// UpperLeft).
/// </summary>
public class HelpTextElement : HelpBaseElement
{
    public const string DefaultPrefabName = "HelpTextElementPrefab";
    private const string DefaultFontSize = "16";
    private const string DefaultAlign = "UpperLeft";

    public string Text { get; private set; }

    public string Font { get; private set; }

    public int FontSize { get; private set; }

    public string Align { get; private set; }

    public HelpTextElement(ConfigEntity config)
        : base(config, DefaultPrefabName)
    {
        Text = config.GetValue("text");
        Font = config.GetValueOrDefault("font", null) ?? SetGuiFontScript.DefaultFontName;
        FontSize = int.Parse(config.GetValueOrDefault("fontsize", DefaultFontSize));
        Align = config.GetValueOrDefault("align", DefaultAlign);
    }

    /// <summary>
    /// A text in the default style, e.g. an entry of the help index.
    /// </summary>
    public HelpTextElement(string text, UnityAction link)
        : base(DefaultPrefabName, link)
    {
        Text = text;
        Font = SetGuiFontScript.DefaultFontName;
        FontSize = int.Parse(DefaultFontSize);
        Align = DefaultAlign;
    }
}

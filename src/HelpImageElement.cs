/// <summary>
/// A picture of a help page, animated when it has several sprites. Config keys: sprites (sprite
/// names, comma separated) and fps (frames per second, used only with several sprites; default 1).
/// </summary>
public class HelpImageElement : HelpBaseElement
{
    public const string DefaultPrefabName = "HelpImageElementPrefab";

    public string[] Sprites { get; private set; }

    public float UpdateFps { get; private set; }

    public HelpImageElement(ConfigEntity config)
        : base(config, DefaultPrefabName)
    {
        Sprites = config.GetValue("sprites").GetStringArray();
        UpdateFps = float.Parse(config.GetValueOrDefault("fps", "1"));
    }
}

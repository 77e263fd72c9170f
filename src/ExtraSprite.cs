/*
 * Reads an extra sprite's offset, sprite name, obscuring flag and relative z position from a
 * config entry. When a value is missing, it defaults to offset 0,0, obscuring true and z 1.
 */
using UnityEngine;

public class ExtraSprite {

    public Vector2 Position { get; protected set; }
    public string Sprite { get; protected set; }
    public bool IsObscuring { get; protected set; }
    public float RelativeZPosition { get; protected set; }

    public ExtraSprite(ConfigEntity config) {
        // The offset is written as "x,y" and parsed with the current culture. A part that is not a
        // number throws, and text without a comma leaves position[1] out of range.
        string[] position = config.GetValueOrDefault(ConfigConstants.PropertyPosition, "0,0").Split(',');
        this.Position = new Vector2(float.Parse(position[0]), float.Parse(position[1]));
        Sprite = config.GetValue(ConfigConstants.PropertySprite);
        IsObscuring = bool.Parse(config.GetValueOrDefault(ConfigConstants.PropertyObscuring, "true"));
        RelativeZPosition = float.Parse(config.GetValueOrDefault(ConfigConstants.PropertyZPosition, "1"));
    }
}

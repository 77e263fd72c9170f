using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class CommandButton : IIdentifiable
{
    public readonly string text;
    public readonly List<Sprite> spriteList;
    public readonly List<float> frameTimes;
    public readonly string imagePath;
    public readonly UnityAction action;
    public Material overrideMaterial;

    /// <summary>
    /// Buttons are active unless a caller replaces this.
    /// </summary>
    public Func<bool> activeFunc = () => { return true; };

    /// <summary>
    /// Base buttons return KeyId 0 unless named after a toolbar key ("Command" + name, e.g.
    /// KeyId.CommandWorld); subclasses override this to bind a key.
    /// </summary>
    public virtual KeyId Shortcut { get { return shortcut; } }

    private readonly KeyId shortcut;

    public CommandButton(Sprite[] animationSprites, string text, UnityAction action)
    {
        this.frameTimes = new List<float>();
        for (int i = 0; i < animationSprites.Length; i++)
        {
            // Every animation frame gets a fixed 0.1 seconds.
            frameTimes.Add(1 / 10f);
        }

        this.spriteList = new List<Sprite>(animationSprites);
        this.text = text;
        this.action = action;
    }

    /// <summary>
    /// A button drawn with the named sprite; the hover label may be null.
    /// </summary>
    public CommandButton(string spriteName, string hoverLabel, UnityAction action)
    {
        this.imagePath = spriteName;
        this.text = hoverLabel;
        this.action = action;
        Enum.TryParse("Command" + spriteName, out shortcut);
    }

    public string Id { get { return imagePath; } }

    public string SpriteName { get { return imagePath; } }

    public string HoverLabel { get { return text; } }

    public UnityAction Action { get { return action; } }

    /// <summary>
    /// This form fills only spriteList and leaves frameTimes null.
    /// </summary>
    public CommandButton(Sprite sprite, string text, UnityAction action)
    {
        spriteList = new List<Sprite>();
        spriteList.Add(sprite);
        this.text = text;
        this.action = action;
    }
}

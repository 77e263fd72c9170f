/*
 * Chooses a sprite name list for an entity from its configuration, optionally depending on numeric
 * attributes. The constructor reads either a single sprite value or a block of numbered
 * conditions, each pairing attribute requirements with a sprite. GetCurrentSprite then returns the
 * sprite of the first condition whose requirements all hold, or the default. Sprite values are
 * comma-separated lists and are returned as arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicSprite
{
  public string[] DefaultSprite { get { return defaultSprite; } }
  private string[] defaultSprite;

  private List<DynamicSpriteCondition> conditions = new List<DynamicSpriteCondition>();
  private HashSet<string> affectingAttributes = new HashSet<string>();
  /// <summary>
  /// Every attribute name that appears in any condition; it stays empty when the configuration has
  /// no dynamic block.
  /// </summary>
  public HashSet<string> AffectingAttributes { get { return affectingAttributes; } }

  public DynamicSprite(ConfigEntity configEntity, string defaultSpriteName)
  {
    if (!configEntity.HasChild(ConfigConstants.PropertyDynamicSprite))
    {
      defaultSprite = ConfigUtils.GetStringArray(configEntity.GetValueOrDefault(ConfigConstants.PropertySprite, defaultSpriteName));
      return;
    }

    var spriteEntity = configEntity.GetChild(ConfigConstants.PropertyDynamicSprite);

    // Entries are read from keys 1, 2, 3 and so on until the first missing number, so a gap ends
    // the list and any later entries are ignored. Their order sets matching priority.
    for (int i = 1; spriteEntity.HasChild(i.ToString()); ++i)
    {
      var entryEntity = spriteEntity.GetChild(i.ToString());
      var condition = new DynamicSpriteCondition(entryEntity.GetValue(ConfigConstants.PropertyRequirements),
        entryEntity.GetValue(ConfigConstants.PropertySprite));

      conditions.Add(condition);

      foreach (var requirement in condition.conditions)
        affectingAttributes.Add(requirement.Key);
    }

    // The dynamic block's default is split on commas in the same way as condition sprites.
    defaultSprite = spriteEntity.GetValue(ConfigConstants.KeywordDefault).Split(new[] { ',' });
  }

  /// <summary>
  /// Gets sprite referenced by current attributes.
  /// </summary>
  /// <param name="attributes"> Dictionary of attributes (name, value). </param>
  /// <returns> Sprite on first matching condition, default if none matches. </returns>
  public string[] GetCurrentSprite(Dictionary<string, float> attributes)
  {
    foreach (var condition in conditions)
    {
      if (condition.DoesMatch(attributes))
        return condition.Sprite.Split(new[] { ',' });
    }

    return defaultSprite;
  }

  public class DynamicSpriteCondition
  {
    public List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
    public string Sprite { get; private set; }

    public DynamicSpriteCondition(string requirements, string sprite)
    {
      // Requirements alternate a name and a condition separated by '~': 'a~x~b~y' gives the pairs
      // (a, x) and (b, y). An odd count logs an error, and the last unpaired part is dropped.
      var splits = requirements.Split(new char[] { '~' });
      if (splits.Length % 2 != 0)
        Debug.LogError("Incorrect requirements format (not multiple of 2): " + requirements);

      for (int i = 0; i + 1 < splits.Length; i += 2)
        conditions.Add(new KeyValuePair<string, string>(splits[i].Trim(), splits[i + 1].Trim()));

      Sprite = sprite;
    }

    public bool DoesMatch(Dictionary<string, float> attributes)
    {
      foreach (var condition in conditions)
      {
        // A missing attribute is checked as NaN rather than skipped, so the condition string
        // decides the outcome.
        var value = attributes.ContainsKey(condition.Key) ? attributes[condition.Key] : float.NaN;
        if (!ConfigUtils.CheckCondition(value, condition.Value))
          return false;
      }

      return true;
    }
  }
}

/*
 * Describes a named bar for info slab lists. The value and the maximum are functions that are read
 * on each call, so the display follows current numbers. Each instance takes a new id, and the
 * prefab is looked up every time it is read.
 */
using System;
using UnityEngine;

public class FloatWithMaxProperty : IIdentifiable, IInfoSlab
{
    public FloatWithMaxProperty(string name, Func<float> getValue, Func<float> getMax, Color[] colors)
    {
        Name = name;
        Id = GameManager.Instance.NextIdStateless.ToString();
        GetValue = getValue;
        GetMax = getMax;
        Colors = colors;
    }

    public string Id { get; private set; }

    public string Name { get; private set; }

    public Func<float> GetValue { get; private set; }

    public Func<float> GetMax { get; private set; }

    public Color[] Colors { get; private set; }

    public SlabBase Prefab
    {
        get { return ResourceLoader<FloatWithMaxPropertyScript>.GetLoader(StringConstants.PrefabsDir).GetResource("FloatWithMaxPrefab", false); }
    }
}

/*
 * Holds a clip name and a play interval read from a config entity. The interval defaults to "1"
 * when absent. AudioClip loads the clip through the "Audio" resource loader on each access.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffect
{
    public string clip;
    public float interval;

    public SoundEffect(ConfigEntity soundEntity)
    {
        clip = soundEntity.GetValue(ConfigConstants.PropertyClip);
        interval = float.Parse(soundEntity.GetValueOrDefault(ConfigConstants.PropertyInterval, "1"));
    }

    public AudioClip AudioClip
    {
        get { return ResourceLoader<AudioClip>.GetLoader("Audio").GetResource(clip, false); }
    }
}

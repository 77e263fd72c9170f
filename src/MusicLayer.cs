/*
 * Plays one audio layer whose volume eases toward targetVolume each frame in a coroutine that Play
 * starts and Stop halts, and Stop also sets the volume to zero. Mute follows the public muted
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicLayer : MonoBehaviour
{
    [SerializeField]
    protected AudioSource player;
    [SerializeField]
    public bool muted;
    [SerializeField]
    public float targetVolume;
    [SerializeField]
    protected float fadeTime = 1.0f;
    /// <summary>
    /// Seconds per unit of volume, set by SetClip as fadeTime over maxVolume; fadeTime 1 and
    /// maxVolume 0.5 give 2, so a full fade over 0 to 0.5 still takes one second.
    /// </summary>
    protected float normalizedFadeTime = 1.0f;

    public float Volume {
        get {
            return player.volume;
        }
        set {
            // Setting Volume jumps at once with no fade, because target and current volume are set
            // together.
            targetVolume = player.volume = value;
        }
    }

    void Update()
    {
        player.mute = muted;
    }

    public void Play()
    {
        if (player.isPlaying)
        {
            return;
        }
        player.Play();
        StartCoroutine(VolumeCoroutine());
    }

    public void Stop()
    {
        player.Stop();
        player.volume = targetVolume = 0.0f;
        StopAllCoroutines();
    }

    public void SetClip(AudioClip clip, float maxVolume)
    {
        this.player.clip = clip;
        normalizedFadeTime = fadeTime / maxVolume;
    }

    public void ToggleMusicEnabled()
    {
        this.player.enabled = !this.player.enabled;
    }

    virtual protected IEnumerator VolumeCoroutine()
    {
        while (true)
        {
            player.mute = muted;
            player.volume = Mathf.MoveTowards(player.volume, targetVolume, Time.unscaledDeltaTime / normalizedFadeTime);
            yield return null;
        }
    }
}

/*
 * Music layer whose volume fades down as usual but rises only by jumping straight to the target,
 * and only while playback time is inside one of the join windows, or at any time if none are set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JoiningMusicLayer : MusicLayer {
    [SerializeField]
    protected List<Vector2> joinTimes = new List<Vector2>();

    protected override IEnumerator VolumeCoroutine()
    {
        while (true)
        {
            player.mute = muted;
            if (targetVolume > player.volume)
            {
                if (CanJoin())
                {
                    player.volume = targetVolume;
                }
            }
            else
            {
                player.volume = Mathf.MoveTowards(player.volume, targetVolume, Time.unscaledDeltaTime / normalizedFadeTime);
            }
            yield return null;
        }
    }

    private bool CanJoin()
    {
        // A muted layer never joins, so its volume stays below the target until it is unmuted.
        if (muted)
        {
            return false;
        }
        if (joinTimes.Count == 0)
        {
            return true;
        }
        foreach(var timeRange in joinTimes)
        {
            // X = start, Y = end
            if (player.time >= timeRange.x && player.time <= timeRange.y)
            {
                return true;
            }
        }
        return false;
    }
}

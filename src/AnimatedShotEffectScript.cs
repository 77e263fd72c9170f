/*
 * Destroys its own game object once the accumulated animation time reaches the serialized play
 * time, which defaults to one second.
 */
using UnityEngine;

public class AnimatedShotEffectScript : MonoBehaviour
{
    [SerializeField]
    private float playTime = 1f;

    private float currentTime;

    public void Update()
    {
        currentTime += TimeManagerScript.AnimationDeltaTime;

        if (currentTime >= playTime)
        {
            Object.Destroy(gameObject);
        }
    }
}

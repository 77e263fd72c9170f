/*
 * Moves a projectile in a straight line from source to target, facing along the flight direction,
 * and calls Done when it arrives.
 */
using UnityEngine;
using System.Collections;

public class BulletScript : AttackAnimationScript
{
    [SerializeField]
    private float speed = 15f;

    public override void Initialize(Vector3 source, Vector3 target)
    {
        transform.position = source;
        transform.right = target - source;
        
        StartCoroutine(ShootAtTarget(target, speed)); 
    }

    /// <summary>
    /// The bullet counts as arrived when the squared distance is 0.01 or less, which is a distance
    /// of 0.1 units. The step is divided by Time.timeScale. While the game is paused (time scale
    /// zero) the loop only waits each frame, which also avoids dividing by zero.
    /// </summary>
    IEnumerator ShootAtTarget(Vector3 target, float speed)
    {
        while ((transform.position - target).sqrMagnitude > 0.01f)
        {
            if (Time.timeScale == 0f)
            {
                yield return null;
                continue; 
            }

            transform.position = Vector3.MoveTowards(transform.position, target, TimeManagerScript.AnimationDeltaTime * speed/Time.timeScale);
            
            yield return null;
        }
            
        Done();
    }
}

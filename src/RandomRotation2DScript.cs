/*
 * Gives the object a random z rotation between 0 and 360 degrees on Awake, keeping its x and y
 * angles.
 */
using UnityEngine;

public class RandomRotation2DScript : MonoBehaviour {
    private void Awake()
    {
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, Random.Range(0.0f, 360f));
    }
}

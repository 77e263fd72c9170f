/*
 * Writes the GameObject's name to the Unity log when it is destroyed.
 */
using UnityEngine;

public class LogOnDestroy : MonoBehaviour
{
    private void OnDestroy()
    {
        Debug.Log("Destroyed: " + name);
    }
}

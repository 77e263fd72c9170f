// Stands for an animation event in a prefab's clip (prefab content the scene table registers): the clip has no frames
// here, so once the clip's time has passed (scaled game time) the event's function is called on the object's scripts,
// as the engine would call it from the clip.
using System.Reflection;
using UnityEngine;

namespace Player
{
    public class AnimationClipEvent : MonoBehaviour
    {
        public string functionName;
        public float time;
        private float elapsed;

        private void Update()
        {
            elapsed += Time.deltaTime;
            if (elapsed < time)
            {
                return;
            }
            enabled = false;
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                MethodInfo function = script.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                if (function != null)
                {
                    function.Invoke(script, null);
                }
            }
        }
    }
}

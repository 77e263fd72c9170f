// Stands for where a scene places a script's own parts: the scene table can't make a script-typed part itself (other
// scripts' filled fields would find it), so once the scene's fields are filled, the named parts of the script move
// under this object.
using UnityEngine;

namespace Player
{
    public class PlacedParts : MonoBehaviour
    {
        public MonoBehaviour script;
        public string[] fields;

        private void Awake()
        {
            foreach (string field in fields)
            {
                ((Component)Scenes.Field(script, field).GetValue(script)).transform.SetParent(transform, false);
            }
        }
    }
}

// Stand-in for UnityEngine.GameObject: a named node holding components, a transform, a tag and an active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal RectTransform rectTransform;
        internal bool active = true;
        internal bool dontDestroyOnLoad;
        /// <summary>Stands for scene or prefab data (a scene root, a filled-in field, a placeholder prefab or a copy of one).</summary>
        internal bool isData;
        /// <summary>A placeholder prefab (an asset): not in the scene, its scripts get no messages.</summary>
        internal bool isAsset;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            objectName = name;
            rectTransform = new RectTransform();
            rectTransform.go = this;
            components.Add(rectTransform);
            Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return rectTransform; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                // Asked about a destroyed object this stub answers false, while Unity throws a
                // MissingReferenceException when a destroyed GameObject is used.
                if (isAsset || destroyed) return false;
                for (Transform t = rectTransform; t != null; t = t.parentTransform)
                    if (!t.go.active) return false;
                return true;
            }
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }

        /// <summary>
        /// This stub just compares the strings, while Unity reports an error when asked about a tag
        /// that is not defined.
        /// </summary>
        public bool CompareTag(string tag) { return _tag == tag; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (value)
            {
                active = true;
                if (activeInHierarchy) Engine.Activate(this);
            }
            else
            {
                bool wasActive = activeInHierarchy;
                if (wasActive) Engine.Deactivate(this);
                active = false;
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.FindGameObject(name);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Engine.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)Engine.GetComponent(this, typeof(T), true);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Engine.CollectComponents(this, typeof(T), result, false, true);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            // Scene data is looked up inactive too: the scripts set up closed panels, whose copied prefabs hold the component.
            List<T> result = new List<T>();
            Engine.CollectComponents(this, typeof(T), result, true, includeInactive || isData, true);
            if (result.Count > 0) return result[0];
            if (isData)
                return (T)(object)Engine.GetComponent(this, typeof(T), true);
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Engine.CollectComponents(this, typeof(T), result, true, includeInactive);
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = rectTransform; t != null; t = t.parentTransform)
            {
                if (!t.go.activeInHierarchy && !t.go.isAsset) continue;
                Component c = Engine.GetComponent(t.go, typeof(T), false);
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
    }
}

// Engine-internal: stands in for the scene and prefab data that would fill a script's serialized fields.
// When a script component is created, each field Unity would serialize (public or [SerializeField], not static,
// not [NonSerialized]) that is still null is filled as a wired scene would fill it:
//   component type -> an existing one in the loaded scene (not for a prefab, and not one made as another script's field;
//                     else in the object's own hierarchy), else a new child named
//                     after the field holding that component (engine component types such as Text, Image, Button,
//                     SpriteRenderer or Transform always get their own new child, an Image with a blank placeholder
//                     sprite; Camera, Canvas and EventSystem are looked up like script types);
//   GameObject     -> a new child named after the field;
//   a field named "...prefab" (a GameObject or component passed to Instantiate) -> a placeholder prefab, not in the scene,
//                     as Resources.Load gives;
//   asset type     -> a blank placeholder named after the field (Sprite, Texture2D, Material, AudioClip, Font, ...);
//   string -> ""; array of an asset type -> one blank placeholder; other arrays and List<> -> empty; [Serializable] plain class -> a new instance (its own fields filled the same way).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Filler
    {
        const int MaxDepth = 6;
        static int depth;

        internal static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>The serialized fields declared by the script's own (non-engine) classes.</summary>
        internal static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static void Fill(Component c)
        {
            if (IsEngineType(c.GetType())) return;
            if (depth >= MaxDepth) return;
            depth++;
            try
            {
                FillObject(c, c.GetType(), c.go);
            }
            finally { depth--; }
        }

        static void FillObject(object target, Type type, GameObject owner)
        {
            // Objects already held by the target's fields are not reused for another field, and several fields of one
            // type stand for distinct objects: each gets its own child.
            List<FieldInfo> fields = new List<FieldInfo>(ScriptFields(type));
            List<object> used = new List<object>();
            foreach (FieldInfo f in fields)
            {
                object current;
                try { current = f.GetValue(target); }
                catch { continue; }
                if (current is Object o ? (object)o != null : current != null) { used.Add(current); continue; }
                bool shared = fields.FindAll(g => g.FieldType == f.FieldType).Count > 1;
                object value = ValueFor(f.FieldType, FieldObjectName(f.Name), owner, shared ? null : used);
                if (value != null) { f.SetValue(target, value); used.Add(value); }
            }
        }

        static string FieldObjectName(string fieldName)
        {
            // Auto-property backing fields: <Name>k__BackingField
            if (fieldName.StartsWith("<"))
            {
                int end = fieldName.IndexOf('>');
                if (end > 1) return fieldName.Substring(1, end - 1);
            }
            return fieldName;
        }

        static object ValueFor(Type type, string name, GameObject owner, List<object> used = null)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray)
            {
                // An array of art (Sprite[], AudioClip[], ...) holds one blank placeholder: missing art is a placeholder.
                Type element = type.GetElementType();
                bool art = typeof(Object).IsAssignableFrom(element) && !typeof(Component).IsAssignableFrom(element) && element != typeof(GameObject);
                Array array = Array.CreateInstance(element, art ? 1 : 0);
                if (art) array.SetValue(ValueFor(element, name, owner), 0);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // A prefab field ("...Prefab", passed to Instantiate) references a prefab asset outside the scene.
            if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                return Resources.Prefab(type, name);
            if (type == typeof(GameObject)) return NewChild(owner, name).gameObject;
            if (typeof(Component).IsAssignableFrom(type)) return ComponentFor(type, name, owner, used);
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Placeholder(type, name);
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && !(type.Namespace ?? "").StartsWith("System")
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                if (depth >= MaxDepth) return null;
                object instance = Activator.CreateInstance(type, true);
                depth++;
                try { FillObject(instance, type, owner); }
                finally { depth--; }
                return instance;
            }
            return null;
        }

        static bool LookedUpInScene(Type type)
        {
            if (!IsEngineType(type)) return true;
            return type == typeof(Camera) || type.Name == "Canvas" || type.Name == "EventSystem";
        }

        static object ComponentFor(Type type, string name, GameObject owner, List<object> used)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                Transform t = NewChild(owner, name);
                if (type == typeof(RectTransform)) ((RectTransform)t).isRect = true;
                return t;
            }
            if (LookedUpInScene(type) && used != null)
            {
                // A prefab references nothing in the scene.
                // A component made as another script's field (a child named after that field) is that script's own part.
                if (!owner.isAsset) foreach (Object o in Engine.FindObjects(type)) if (!used.Contains(o) && !fieldParts.TryGetValue(o, out _)) return o;
                // The object's own children first, then the rest of its hierarchy.
                List<Component> own = new List<Component>();
                Engine.CollectComponents(owner, type, own, true, true, false);
                Engine.CollectComponents(owner.transform.root.go, type, own, true, true, false);
                foreach (Component c in own)
                    if (!used.Contains(c) && (owner.isAsset || !fieldParts.TryGetValue(c, out GameObject madeFor) || madeFor == owner)) return c;
            }
            Type concrete = Engine.ConcreteType(type, name);
            if (concrete == null || depth >= MaxDepth) return null;
            Transform child = NewChild(owner, name);
            Component part = Engine.AddComponent(child.go, concrete);
            if (part != null) fieldParts.AddOrUpdate(part, owner);
            // An image shows the art the prefab holds: missing art is a blank placeholder.
            if (part is UI.Image image) image.sprite = (Sprite)Resources.Placeholder(typeof(Sprite), name);
            return part;
        }

        // The components made for a script's field, with the object they were made for.
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Object, GameObject> fieldParts =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Object, GameObject>();

        static Transform NewChild(GameObject owner, string name)
        {
            if (owner.isAsset) Engine.assetDepth++;
            else Engine.dataDepth++;
            try
            {
                GameObject child = new GameObject(name);
                child.transform.SetParent(owner.transform, false);
                if (owner.transform is RectTransform rt && rt.isRect) child.rectTransform.isRect = true;
                return child.transform;
            }
            finally
            {
                if (owner.isAsset) Engine.assetDepth--;
                else Engine.dataDepth--;
            }
        }
    }
}

// Engine-internal: Object.Instantiate. Copies a GameObject with its children and components; field values are copied
// as Unity's serializer would (script fields: public or [SerializeField]; engine components: their state), and
// references to objects inside the copied hierarchy point at the copies. The copy is named "<name>(Clone)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                Object asset = original.ShallowCopy();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            Vector3 worldPos = source.transform.position;
            Quaternion worldRot = source.transform.rotation;
            Vector3 worldScale = source.transform.lossyScale;
            GameObject copy = CopyTree(source, null, map, pairs);
            copy.objectName = source.objectName + "(Clone)";
            copy.transform.localPos = position ?? worldPos;
            copy.transform.localRot = rotation.HasValue ? RotationMath.Normalize(rotation.Value) : worldRot;
            copy.transform.localScl = worldScale;

            foreach (var (from, to) in pairs)
            {
                if (from is Behaviour fb) ((Behaviour)to).enabledFlag = fb.enabledFlag;
                CopyFields(from, to, from.GetType(), map, 0);
            }

            copy.active = source.active;
            if (copy.activeInHierarchy) Engine.Activate(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(source.objectName);
            copy.isData = source.isData;
            copy.tag = source.tag;
            if (parent == null) copy.active = false; // no messages until the whole copy is made
            else
            {
                copy.active = source.active;
                copy.transform.SetParent(parent, false);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.rectTransform.CopyLayoutFrom(source.rectTransform);
            copy.transform.localPos = source.transform.localPos;
            copy.transform.localRot = source.transform.localRot;
            copy.transform.localScl = source.transform.localScl;
            foreach (Component c in source.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = Engine.Create(copy, c.GetType());
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (Transform child in source.transform.children.ToArray())
                if (!child.go.destroyed) CopyTree(child.go, copy.transform, map, pairs);
            return copy;
        }

        /// <summary>Copies the fields of one object to another of the same type, field by field up the class chain.</summary>
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                bool engine = Filler.IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && !Filler.IsSerialized(f)) continue;
                    object value = Copy(f.GetValue(from), map, depth, engine);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        /// <summary>The copy of a field value; Skip when the serializer would not copy it (the new object keeps its own value).</summary>
        static object Copy(object value, Dictionary<Object, Object> map, int depth, bool engine)
        {
            // A null value stays null here. Unity's serializer instead gives a null field of a
            // [Serializable] class type a fresh instance in the copy.
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (type.IsValueType) return value;
            if (value is Delegate) return Skip;
            if (type.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1) return engine ? value : Skip;
                Array result = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item = Copy(source.GetValue(i), map, depth, engine);
                    if (item != Skip) result.SetValue(item, i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object item = Copy(element, map, depth, engine);
                    if (item != Skip) result.Add(item);
                }
                return result;
            }
            if (engine || depth >= 7 || !type.IsDefined(typeof(SerializableAttribute), false) || (type.Namespace ?? "").StartsWith("System")) return Skip;
            object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, type, map, depth + 1);
            return clone;
        }
    }
}

// The stand-in engine's world: the live objects, component life cycle, destroys, scenes and the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        /// <summary>Live scene objects (not placeholder prefabs), in creation order (the order of the roots).</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>Live MonoBehaviours of scene objects, in creation order (the order messages are sent in).</summary>
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        internal static int messageDepth;
        internal static bool buildingScene;
        static List<Component> deferred = new List<Component>();
        /// <summary>While a loaded scene's fields are filled: the scripts made by the filling, woken after the builder's.</summary>
        static List<MonoBehaviour> filledIn;
        internal static int assetDepth;
        internal static int dataDepth;

        internal class SceneEntry
        {
            public string name;
            public Action build;
            public int buildIndex;
        }

        internal static readonly List<SceneEntry> sceneTable = new List<SceneEntry>();
        internal static SceneEntry activeScene;
        internal static string pendingScene;

        internal static bool quitRequested;
        internal static GameObject mouseOverObject;

        /// <summary>True while the scene builder itself (not a script it triggers) is running: messages wait until it ends.</summary>
        static bool Deferring { get { return buildingScene && messageDepth == 0; } }

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            Coroutines.Clear();
            Animator.playing.Clear();
            messageDepth = 0;
            buildingScene = false;
            deferred = new List<Component>();
            filledIn = null;
            assetDepth = 0;
            dataDepth = 0;
            sceneTable.Clear();
            activeScene = null;
            pendingScene = null;
            quitRequested = false;
            mouseOverObject = null;
        }

        // ---------------------------------------------------------------- objects

        internal static void Register(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                go.isData = true;
                return;
            }
            go.isData = dataDepth > 0 || Deferring;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed) yield return go;
        }

        /// <summary>Whether the object and its parents are active, ignoring whether it is a placeholder prefab.</summary>
        internal static bool ActiveChain(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentTransform)
                if (!t.go.active) return false;
            return true;
        }

        static bool IsUiType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems") return true;
                if (t.Namespace == "UnityEngine" && (t.Name == "Canvas" || t.Name == "CanvasGroup")) return true;
            }
            return false;
        }

        /// <summary>The concrete type to create for a requested component type (abstract ones and the engine's bases).</summary>
        /// <summary>(subclassByName: a concrete type too gives way to a subclass that the name hint names, as a prefab path does.)</summary>
        internal static Type ConcreteType(Type type, string nameHint, bool subclassByName = false)
        {
            if (type == typeof(Renderer)) return typeof(SpriteRenderer);
            if (type == typeof(Collider2D)) return typeof(BoxCollider2D);
            bool concrete = !type.IsAbstract && !type.IsInterface;
            if (concrete && !subclassByName) return type;
            List<Type> candidates = new List<Type>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if (!t.IsAbstract && !t.IsGenericTypeDefinition && type.IsAssignableFrom(t)) candidates.Add(t);
            }
            if (nameHint != null)
            {
                string hint = nameHint.ToLowerInvariant();
                Type named = candidates.Where(t => hint.Contains(t.Name.ToLowerInvariant().Replace("script", "")))
                    .OrderByDescending(t => t.Name.Length).FirstOrDefault();
                if (named != null) return named;
            }
            if (concrete) return type;
            return candidates.Count == 1 ? candidates[0] : null;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || go.destroyed) return null;
            if (type == typeof(RectTransform)) { go.rectTransform.isRect = true; return go.rectTransform; }
            if (type == typeof(Transform)) return go.rectTransform;
            Type concrete = ConcreteType(type, null);
            if (concrete == null)
            {
                Debug.LogError("AddComponent: cannot create a component of abstract type " + type.Name);
                return null;
            }
            Component c = Create(go, concrete);
            if (c == null) return null;
            if (Deferring && !go.isAsset) { deferred.Add(c); return c; }
            Filler.Fill(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy)
            {
                if (filledIn != null && messageDepth == 0) filledIn.Add(mb);
                else Wake(mb);
            }
            return c;
        }

        /// <summary>Makes the component and attaches it, without filling or messages.</summary>
        internal static Component Create(GameObject go, Type type)
        {
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.go = go;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                messageDepth++;
                ctor?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            finally { messageDepth--; }
            c.go = go;
            go.components.Add(c);
            if (IsUiType(type)) go.rectTransform.isRect = true;
            if (c is MonoBehaviour mb && !go.isAsset) behaviours.Add(mb);
            return c;
        }

        /// <summary>Awake (once) and OnEnable for a script whose object is active.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabledFlag && !mb.enableSent && mb.go.activeInHierarchy)
            {
                mb.enableSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static Component GetComponent(GameObject go, Type type, bool allowAdd)
        {
            if (go == null || go.destroyed) return null;
            // GetComponent in Unity never adds anything and gives null here when the object has no
            // RectTransform. In this stub, a data object asked with allowAdd has its plain
            // Transform turned into a RectTransform.
            if (type == typeof(RectTransform))
            {
                if (!go.rectTransform.isRect && allowAdd && go.isData) go.rectTransform.isRect = true;
                return go.rectTransform.isRect ? go.rectTransform : null;
            }
            foreach (Component c in go.components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            // Unity's GetComponent returns null when no matching component exists and never adds
            // one. In this stub, an object that stands for scene or prefab data (isData) gets a
            // concrete component created and attached when allowAdd is set and none is found.
            if (!allowAdd || !go.isData || !typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            // A UI object holds one Selectable (a button is not also an input field).
            if (typeof(UI.Selectable).IsAssignableFrom(type) && go.components.Exists(c => !c.destroyed && c is UI.Selectable)) return null;
            // An abstract script type already held by a parent belongs to that parent (e.g. a combatant's model looking
            // for its CombatantScript, then falling back to GetComponentInParent); the child would not hold a second one.
            for (Transform t = go.rectTransform.parentTransform; type.IsAbstract && t != null; t = t.parentTransform)
                if (GetComponent(t.go, type, false) != null) return null;
            // The scene or prefab this object stands for would have held the component.
            Type concrete = ConcreteType(type, go.name);
            return concrete == null ? null : AddComponent(go, concrete);
        }

        internal static void CollectComponents<T>(GameObject go, Type type, List<T> result, bool recurse, bool includeInactive, bool firstOnly = false)
        {
            if (go == null || go.destroyed) return;
            if (!includeInactive && !ActiveChain(go)) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                if (c is RectTransform rt && !rt.isRect && type == typeof(RectTransform)) continue;
                result.Add((T)(object)c);
                if (firstOnly) return;
            }
            if (!recurse) return;
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectComponents(child.go, type, result, true, includeInactive, firstOnly);
                if (firstOnly && result.Count > 0) return;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parentTransform;
                    if (t == null || t.name != parts[i]) { match = false; break; }
                }
                if (match && fromRoot && t.parentTransform != null) match = false;
                if (match) return go;
            }
            return null;
        }

        // ---------------------------------------------------------------- activation

        /// <summary>Awake/OnEnable for a subtree that has become active (force: even while the scene builder runs).</summary>
        internal static void Activate(GameObject go, bool force = false)
        {
            if (Deferring && !force) return;
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !deferred.Contains(mb)) Wake(mb);
                if (!go.activeInHierarchy) return;
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.go.active) Activate(child.go, force);
        }

        internal static void Deactivate(GameObject go)
        {
            if (go.destroyed || !go.active) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    Sleep(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.destroyed || Deferring) return;
            if (!mb.go.activeInHierarchy || !mb.awoken) return;
            if (mb.enabledFlag) Wake(mb);
            else Sleep(mb);
        }

        internal static void ParentChanged(Transform t, GameObject oldRoot)
        {
            if (t.parentTransform == null && oldRoot != null && oldRoot != t.go)
                t.go.dontDestroyOnLoad = oldRoot.dontDestroyOnLoad;
        }

        internal static int RootSiblingIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.transform.parentTransform != null) continue;
                if (go == t.go) return i;
                i++;
            }
            return 0;
        }

        internal static void SetRootSiblingIndex(Transform t, int index)
        {
            if (t.go.isAsset) return;
            objects.Remove(t.go);
            List<GameObject> roots = objects.Where(g => !g.destroyed && g.transform.parentTransform == null).ToList();
            int at = index >= roots.Count ? objects.Count : objects.IndexOf(roots[Math.Max(0, index)]);
            objects.Insert(at, t.go);
        }

        // ---------------------------------------------------------------- destroying

        internal static void ScheduleDestroy(Object obj)
        {
            if (obj.destroyed || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                SendDestroy(go);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                go.transform.parentTransform = null;
                MarkDestroyed(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy its GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    if (!c.go.isAsset) Sleep(mb);
                    if (mb.awoken) Messages.Send(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.go?.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Messages.Send(mb, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray())
                SendDestroy(child.go);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                MarkDestroyed(child.go);
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                    behaviours.Remove(mb);
                }
            }
            go.destroyed = true;
            objects.Remove(go);
            if (mouseOverObject == go) mouseOverObject = null;
        }

        // ---------------------------------------------------------------- scenes

        internal static SceneEntry FindScene(string name)
        {
            return sceneTable.FirstOrDefault(s => s.name == name);
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Replaces the loaded scene: destroys what is not kept, builds the new one, sends Awake/OnEnable.</summary>
        internal static bool LoadSceneNow(string name)
        {
            SceneEntry entry = FindScene(name);
            if (entry == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad) DestroyNow(go);
            activeScene = entry;
            buildingScene = true;
            deferred = new List<Component>();
            try { entry.build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildingScene = false; }
            List<Component> built = deferred;
            filledIn = new List<MonoBehaviour>();
            try
            {
                foreach (Component c in built)
                    if (!c.destroyed) Filler.Fill(c);
            }
            finally { deferred = new List<Component>(); }
            List<MonoBehaviour> woken = built.OfType<MonoBehaviour>().Concat(filledIn).ToList();
            filledIn = null;
            foreach (MonoBehaviour mb in woken)
                if (!mb.destroyed && mb.go.activeInHierarchy) Wake(mb);
            return true;
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && mb.go.activeInHierarchy) Messages.Send(mb, message, args);
        }

        // ---------------------------------------------------------------- the frame

        internal static void RunFrame()
        {
            Input.BeginFrame();
            Time.BeginFrame();
            MouseOver();

            RunStarts();
            // This stub's frame sends Update, OnAnimatorMove and LateUpdate but no FixedUpdate or
            // OnGUI, which Unity's player loop also calls.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "Update");
            Coroutines.Tick();
            Animator.Tick();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed && HasEnabledAnimator(mb.go)) Messages.Send(mb, "OnAnimatorMove");
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, "LateUpdate");

            ProcessDestroys();
            if (pendingScene != null)
            {
                string next = pendingScene;
                pendingScene = null;
                if (LoadSceneNow(next))
                    SendToAll("OnLevelWasLoaded", activeScene.buildIndex);
                ProcessDestroys();
            }
            Input.EndFrame();
            Time.EndFrame();
        }

        static bool HasEnabledAnimator(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is Animator a && a.enabledFlag) return true;
            return false;
        }

        /// <summary>Start for every active, enabled script that has not started, until none is left (a Start may add more).</summary>
        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
                    mb.started = true;
                    any = true;
                    object result = Messages.Send(mb, "Start");
                    if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        /// <summary>OnMouseEnter / OnMouseExit for the collider under the mouse.</summary>
        static void MouseOver()
        {
            // Only 2D colliders under the main camera's ray count here, and only OnMouseEnter and
            // OnMouseExit are sent. Unity also sends OnMouseOver, OnMouseDown, OnMouseDrag and
            // OnMouseUp, and checks 3D colliders as well.
            Camera cam = Camera.main;
            GameObject over = null;
            if (cam != null)
            {
                RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(cam.ScreenPointToRay(Input.mousePosition));
                if (hits.Length > 0) over = hits[0].collider.gameObject;
            }
            if (over == mouseOverObject) return;
            GameObject old = mouseOverObject;
            mouseOverObject = over;
            if (old != null) SendToObject(old, "OnMouseExit");
            if (over != null) SendToObject(over, "OnMouseEnter");
        }

        static void SendToObject(GameObject go, string message)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled && !mb.destroyed) Messages.Send(mb, message);
        }
    }
}

// The host's side of the stand-in engine (what the Unity player does for a built game): the scene table,
// loading the first scene, running frames, input injection, and a view of the live objects. Used by stubs/Player and tests.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Every line Debug writes, with its kind (also printed to standard error). Reset does not clear it.</summary>
        public static event Action<LogType, string> Logged;

        internal static void RaiseLogged(LogType type, string message)
        {
            Logged?.Invoke(type, message);
        }

        /// <summary>Engine parts outside the core (e.g. UI statics such as EventSystem.current) add their own reset here.</summary>
        internal static event Action ResetHooks;

        /// <summary>Destroys everything and resets time, input, the scene table, Application, PlayerPrefs, Resources, Cursor and Shader globals.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Cursor.Reset();
            Shader.Reset();
            ResetHooks?.Invoke();
        }

        /// <summary>
        /// Adds a scene to the table (its build index is the order of registration). <paramref name="build"/> makes the
        /// scene's root objects, e.g. <c>new GameObject("GameManager").AddComponent&lt;GameManager&gt;()</c>. While it runs,
        /// Awake/OnEnable wait; when it returns, the serialized fields of the new scripts are filled and every script on an
        /// active object gets Awake and OnEnable, in creation order. Objects made by the builder stand for scene data.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            Engine.sceneTable.RemoveAll(s => s.name == name);
            Engine.sceneTable.Add(new Engine.SceneEntry { name = name, build = build, buildIndex = Engine.sceneTable.Count });
        }

        /// <summary>
        /// What the prefab that Resources.Load gives for <paramref name="path"/> holds besides the component asked for:
        /// <paramref name="build"/> gets the placeholder prefab and adds its children (they are prefab data, not in the scene).
        /// A path ending in "/" stands for every prefab in that folder (the prefab is named after the file).
        /// </summary>
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            Resources.prefabContent[path] = build;
        }

        /// <summary>Loads a scene now (the first scene): replaces the loaded one and sends OnApplicationFocus(true). False if not registered.</summary>
        public static bool LoadScene(string name)
        {
            bool first = Engine.activeScene == null;
            if (!Engine.LoadSceneNow(name)) return false;
            if (first) Engine.SendToAll("OnApplicationFocus", true);
            else Engine.SendToAll("OnLevelWasLoaded", Engine.activeScene.buildIndex);
            return true;
        }

        /// <summary>The name of the loaded scene, or null.</summary>
        public static string ActiveSceneName { get { return Engine.activeScene?.name; } }

        /// <summary>
        /// Runs one frame: input edges, OnMouseEnter/Exit, Start, Update, coroutines, OnAnimatorMove, LateUpdate,
        /// end-of-frame destroys, a scene change requested with SceneManager.LoadScene (then OnLevelWasLoaded), time advance.
        /// </summary>
        public static void RunFrame()
        {
            Engine.RunFrame();
        }

        /// <summary>The live objects without a parent, in sibling order.</summary>
        public static IEnumerable<GameObject> RootGameObjects
        {
            get { return Engine.AllGameObjects().Where(g => g.transform.parent == null); }
        }

        /// <summary>True once a script has called Application.Quit().</summary>
        public static bool QuitRequested { get { return Engine.quitRequested; } }

        // ---- input (takes effect at the next RunFrame)

        /// <summary>The key is down for the next frame and released after it.</summary>
        public static void PressKey(KeyCode key) { Input.SetKey(key, true, true); }

        public static void HoldKey(KeyCode key) { Input.SetKey(key, true, false); }

        public static void ReleaseKey(KeyCode key) { Input.SetKey(key, false, false); }

        /// <summary>Mouse button (0 left, 1 right, 2 middle) goes down and stays down until MouseButtonUp.</summary>
        public static void MouseButtonDown(int button) { Input.SetButton(button, true); }

        public static void MouseButtonUp(int button) { Input.SetButton(button, false); }

        /// <summary>Input.mousePosition, in screen pixels (origin bottom left; Screen.width x Screen.height).</summary>
        public static void SetMousePosition(Vector3 screenPosition) { Input.SetMousePosition(screenPosition); }
    }
}

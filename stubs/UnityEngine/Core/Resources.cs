// Stand-in for UnityEngine.Resources. There are no asset bundles: a TextAsset is read from Assets/Resources/<path>.txt
// under the repository root; a component or GameObject gives a placeholder prefab (not in the scene) holding that
// component; any other asset is a blank placeholder named after the path. Each path gives the same object every time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();
        /// <summary>The host's prefab content by path (EngineHost.RegisterPrefab); a path ending in "/" stands for a folder.</summary>
        internal static readonly Dictionary<string, Action<GameObject>> prefabContent = new Dictionary<string, Action<GameObject>>();
        static string root;

        internal static void Reset()
        {
            loaded.Clear();
            prefabContent.Clear();
        }

        /// <summary>The folder holding "Assets" (or ".git"), walking up from the current folder, then from the program's folder.</summary>
        internal static string RepositoryRoot
        {
            get
            {
                if (root != null) return root;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        if (Directory.Exists(Path.Combine(d.FullName, "Assets")) || Directory.Exists(Path.Combine(d.FullName, ".git")))
                            return root = d.FullName;
                    }
                }
                return root = Directory.GetCurrentDirectory();
            }
        }

        static string ResourcesFolder { get { return Path.Combine(RepositoryRoot, "Assets", "Resources"); } }

        static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash >= 0 ? path.Substring(slash + 1) : path;
        }

        public static T Load<T>(string path) where T : Object
        {
            var key = (typeof(T), path);
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached != null) return (T)cached;
            Object result = Create(typeof(T), path);
            if (result != null) loaded[key] = result;
            return (T)result;
        }

        static Object Create(Type type, string path)
        {
            string name = LastSegment(path);
            if (type == typeof(TextAsset))
            {
                string file = Path.Combine(ResourcesFolder, path.Replace('/', Path.DirectorySeparatorChar) + ".txt");
                if (!File.Exists(file)) return null;
                return new TextAsset(File.ReadAllText(file)) { name = name };
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return Prefab(type, name, path);
            return Placeholder(type, name);
        }

        /// <summary>A blank asset of the type (for an abstract one, the subclass the name names) named `name`.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            Type assetType = Engine.ConcreteType(type, name);
            if (assetType == null) return null;
            Object asset = (Object)Activator.CreateInstance(assetType, true);
            asset.name = name;
            return asset;
        }

        /// <summary>A placeholder prefab (not in the scene) named `name`, holding the component `type` asks for (none for GameObject)
        /// and what the host registered for its path.</summary>
        internal static Object Prefab(Type type, string name, string path = null)
        {
            Type concrete = type == typeof(GameObject) ? null : Engine.ConcreteType(type, name, true);
            if (type != typeof(GameObject) && concrete == null) return null;
            Engine.assetDepth++;
            try
            {
                GameObject prefab = new GameObject(name);
                Action<GameObject> content;
                if (path != null && (prefabContent.TryGetValue(path, out content)
                    || prefabContent.TryGetValue(path.Substring(0, path.Length - name.Length), out content)))
                    content(prefab);
                if (concrete == null) return prefab;
                return Engine.AddComponent(prefab, concrete);
            }
            finally { Engine.assetDepth--; }
        }

        /// <summary>Every asset of type T in the folder Assets/Resources/<path>: one placeholder per file, by file name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(ResourcesFolder, path.Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(folder)) return new T[0];
            List<T> result = new List<T>();
            foreach (string file in Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
            {
                T item = Load<T>(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file));
                if (item != null) result.Add(item);
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}

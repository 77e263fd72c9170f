/*
 * Loads Unity assets of one type from a Resources folder and caches them by name, with one shared
 * loader per directory and asset type.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceLoader<ResType> where ResType : UnityEngine.Object {
    private Dictionary<string, ResType> resources = new Dictionary<string, ResType> ();
    private string directory;

    public ResourceLoader(string directory) {
        this.directory = directory;
    }

    /// <summary>
    /// Static fields are separate for each ResType, so loaders for different asset types never
    /// share this map.
    /// </summary>
    private static Dictionary<string, ResourceLoader<ResType>> loaders = new Dictionary<string, ResourceLoader<ResType>>();

    public static ResourceLoader<ResType> GetLoader(string directory) {
        if (!loaders.ContainsKey(directory)) {
            loaders[directory] = new ResourceLoader<ResType>(directory);
        }

        return loaders[directory];
    }

	public ResType GetResource (string resourceName, bool allowNull = false) {
		if (string.IsNullOrEmpty(resourceName)) {
			Debug.LogError("Error: resource name is null or empty");
			return null;
		}

		if (!resources.ContainsKey (resourceName)) {
            // An empty directory loads the name from the Resources root.
            string fullPath = directory != string.Empty ? directory + "/" : string.Empty;
            // A failed load is cached as null too, so the error logs once and later calls return
            // null without loading again.
            resources[resourceName] = Resources.Load<ResType>(fullPath + resourceName);

			if (resources [resourceName] == null && !allowNull) {
                Debug.LogError (string.Format("Resource not found: {0} at path {1} of type {2}", resourceName, directory, typeof(ResType).ToString()));
			}
		}

        return resources[resourceName];
	}
}

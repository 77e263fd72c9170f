/*
 * Caches one T per id, created by calling GetTypeById on a new T(), and offers lookup, enumeration
 * and existence checks as static members. Static fields are separate for each closed generic type,
 * so every T has its own cache. GetAllEntities reads ids from a public AllTypes property by
 * reflection; HasEntity builds its id set once from TypeBase.GetItemTypes<T>().
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EntityTypeGetter<T> where T : TypeBase, new() {
    protected static HashSet<string> allEntryIds;
    protected EntityTypeGetter() {
    }


    protected static Dictionary<string, T> entries = new Dictionary<string, T>();
    public static T GetEntityType(string name) {
        if (!entries.ContainsKey(name)) {
            T newInstance = new T();
            TypeBase entityType = newInstance.GetTypeById(name);
            // The cast throws InvalidCastException if GetTypeById returns something other than a
            // T.
            entries[name] = (T)entityType;
        }
        return entries[name];
    }

    public static List<T> GetAllEntities() {
        var result = new List<T>();
        var allKeysProperty = typeof(T).GetProperty("AllTypes");
        if (allKeysProperty == null) {
            Debug.LogError("Type " + typeof(T).ToString() + " does not provide method AllTypes");
            return result;

        }
        var allKeys = allKeysProperty.GetGetMethod().Invoke(typeof(T), new object[] { }) as IEnumerable<string>;
        foreach (var key in allKeys) {
            result.Add(GetEntityType(key));
        }

        return result;
    }

    public static bool HasEntity(string id) {
        if (allEntryIds == null) {
            // Built on the first call only; ids added later are not seen.
            allEntryIds = new HashSet<string>(TypeBase.GetItemTypes<T>());
        }
        return allEntryIds.Contains(id);
    }
}

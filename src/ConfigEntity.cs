/*
 * Builds a tree of string settings from a flat list of dotted key/value pairs, computing
 * everything lazily on first access and caching it. Entries are first expanded by placing the
 * expanded entries of any entities named in a "parents" entry, resolved from the root, ahead of
 * the entity's own entries. They are then grouped by first key segment: keys without a dot become
 * string values, and keys with a dot go, with that segment stripped, to a new child entity sharing
 * the same root. Lookups walk a dotted path one segment at a time through these cached nodes, so
 * later changes to the passed-in entry list are not picked up once the caches are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class ConfigEntity {

    string[] _childNames;
    public string[] ChildNames {
        get {
            // Built once from the node keys, which include string entries as well as child
            // entities.
            if (_childNames == null) { _childNames = Nodes.Keys.ToArray(); }
            return _childNames;
        }
    }

    /// <summary>
    /// Used with a split count of 2 so only the first dot separates a child name from the rest of
    /// the path.
    /// </summary>
    static readonly char[] keyDelimiter = new char[] { '.' };
    /// <summary>
    /// Points to this entity itself at the top; children get the same root so "parents" names are
    /// always resolved from the top.
    /// </summary>
    ConfigEntity root;
    /// <summary>
    /// Full dotted path from the root, empty for the root; used to prefix child keys and in error
    /// messages.
    /// </summary>
    string myKey;
    /// <summary>
    /// Raw pairs with keys relative to this entity, in source order.
    /// </summary>
    List<KeyValuePair<string, string>> origEntries;

    //Has two uses: as the children of the entity and the entries of the entity
    //(which are not nodes and will be something other than a ConfigEntity)
    Dictionary<string, object> _nodes;
    private Dictionary<string, object> Nodes {
        get {
            if (_nodes == null) {
                _nodes = CalculateNodes();
            }
            return _nodes;
        }
    }

    //this stores the entries after automatically merging/overriding the parent nodes
    private List<KeyValuePair<string, string>> _entriesExpanded;
    /// <summary>
    /// Inherited entries come before own entries, and later keys overwrite earlier ones in
    /// CalculateNodes, so own values win: with parents=a, a giving x=1 and own x=2, the list is
    /// [x=1, x=2] and node x becomes "2".
    /// </summary>
    private List<KeyValuePair<string, string>> EntriesExpanded {
        get {
            if (_entriesExpanded == null) {
                _entriesExpanded = new List<KeyValuePair<string, string>>();
                var entries= new List<KeyValuePair<string, string>>(origEntries);
                var parentsToRemove = new List<int>();
                for (int i = 0; i < entries.Count; i++) {
                    // Only a key exactly "parents" at this level counts; dotted keys like
                    // "b.parents" are handled by the child entity.
                    if (entries[i].Key == "parents") {
                        parentsToRemove.Add(i);
                    }
                }
                if (parentsToRemove.Count > 0)
                {
                    string parents = null;
                    // Removed from the end so stored indices stay valid, and only the last "parents"
                    // value is kept.
                    foreach (int r in Enumerable.Reverse(parentsToRemove)) {
                        if (parents == null) { parents = entries[r].Value; }
                        entries.RemoveAt(r);
                    }
                    // Each comma-separated name is looked up as a dotted path from the root, and
                    // names that do not lead to an entity are skipped silently.
                    string[] parentKeys = parents.Split(new char[] { ',' });
                    foreach (string parentKey in parentKeys) {
                        ConfigEntity parentConfig = root.GetNodeInPath(parentKey) as ConfigEntity;
                        if (parentConfig != null) {
                            // Reading the parent's EntriesExpanded expands that parent's own
                            // parents first, so inheritance chains resolve recursively.
                            foreach (KeyValuePair<string, string> parentEntry in parentConfig.EntriesExpanded) {
                                _entriesExpanded.Add(parentEntry);
                            }
                        }
                    }
                }
                _entriesExpanded.AddRange(entries);
            }
            return _entriesExpanded;
        }
    }
    /// <summary>
    /// Passing a null root makes this entity the root of its own tree.
    /// </summary>
    public ConfigEntity(ConfigEntity root, string myKey, List<KeyValuePair<string, string>> entries) {
        this.root = root;
        this.origEntries = entries;
        this.myKey = myKey;
        if (root == null) {
            this.root = this;
        }
    }

    //Returns the raw value as a string. The caller is responsible for all type conversion.
    public string GetValueOrDefault(string key, string defaultValue) {
        // Returns the default both when the path is missing and when it ends at a child entity
        // rather than a string.
        object child = GetNodeInPath(key);
        if (child is string) {
            return child as string;
        }
        return defaultValue;
    }

    //Returns the raw value as a string. The caller is responsible for all type conversion.
    public string GetValue(string key) {
        object child = GetNodeInPath(key);
        if (child is string) {
            return child as string;
        }
        else {
            Debug.LogError("Value not found: " + key + " at " + myKey);
            return null;
        }
    }

    public IEnumerable<ConfigEntity> GetChildEntities() {
        return Nodes.Values.Where(x => x is ConfigEntity).Select(x => x as ConfigEntity);
    }

    //Returns the child entity with the given key
    public ConfigEntity GetChild(string key) {
        object child = GetNodeInPath(key);
        if (child is ConfigEntity) {
            return child as ConfigEntity;
        }
        else {
            Debug.LogError("Child ConfigEntity not found: " + key + " at " + myKey);
            return null;
        }
    }

    public bool HasChild(string key) {
        // True for any node at the path, string values as well as child entities.
        return GetNodeInPath(key) != null;
    }

    public bool HasPath(string key) {
        return GetNodeInPath(key) != null;
    }


    Dictionary<string, object> CalculateNodes() {
        var newNodes = new Dictionary<string, object>();
        // The root has an empty key so its children's keys get no leading dot; under key "a",
        // child "b" gets key "a.b".
        var childPrefix = myKey == string.Empty ? string.Empty : myKey + ".";

        //Split entries into string entries and childEntry entries
        var childEntryEntries= new Dictionary<string, List<KeyValuePair<string, string>>>();
        foreach (var item in EntriesExpanded) {
            var key = item.Key;
            var value = item.Value;
            // Only the first dot matters here: "a.b.c" gives child "a" with stripped key "b.c".
            var pos = key.IndexOf(".");
            if (pos < 0 ) {
                //No dot means we're a string entry
                //But first allow for overriding
                if (value == "~null~") {
                    childEntryEntries.Remove(key);
                    newNodes.Remove(key);
                    continue;
                }
                newNodes[key] = value;
                continue;
            }
            var childKey = key.Substring(0, pos);
            var strippedKey = key.Substring(pos+1);
            if (!childEntryEntries.ContainsKey(childKey)) { childEntryEntries[childKey] = new List<KeyValuePair<string, string>>(); }

            childEntryEntries[childKey].Add(new KeyValuePair<string, string>(strippedKey, value));
        }

        foreach (var childEntryKey in childEntryEntries.Keys) {
            // Children are stored after string values, so a child entity replaces a string value
            // with the same name.
            newNodes[childEntryKey] = new ConfigEntity(root, childPrefix + childEntryKey, childEntryEntries[childEntryKey]);
        }

        return newNodes;
    }

    object GetNodeInPath(string key) {
        var cells = key.Split(keyDelimiter, 2);
        var childName = cells[0];
        // Reading Nodes here triggers the lazy expansion and grouping on first lookup.
        if (!Nodes.ContainsKey(childName)) { return null; }
        var child = Nodes[childName];
        if (cells.Length == 1) { return child; }
        // A path that continues past a string value finds nothing.
        if (!(child is ConfigEntity)) { return null; }
        
        var childEntity = child as ConfigEntity;

        return childEntity.GetNodeInPath(cells[1]);
    }
}

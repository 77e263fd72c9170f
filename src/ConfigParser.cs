/*
 * Loads one named config file into a ConfigEntity tree, caching one parser per file name in a
 * static dictionary. The constructor collects sources, concatenates their text, drops comments and
 * parses "key = value" lines into a flat list given to a root ConfigEntity. Sources are read in
 * order (built-in file, then mod files), and later keys win in ConfigEntity, so mod values
 * override built-in ones. The public getters forward to that root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ConfigParser {

    /// <summary>
    /// Keyed by file name; each file is parsed once, so file changes afterwards are not seen.
    /// </summary>
    static Dictionary<string, ConfigParser> _instances = new Dictionary<string, ConfigParser>();
    ConfigEntity root;
    private ConfigParser(string fileName) {
        var sb = new StringBuilder();

        var sources = new List<string>();
        // Adds null when no built-in file is found on disk, which later means loading from
        // resources.
        sources.Add(GetBuiltinFilePath(fileName));
        //Do not allow mod overrides of the mod config (would be pointless/confusing)
        if (fileName != ConfigConstants.ConfigFileModConfig) {

            foreach (var mod in ConfigUtils.ModList) {
                // For mod "m" and file "f" this is "Mods/m/f_Override.txt" with the platform
                // separator.
                string overridePath = string.Format("Mods{0}{1}{2}{3}_Override.txt", Path.DirectorySeparatorChar, mod, Path.DirectorySeparatorChar, fileName);
                if (File.Exists(overridePath)) {
                    // An override file discards the built-in source and every earlier mod's file;
                    // mods later in ModList can still append or override again.
                    sources.Clear();
                    sources.Add(overridePath);
                }
                else {
                    var path = string.Format("Mods{0}{1}{2}{3}.txt", Path.DirectorySeparatorChar, mod, Path.DirectorySeparatorChar, fileName);
                    if (File.Exists(path)) {
                        sources.Add(path);
                        Debug.Log("mod file found: " + path);
                    }
                }
            }

        }

        foreach (var source in sources) {
            if (source == null) {
                // Resource fallback used for the null entry from GetBuiltinFilePath.
                TextAsset configTMP = ResourceLoader<TextAsset>.GetLoader("Data").GetResource(fileName, false);
                if (configTMP == null) { Debug.LogError("Can't load config asset: " + fileName); }
                else { sb.AppendLine(configTMP.text); }
            }
            else {
                try {
                    if (File.Exists(source)) {
                        using (TextReader tr = File.OpenText(source)) {
                            // AppendLine keeps the last line of one source from joining the first
                            // line of the next.
                            sb.AppendLine(tr.ReadToEnd());
                        }
                    }
                }
                catch (Exception e) {
                    Debug.LogErrorFormat("Exception when trying to load config from files: {0}", fileName);
                    Debug.LogException(e);
                }
            }
        }

        string s = sb.ToString().Trim();
        // Returns with no root set when no text was loaded.
        if (string.IsNullOrEmpty(s)) { Debug.LogError("Can't load config asset: " + fileName); return; }
        var entries = new List<KeyValuePair<string, string>>();

        var commentedLines = false;
        // Splits on '\n' only; the Trim calls below also remove any '\r'.
        foreach (var line in s.Split("\n"[0])) {
            // A line of just "###" opens or closes a block whose lines are all skipped.
            if (line.Trim() == "###"){
                commentedLines = !commentedLines;
                continue;
            }
            if ( commentedLines || line.Trim().Length == 0 || line.Trim()[0] == '#') { continue; }

            // A line without "=" gives only one cell and is skipped.
            var cells = line.Split("="[0], 2);
            if (cells.Length < 2) { Debug.LogWarning("Config line without '=' in " + fileName + ": " + line); continue; }
            // Both sides are trimmed and the value may contain more '=': "a.b = x=y" gives key
            // "a.b" and value "x=y".
            entries.Add(new KeyValuePair<string, string>(cells[0].Trim(), cells[1].Trim()));
        }

        root = new ConfigEntity(null, string.Empty, entries);
    }

    


    public static ConfigParser GetInstance(string configFile) {
        if (!_instances.ContainsKey(configFile)) {
            _instances[configFile] = new ConfigParser(configFile);
        }
        return _instances[configFile];

    }
    public string GetValue(string key) {
        return root.GetValue(key);
    }
    public string GetValueOrDefault(string key, string defaultValue) {
        return root.GetValueOrDefault(key, defaultValue);
    }

    public ConfigEntity GetConfig(string key) {
        return root.GetChild(key);
    }
    public bool HasPath(string key) {
        return root.HasPath(key);
    }

    private string GetBuiltinFilePath(string fileName) {
        // Tried in order: runtime data folder, editor resources folder, then the editor folder one
        // level up; null if none exists.
        var paths = new string[]{
                string.Format("Data{0}{1}.txt", Path.DirectorySeparatorChar, fileName), //runtime
                string.Format("Assets{0}Resources{1}Data{2}{3}.txt", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar, Path.DirectorySeparatorChar,  fileName), //editor
                string.Format("..{4}Assets{0}Resources{1}Data{2}{3}.txt", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar, Path.DirectorySeparatorChar,  fileName, Path.DirectorySeparatorChar)
            };
        foreach (var path in paths) {
            if (File.Exists(path)) {
                return path;
            }
        }
        return null;
    }
}

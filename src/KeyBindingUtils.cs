/*
 * Holds the key bindings: built-in defaults, overridden by per-key PlayerPrefs entries. The
 * dictionary is built lazily on first read and then kept in memory. SetKeycode writes both the
 * cache and PlayerPrefs, while ResetKeys deletes each saved entry and installs fresh defaults.
 * Each PlayerPrefs key is the KeyId name in KeyBindingIdFormat, and its value is the KeyCode name.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public static class KeyBindingUtils
{
    private static Dictionary<KeyId, KeyCode> _keyBindings;
    /// <summary>
    /// KeyId.Pause is stored under "_KEY_Pause".
    /// </summary>
    private static readonly string KeyBindingIdFormat = "_KEY_{0}";

    private static Dictionary<KeyId, KeyCode> KeyBindings
    {
        get
        {
            if (_keyBindings == null)
            {
                _keyBindings = GetKeyBindings();
            }
            return _keyBindings;
        }
    }

    public static KeyCode GetKeycode(KeyId keyId)
    {
        // Throws KeyNotFoundException for a KeyId that is neither in the defaults nor saved in
        // PlayerPrefs.
        return KeyBindings[keyId];
    }

    public static void SetKeycode(KeyId keyId, KeyCode keyCode)
    {
        // The cache is updated first, so later reads see the new key without reloading
        // PlayerPrefs.
        KeyBindings[keyId] = keyCode;
        string key = String.Format(KeyBindingIdFormat, keyId.ToString());
        PlayerPrefs.SetString(key, keyCode.ToString());
    }

    public static void ResetKeys()
    {
        foreach (KeyId keyId in Enum.GetValues(typeof(KeyId)))
        {
            string key = String.Format(KeyBindingIdFormat, keyId.ToString());
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }
        // Assigning defaults directly, instead of setting the cache to null, makes them available
        // at once without re-reading the deleted entries.
        _keyBindings = GetDefaultBindings();
    }

    private static Dictionary<KeyId, KeyCode> GetDefaultBindings()
    {
        // Several actions share one key: LeftShift serves three modifiers and M serves two
        // commands. Nothing here checks for clashes.
        return new Dictionary<KeyId, KeyCode>() {
            { KeyId.SelectAll, KeyCode.Q},
            { KeyId.Right,KeyCode.D},
            { KeyId.Left,KeyCode.A},
            { KeyId.Up,KeyCode.W},
            { KeyId.Down,KeyCode.S},
            { KeyId.ZoomIn,KeyCode.RightBracket},
            { KeyId.ZoomOut,KeyCode.LeftBracket},
            { KeyId.Back,KeyCode.Backspace},
            { KeyId.Pause,KeyCode.Space},
            { KeyId.Faster,KeyCode.KeypadPlus},
            { KeyId.Slower,KeyCode.KeypadMinus},
            { KeyId.Help,KeyCode.H},
            { KeyId.ToggleSelection,KeyCode.LeftShift},
            { KeyId.MultiCraft,KeyCode.LeftShift},
            { KeyId.MultiBuild,KeyCode.LeftShift},
            { KeyId.CommandMission,KeyCode.N},
            { KeyId.CommandInventory,KeyCode.I},
            { KeyId.CommandActions,KeyCode.T},
            { KeyId.CommandBuild,KeyCode.B},
            { KeyId.CommandCraft,KeyCode.C},
            { KeyId.CommandResearch,KeyCode.R},
            { KeyId.CommandTasks,KeyCode.K},
            { KeyId.CommandWorld,KeyCode.M},
            { KeyId.CommandBase,KeyCode.M},
            { KeyId.CombatAction1,KeyCode.F1},
            { KeyId.CombatAction2,KeyCode.F2},
            { KeyId.CombatAction3,KeyCode.F3},
            { KeyId.CombatAction4,KeyCode.F4},
            { KeyId.CombatAction5,KeyCode.F5},
            { KeyId.CombatAction6,KeyCode.F6},
            { KeyId.SelectSurvivor1,KeyCode.Alpha1},
            { KeyId.SelectSurvivor2,KeyCode.Alpha2},
            { KeyId.SelectSurvivor3,KeyCode.Alpha3},
            { KeyId.SelectSurvivor4,KeyCode.Alpha4},
            { KeyId.SelectSurvivor5,KeyCode.Alpha5},
            { KeyId.SelectSurvivor6,KeyCode.Alpha6},
            { KeyId.SelectSurvivor7,KeyCode.Alpha7},
            { KeyId.SelectSurvivor8,KeyCode.Alpha8},
            { KeyId.SelectSurvivor9,KeyCode.Alpha9},
            { KeyId.SelectSurvivor10,KeyCode.Alpha0},
            { KeyId.SetSelectionGroup,KeyCode.LeftControl}
        };
    }

    public static string GetKeyDisplayStr(KeyId key)
    {
        string keyString = GetKeycode(key).ToString();
        // Number-row keys drop their "Alpha" prefix, so Alpha1 shows as 1; all other names are
        // returned unchanged.
        if (keyString.StartsWith("Alpha"))
        {
            return keyString.Substring(5);
        }
        return keyString;
    }

    private static Dictionary<KeyId, KeyCode> GetKeyBindings()
    {
        // Starting from the defaults keeps every default binding present, even when only some
        // bindings were saved.
        Dictionary<KeyId, KeyCode> keys = GetDefaultBindings();

        foreach (KeyId keyId in Enum.GetValues(typeof(KeyId)))
        {
            string key = String.Format(KeyBindingIdFormat, keyId.ToString());
            if (PlayerPrefs.HasKey(key))
            {                
                // The saved string must be a KeyCode name; Enum.Parse throws on anything else.
                keys[keyId] = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString(key));
            }
        }

        return keys;
    }
}

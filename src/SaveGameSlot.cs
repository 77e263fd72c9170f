/*
 * Stores, lists and restores save games as binary files in the app's persistent data folder.
 * Manual saves are named Savegame<n>.game and autosaves Savegame_Auto<n>.game. Each file holds
 * three objects in order: the version number, a SaveGameSlotData wrapping this slot's metadata,
 * and the SaveData from GameManager. Listing and slot lookup read only the first two. LoadGame
 * skips them and hands the third to GameManager. Autosaves rotate over at most three files by
 * reusing the oldest. The snapshot is stored as encoded bytes and only turned back into a texture
 * on demand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

[Serializable]
public class SaveGameSlot : IIdentifiable
{
    public float gameTime;
    public string details;
    public string filename;
    public int saveGameVersion;
    public long dateTicks;
    /// <summary>
    /// The encoded image is what gets saved; the decoded texture is cached in the non-serialized
    /// field below.
    /// </summary>
    public byte[] snapshotBytes;

    [NonSerialized] private Texture2D _snapshot;
    [NonSerialized] public bool newSlot = true;

    private SaveGameSlot(string filename)
    {
        this.filename = filename;
        newSlot = true;
    }

    private static readonly string SavegameFilenamePrefix = "Savegame";
    private static readonly string SavegameFilenameSuffix = ".game";
    private static readonly string SavegameAutosavePrefix = SavegameFilenamePrefix + "_Auto";

    public string Name
    {
        // dateTicks holds UTC ticks, so it is converted to local time only for display.
        get { return new DateTime(dateTicks).ToLocalTime().ToString("d/M/yyyy H:mm"); }
    }

    public Texture2D Snapshot
    {
        get
        {
            // Decoded lazily on first read. LoadImage resizes the texture to the stored image, so
            // the screen size given here is only a starting size.
            if (_snapshot == null)
            {
                if (snapshotBytes == null) return null;
                _snapshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
                _snapshot.LoadImage(snapshotBytes);
            }
            return _snapshot;
        }
        set
        {
            _snapshot = null;
            // Autosaves are encoded as PNG and manual saves as JPG. Clearing the cache first means
            // the next read decodes the new bytes.
            if (this.IsAutoSave)
            {
                snapshotBytes = value.EncodeToPNG();
            }
            else
            {
                snapshotBytes = value.EncodeToJPG();
            }
        }
    }

    public string Id
    {
        get { return this.filename; }
    }

    public bool IsCompatible
    {
        get { return this.saveGameVersion >= ConfigUtils.MinSavegameVersion; }
    }

    public bool IsAutoSave
    {
        // The autosave prefix itself starts with the manual prefix, so the Savegame*.game search
        // in GetExistingSaves also returns autosaves.
        get { return this.filename.StartsWith(SaveGameSlot.SavegameAutosavePrefix); }
    }

    private static string SavegameDirectory
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// The texture is handed to GameManager for cleanup when the slot is collected.
    /// </summary>
    ~SaveGameSlot()
    {
        if (_snapshot != null)
        {
            GameManager.Instance.CleanObject(_snapshot);
        }
    }

    public static bool HasSaveGame()
    {
        return SaveGameSlot.GetExistingSaves().Count() > 0;
    }

    public static SaveGameSlot LastSave
    {
        get
        {
            // GetExistingSaves sorts newest first, so First is the most recent compatible save;
            // the folder is read twice, once for the check and once here.
            return SaveGameSlot.HasSaveGame() ? SaveGameSlot.GetExistingSaves().First() : null;
        }
    }

    public static SaveGameSlot GetSaveGame(String fileName)
    {
        SaveGameSlot slot = SaveGameSlot.LoadFromFile(fileName);
        return slot;
    }

    public static IEnumerable<SaveGameSlot> GetExistingSaves()
    {
        List<SaveGameSlot> slots = new List<SaveGameSlot>();

        foreach (var filepath in Directory.GetFiles(SaveGameSlot.SavegameDirectory,
            SaveGameSlot.SavegameFilenamePrefix + "*" + SaveGameSlot.SavegameFilenameSuffix))
        {
            // Only the bare file name is passed, because LoadFromFile adds the directory again.
            SaveGameSlot slot = SaveGameSlot.LoadFromFile(filepath.Substring(filepath.LastIndexOf(Path.DirectorySeparatorChar) + 1));
            if (slot.IsCompatible)
                slots.Add(slot);
        }

        // The comparison is negated so the list is sorted newest first.
        slots.Sort((SaveGameSlot x, SaveGameSlot y) => -x.dateTicks.CompareTo(y.dateTicks));
        return slots;
    }

    public static SaveGameSlot GetNextAutosaveSlot()
    {
        List<SaveGameSlot> slots = new List<SaveGameSlot>();

        foreach (var filepath in Directory.GetFiles(SaveGameSlot.SavegameDirectory,
            SaveGameSlot.SavegameAutosavePrefix + "*" + SaveGameSlot.SavegameFilenameSuffix))
        {
            SaveGameSlot slot = SaveGameSlot.LoadFromFile(filepath.Substring(filepath.LastIndexOf(Path.DirectorySeparatorChar) + 1));
            slots.Add(slot);
        }

        // Oldest first here, and this search does not filter for compatibility.
        slots.Sort((SaveGameSlot x, SaveGameSlot y) => x.dateTicks.CompareTo(y.dateTicks));

        // Once three or more autosaves exist, the oldest is overwritten. Example: Auto1, Auto2 and
        // Auto3 saved in that order means Auto1 is returned, refreshed to the current time.
        if (slots.Count >= 3)
        {
            slots[0].UpdateToCurrent(null);
            return slots[0];
        }

        int slotNumber = 1;

        // Picks the lowest free number, so if Auto1 is missing but Auto2 exists the new slot is
        // Auto1.
        while (File.Exists(GetSaveFullPath(SaveGameSlot.SavegameAutosavePrefix + slotNumber + SaveGameSlot.SavegameFilenameSuffix)))
            slotNumber++;

        SaveGameSlot emptySlot = new SaveGameSlot(SaveGameSlot.SavegameAutosavePrefix + slotNumber + SaveGameSlot.SavegameFilenameSuffix);
        emptySlot.UpdateToCurrent(null);
        return emptySlot;
    }

    public static SaveGameSlot GetNextEmptySlot()
    {
        int slotNumber = 1;

        // Gaps are filled the same way: with Savegame1 and Savegame3 on disk, slot 2 is chosen.
        while (File.Exists(GetSaveFullPath(SaveGameSlot.GetSaveFileName(slotNumber))))
            slotNumber++;

        SaveGameSlot emptySlot = new SaveGameSlot(SaveGameSlot.GetSaveFileName(slotNumber));
        emptySlot.UpdateToCurrent(null);
        return emptySlot;
    }

    public void UpdateToCurrent(Texture2D snapshot)
    {
        // Refreshes the metadata shown in the load list: game time, survivor count, current build
        // version and the save moment in UTC ticks.
        this.gameTime = GameManager.Instance.TimeManager.GameTime;
        var survivors = GameState.Instance.allObjects.GetAllObjectsOfType<Survivor>(AllObjects.GameObjectType.Creature).Count();
        this.details = String.Format("{0} Survivors", survivors);
        this.saveGameVersion = ConfigUtils.VersionBuildNumber;
        this.dateTicks = DateTime.UtcNow.Ticks;

        if (this._snapshot != null)
        {
            // The cached texture is destroyed before any new snapshot is encoded over it.
            Object.Destroy(this._snapshot);
        }

        if (snapshot != null)
            this.Snapshot = snapshot;
    }

    public void SaveToFile(Texture2D snapshot)
    {
        // The metadata is refreshed first, so the slot written to disk carries the current version
        // and time.
        this.UpdateToCurrent(snapshot);

        SaveGameSlotData saveGameData = new SaveGameSlotData(this);
        SaveData data = new SaveData();
        GameManager.Instance.UpdateSaveData(data);

        Stream stream = File.Open(SaveGameSlot.GetSaveFullPath(this.filename), FileMode.Create);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        Debug.Log("Writing to disk");

        // The order of these three writes must match the reads in LoadGame and LoadFromFile.
        // FileMode.Create replaces any existing file.
        bf.Serialize(stream, this.saveGameVersion);
        bf.Serialize(stream, saveGameData);
        bf.Serialize(stream, data);
        stream.Close();
    }

    public void LoadGame()
    {
        Stream stream = File.Open(SaveGameSlot.GetSaveFullPath(this.filename), FileMode.Open);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        Debug.Log("Loading game");

        // The version and slot metadata are read only to move the stream past them.
        bf.Deserialize(stream);
        bf.Deserialize(stream);
        SaveData data = bf.Deserialize(stream) as SaveData;
        stream.Close();

        // Passes the version held by this slot object rather than the value just skipped in the
        // file.
        GameManager.Instance.LoadSaveData(data, this.saveGameVersion);
    }

    public void DeleteGame()
    {
        File.Delete(SaveGameSlot.GetSaveFullPath(this.filename));
    }

    static SaveGameSlot LoadFromFile(string filename)
    {
        Stream stream = File.Open(SaveGameSlot.GetSaveFullPath(filename), FileMode.Open);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new VersionDeserializationBinder();
        bf.Deserialize(stream);
        SaveGameSlotData slotData = bf.Deserialize(stream) as SaveGameSlotData;
        stream.Close();
        // Slots read from disk are marked as not new.
        slotData.Slot.newSlot = false;
        return slotData.Slot;
    }

    static string GetSaveFileName(int slotnum)
    {
        // For slot 4 this gives Savegame4.game.
        return String.Format("{0}{1}{2}",
            SaveGameSlot.SavegameFilenamePrefix,
            slotnum,
            SaveGameSlot.SavegameFilenameSuffix);
    }

    private static string GetSaveFullPath(String fileName)
    {
        return SaveGameSlot.SavegameDirectory + Path.DirectorySeparatorChar + fileName;
    }
}

[Serializable]
public class SaveGameSlotData : ISerializable
{
    private SaveGameSlot slot;

    public SaveGameSlotData(SaveGameSlot slot)
    {
        this.slot = slot;
    }

    public SaveGameSlotData()
    {
    }

    public SaveGameSlotData(SerializationInfo info, StreamingContext ctxt)
    {
        this.slot = (SaveGameSlot)info.GetValue("saveSlot", typeof(SaveGameSlot));
    }

    public SaveGameSlot Slot
    {
        get { return this.slot; }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
    {
        info.AddValue("saveSlot", this.slot);
    }
}

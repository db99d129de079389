using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Settings, the current run, the yokai roster and the lifetime stats, each in its own file under
/// Application.persistentDataPath. The run, roster and stats go through BinaryFormatter, which
/// honours the [OptionalField] and [OnDeserializing] marks of the snapshots. Settings load the
/// first time any member is used.
/// </summary>
public static class Persistence {
    private const string GAME_FILE = "game.dat";
    private const string YOKAI_FILE = "yokai.dat";
    private const string STATS_FILE = "stats.dat";
    private const string SETTINGS_FILE = "settings.dat";

    /// <summary>
    /// Side of the pad: 0 left, 1 right.
    /// </summary>
    public static int dpad = 1;
    public static int dpad_on = 1;
    public static int dpad_size = 6;
    public static int dpad_spacing = 15;
    public static string language = LocalizationManager.ENGLISH;
    public static int uploadScore = 1;
    /// <summary>
    /// Camera size the player zoomed to; 0 until the first zoom.
    /// </summary>
    public static float zoom = 0;
    public static Account.Type cloud_save = Account.Type.None;

    // Volumes in dB, as SoundManager takes them.
    private static float bgmVolume = 0;
    private static float sfxVolume = 0;

    public static bool isLoggedIn {
        get { return PlayfabHelper.custom_id != string.Empty || PlayfabHelper.android_id != string.Empty; }
    }

    static Persistence() {
        LoadSettings();
    }

    private static string PathOf(string file) {
        return Path.Combine(Application.persistentDataPath, file);
    }

    /// <summary>
    /// Serialized whole before the file is opened, so a failure leaves the old file in place.
    /// </summary>
    private static void Write(string file, object data) {
        MemoryStream stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, data);
        File.WriteAllBytes(PathOf(file), stream.ToArray());
    }

    private static object Read(string file) {
        using (FileStream stream = File.OpenRead(PathOf(file))) {
            return new BinaryFormatter().Deserialize(stream);
        }
    }

    // ---- settings

    /// <summary>
    /// The volumes are taken from SoundManager, where the options sliders put them.
    /// </summary>
    public static void SaveSettings() {
        if (SoundManager.instance != null) {
            bgmVolume = SoundManager.instance.BgmVolume;
            sfxVolume = SoundManager.instance.SfxVolume;
        }
        using (BinaryWriter writer = new BinaryWriter(File.Create(PathOf(SETTINGS_FILE)))) {
            writer.Write(dpad);
            writer.Write(dpad_on);
            writer.Write(dpad_size);
            writer.Write(dpad_spacing);
            writer.Write(language);
            writer.Write(uploadScore);
            writer.Write(zoom);
            writer.Write((int)cloud_save);
            writer.Write(bgmVolume);
            writer.Write(sfxVolume);
        }
    }

    /// <summary>
    /// A missing or unreadable file keeps the defaults.
    /// </summary>
    private static void LoadSettings() {
        if (!File.Exists(PathOf(SETTINGS_FILE))) {
            return;
        }
        try {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(PathOf(SETTINGS_FILE)))) {
                dpad = reader.ReadInt32();
                dpad_on = reader.ReadInt32();
                dpad_size = reader.ReadInt32();
                dpad_spacing = reader.ReadInt32();
                language = reader.ReadString();
                uploadScore = reader.ReadInt32();
                zoom = reader.ReadSingle();
                cloud_save = (Account.Type)reader.ReadInt32();
                bgmVolume = reader.ReadSingle();
                sfxVolume = reader.ReadSingle();
            }
        } catch (Exception e) {
            Debug.Log("Settings not loaded: " + e.Message);
        }
    }

    public static void LoadSoundSettings() {
        SoundManager.instance.BgmVolume = bgmVolume;
        SoundManager.instance.SfxVolume = sfxVolume;
    }

    // ---- current run

    public static bool IsCurrentGamePresent() {
        return File.Exists(PathOf(GAME_FILE));
    }

    public static void Save(Game.Snapshot snapshot) {
        Write(GAME_FILE, snapshot);
    }

    public static Game.Snapshot LoadCurrentGame() {
        return (Game.Snapshot)Read(GAME_FILE);
    }

    public static void DeleteCurrentGame() {
        File.Delete(PathOf(GAME_FILE));
    }

    // ---- yokai roster

    public static bool IsYokaiInfoPresent() {
        return File.Exists(PathOf(YOKAI_FILE));
    }

    public static void SaveYokaiInfo(List<YokaiEntry.Snapshot> list) {
        Write(YOKAI_FILE, list);
    }

    /// <summary>
    /// Null when the file is missing or unreadable.
    /// </summary>
    public static List<YokaiEntry.Snapshot> LoadYokaiInfo() {
        try {
            return (List<YokaiEntry.Snapshot>)Read(YOKAI_FILE);
        } catch (Exception e) {
            Debug.Log("Yokai info not loaded: " + e.Message);
            return null;
        }
    }

    public static void DeleteYokaiInfo() {
        File.Delete(PathOf(YOKAI_FILE));
    }

    // ---- stats

    public static void SaveStats(Stats stats) {
        Write(STATS_FILE, stats);
    }

    /// <summary>
    /// A fresh copy on every call, new when the file is missing or unreadable. The counters get
    /// every id of the yokai and item indices that are loaded, so a yokai or item added since the
    /// save shows up too.
    /// </summary>
    public static Stats LoadStats() {
        Stats stats = null;
        if (File.Exists(PathOf(STATS_FILE))) {
            try {
                stats = (Stats)Read(STATS_FILE);
            } catch (Exception e) {
                Debug.Log("Stats not loaded: " + e.Message);
            }
        }
        if (stats == null) {
            stats = new Stats();
        }
        if (YokaiIndex.yokai != null) {
            AddMissingIds(stats.creaturesVanquished, YokaiIndex.GetIds());
        }
        if (ItemIndex.instance != null) {
            AddMissingIds(stats.foodConsumed, ItemIndex.GetIds(ItemIndex.FOOD_CATEGORY));
            AddMissingIds(stats.powdersConsumed, ItemIndex.GetIds(ItemIndex.POWDERS_CATEGORY));
            AddMissingIds(stats.corpsesConsumed, ItemIndex.GetIds(ItemIndex.CORPSES_CATEGORY));
            AddMissingIds(stats.amuletsCollected, ItemIndex.GetIds(ItemIndex.AMULETS_CATEGORY));
        }
        return stats;
    }

    /// <summary>
    /// Adds each id not yet counted with a count of 0 and keeps the list ordered by id, which is
    /// the order the mortuary draws it in.
    /// </summary>
    private static void AddMissingIds(List<Vector2is> counter, int[] ids) {
        foreach (int id in ids) {
            if (!counter.Exists(pair => pair.x == id)) {
                counter.Add(new Vector2is(id, 0));
            }
        }
        counter.Sort((a, b) => a.x.CompareTo(b.x));
    }
}

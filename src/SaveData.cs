using System;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's settings and records, kept in PlayerPrefs as one JSON text.
/// </summary>
public static class SaveData
{
    /// <summary>NONE and the ten records index 11-entry sprite arrays; MAX is one past the last.</summary>
    public enum TRACK_RECORD
    {
        NONE = 0,
        RANK_01, RANK_02, RANK_03, RANK_04, RANK_05, RANK_06, RANK_07, RANK_08, RANK_09, RANK_10,
        MAX,
    }

    [Serializable]
    public class SystemData
    {
        public string UserName = "";
        public DateTime OldPlayDate;
        public int PlayCount;
        public int CurrentRankingPoint = RankingController.ERROR_SCORE;
        public bool RegisterFlag;
        public TRACK_RECORD TrackRecord;
        public bool BGEnabled = true;
        public bool SEEnabled = true;
    }

    private const string KEY = "SystemSaveData";
    private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { IncludeFields = true };

    public static SystemData SystemSaveData = new SystemData();

    public static void Save()
    {
        Store(KEY, SystemSaveData);
    }

    public static void Load()
    {
        SystemSaveData = Restore<SystemData>(KEY);
    }

    internal static void Store(string key, object data)
    {
        PlayerPrefs.SetString(Property.SaveVersion() + key, JsonSerializer.Serialize(data, s_Options));
        PlayerPrefs.Save();
    }

    /// <summary>What was stored under the key, or fresh data when nothing was.</summary>
    internal static T Restore<T>(string key) where T : new()
    {
        string json = PlayerPrefs.GetString(Property.SaveVersion() + key, "");
        return json == "" ? new T() : JsonSerializer.Deserialize<T>(json, s_Options);
    }
}

using System;

/// <summary>
/// This game's own progress: chosen character, distances, points, levels and the tutorial.
/// </summary>
public static class CustomSaveData
{
    [Serializable]
    public class SaveField
    {
        public int myCharacterID;
        public int highestDistance;
        public int totalDistance;
        public int myHappyPoint;
        /// <summary>One level per character; level 0 is still locked, and the first one starts unlocked.</summary>
        public int[] charactersLv = { 1, 0, 0, 0, 0 };
        public bool HasFinishedTutorial;
        public int totalViewCountTitle;
    }

    private const string KEY = "CustomSaveData";

    public static SaveField save_field = new SaveField();

    public static void Save()
    {
        SaveData.Store(KEY, save_field);
    }

    public static void Load()
    {
        save_field = SaveData.Restore<SaveField>(KEY);
    }
}

using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The saved progress, kept in one JSON file in Application.persistentDataPath. It is read on first
/// use; a missing file gives a new save with only chapter 1, level 1 unlocked.
/// </summary>
public static class DataManager
{
    #region Save
    private const int Chapters = 4;
    private const int LevelsPerChapter = 14;
    private const string FileName = "save.json";

    [Serializable]
    private class SaveData
    {
        public bool firstTime = true;
        public bool muted;
        public LevelSaveData[] levels;
    }

    private static SaveData _save;

    private static string SavePath => Path.Combine(Application.persistentDataPath, FileName);

    private static SaveData Save
    {
        get
        {
            if (_save == null)
            {
                _save = File.Exists(SavePath) ? JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath)) : NewSave();
            }
            return _save;
        }
    }

    private static SaveData NewSave()
    {
        var save = new SaveData { levels = new LevelSaveData[Chapters * LevelsPerChapter] };
        for (int i = 0; i < save.levels.Length; i++)
        {
            save.levels[i] = new LevelSaveData();
        }
        save.levels[0].isUnlocked = true;
        return save;
    }
    #endregion

    #region PublicMethods
    public static bool firstTime
    {
        get => Save.firstTime;
        set => Save.firstTime = value;
    }

    public static bool muted
    {
        get => Save.muted;
        set => Save.muted = value;
    }

    /// <summary>
    /// The saved data of a level, both indices 0-based. Changes to it are written by SaveLevelData.
    /// </summary>
    public static LevelSaveData GetLevelData(int chapter, int level)
    {
        return Save.levels[chapter * LevelsPerChapter + level];
    }

    public static void SaveLevelData()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(Save, true));
    }
    #endregion
}

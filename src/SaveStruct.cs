using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The player's progress: settings, levels and the cuts of every workpiece. Kept in one file under
/// Application.persistentDataPath and loaded from it on first use.
/// </summary>
public static class SaveStruct {
    public class WorkpieceData {
        public string MaterialLocation;
        public Color MaterialColor;
        /// <summary>Per piece id, the radius that each cut ring was cut to.</summary>
        public Dictionary<int, Dictionary<int, float>> Data = new Dictionary<int, Dictionary<int, float>>();

        public WorkpieceData Copy() {
            WorkpieceData copy = (WorkpieceData)MemberwiseClone();
            if (Data != null)
                copy.Data = Data.ToDictionary(piece => piece.Key, piece => piece.Value == null ? null : new Dictionary<int, float>(piece.Value));
            return copy;
        }
    }

    public class LevelData {
        public bool Unlocked;
        public List<WorkpieceData> Workpieces = new List<WorkpieceData>();
    }

    public class SaveData {
        public bool TutorialCompleted;
        public string LatheTheme = "Default";
        public bool LatheKnifePositionShowInch;
        public bool DrawParings = true;
        public List<LevelData> Levels = new List<LevelData>();
    }

    public static int CurrentLevelIndex;
    public static int CurrentWorkpieceIndex;
    public static Vector3 CurrentWorkpieceScale = Vector3.one;

    static SaveData data;
    static string loadedFrom;
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

    static string FilePath {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    public static SaveData Data {
        get {
            if (data == null || loadedFrom != FilePath) {
                loadedFrom = FilePath;
                data = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(loadedFrom), options) : CreateDefault();
            }
            return data;
        }
    }

    /// <summary>Three levels of three workpieces of one wood; the first level is unlocked.</summary>
    static SaveData CreateDefault() {
        SaveData save = new SaveData();
        for (int level = 0; level < 3; level++) {
            LevelData levelData = new LevelData { Unlocked = level == 0 };
            for (int i = 0; i < 3; i++)
                levelData.Workpieces.Add(new WorkpieceData { MaterialLocation = "Materials/Wood", MaterialColor = new Color(0.8f, 0.6f, 0.4f) });
            save.Levels.Add(levelData);
        }
        return save;
    }

    static List<WorkpieceData> CurrentLevelWorkpieces {
        get { return Data.Levels[CurrentLevelIndex].Workpieces; }
    }

    /// <summary>Null when the current level has no workpiece at that index.</summary>
    public static WorkpieceData GetCurrentLevelWorkpieceData(int index) {
        List<WorkpieceData> workpieces = CurrentLevelWorkpieces;
        return index >= 0 && index < workpieces.Count ? workpieces[index] : null;
    }

    public static void SaveCurrentWorkpieceData(Dictionary<int, Dictionary<int, float>> pieces, int index) {
        GetCurrentLevelWorkpieceData(index).Data = pieces;
    }

    /// <summary>
    /// Writes everything. With unlockNextLevel, the next level unlocks once every workpiece of the
    /// current one holds cuts.
    /// </summary>
    public static void Save(bool unlockNextLevel) {
        bool allCut = CurrentLevelWorkpieces.All(w => w.Data != null && w.Data.Values.Any(rings => rings != null && rings.Count > 0));
        if (unlockNextLevel && allCut && CurrentLevelIndex + 1 < Data.Levels.Count)
            Data.Levels[CurrentLevelIndex + 1].Unlocked = true;

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, options));
    }
}

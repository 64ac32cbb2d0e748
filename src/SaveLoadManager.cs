using System.IO;
using UnityEngine;

/// <summary>
/// Writes save files as JSON, one file per name under Application.persistentDataPath.
/// </summary>
public static class SaveLoadManager
{
    /// <summary>
    /// Gives null when there is no file of that name.
    /// </summary>
    public static T LoadGame<T>(string fileName) where T : SaveFileBase
    {
        string path = GetPath(fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        return JsonUtility.FromJson<T>(File.ReadAllText(path));
    }

    public static void SaveGame(SaveFileBase data, string fileName)
    {
        File.WriteAllText(GetPath(fileName), JsonUtility.ToJson(data));
    }

    public static void ClearSaveFile(string fileName)
    {
        File.Delete(GetPath(fileName));
    }

    static string GetPath(string fileName)
    {
        return System.IO.Path.Combine(Application.persistentDataPath, fileName + ".json");
    }
}

/*
 * Copies the lasting fields of Settings, plus FontScaler.fontSizeSettings, to and from a
 * SettingsSave that SaveLoadManager keeps under "Settings"; Awake loads the file into the statics,
 * and SaveSettings builds a fresh save from them.
 */
using UnityEngine;

/// <summary>
/// Keeps the settings across restarts: SaveSettings writes them, and the component reads them
/// back when its scene starts.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    const string SAVE_FILE_NAME = "Settings";

    private void Awake()
    {
        SettingsSave save = SaveLoadManager.LoadGame<SettingsSave>(SAVE_FILE_NAME);
        // With no file yet, the fresh-install defaults stay.
        if (save == null) return;

        Settings.voiceVolume = save.voiceVolume;
        Settings.sfxVolume = save.sfxVolume;
        Settings.musicVolume = save.musicVolume;
        Settings.parentalLock = save.parentalLock;
        Settings.askedToRate = save.askedToRate;
        Settings.readingAssistant = save.readingAssistant;
        FontScaler.fontSizeSettings = save.fontSizeSettings;
    }

    public static void SaveSettings()
    {
        // Each call writes every field, so a field added to SettingsSave must be set here and in
        // Awake, or it stays at its default.
        SettingsSave save = new SettingsSave();
        save.voiceVolume = Settings.voiceVolume;
        save.sfxVolume = Settings.sfxVolume;
        save.musicVolume = Settings.musicVolume;
        save.parentalLock = Settings.parentalLock;
        save.askedToRate = Settings.askedToRate;
        save.readingAssistant = Settings.readingAssistant;
        save.fontSizeSettings = FontScaler.fontSizeSettings;
        SaveLoadManager.SaveGame(save, SAVE_FILE_NAME);
    }
}

/// <summary>
/// Field names are the JSON keys; a key missing from an older file leaves that field at its default
/// when loaded.
/// </summary>
[System.Serializable]
public class SettingsSave : SaveFileBase
{
    public float voiceVolume;
    public float sfxVolume;
    public float musicVolume;
    public bool parentalLock;
    public bool askedToRate;
    public bool readingAssistant;
    public float fontSizeSettings;
}

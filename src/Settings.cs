using Audio;

/// <summary>
/// Game-wide flags and volumes. The lasting ones (volumes, parentalLock, askedToRate,
/// readingAssistant) are saved by SettingsManager; the fields start as on a fresh install.
/// </summary>
public static class Settings
{
    public static bool isPaused = false;
    public static bool isPopUpMenu = false;
    /// <summary>
    /// Whether opening a menu over the story plays the matrix effect.
    /// </summary>
    public static bool playMatrix = true;
    public static bool isGalleryImage = false;

    public static bool parentalLock = true;
    public static bool askedToRate = false;
    public static bool readingAssistant = true;

    public static float voiceVolume = 1f;
    public static float sfxVolume = 1f;
    public static float musicVolume = 1f;

    public static float GetVolume(VolumeType volumeType)
    {
        switch (volumeType)
        {
            case VolumeType.Voice:
                return voiceVolume;
            case VolumeType.SFX:
                return sfxVolume;
            case VolumeType.Music:
                return musicVolume;
        }
        return 1f;
    }
}

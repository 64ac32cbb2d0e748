using UnityEngine;

/// <summary>
/// Font sizes from the screen and the font setting, by the rule TextElement uses: 25 at a
/// 1080-wide portrait screen with the setting in the middle, from 4/5 to 6/5 of that across the
/// setting.
/// </summary>
public static class FontScaler
{
    const float DEFAULT_FONT_SIZE = 25f;
    const float REFERENCE_WIDTH = 1080f;
    const float MIN_FONT_SETTINGS = 4f / 5f;
    const float MAX_FONT_SETTINGS = 6f / 5f;

    /// <summary>
    /// The font setting, 0..1.
    /// </summary>
    public static float fontSizeSettings = 0.5f;

    /// <summary>
    /// The short screen side (no wider than a 16:9 portrait column, as the Scalers measure) over
    /// 1080.
    /// </summary>
    public static float resolutionScale
    {
        get { return Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) / REFERENCE_WIDTH; }
    }

    /// <summary>
    /// overridenFontSize replaces the default 25 when overrideFontSize is set; ignoreFontSettings
    /// leaves the font setting out.
    /// </summary>
    public static float GetFontSize(bool ignoreFontSettings, bool overrideFontSize, float overridenFontSize)
    {
        float size = overrideFontSize ? overridenFontSize : DEFAULT_FONT_SIZE;
        float settingsFactor = ignoreFontSettings ? 1f : Mathf.Lerp(MIN_FONT_SETTINGS, MAX_FONT_SETTINGS, fontSizeSettings);
        return size * resolutionScale * settingsFactor;
    }
}

/// <summary>
/// Which settings slider changed.
/// </summary>
public enum SliderType
{
    SFX,
    MUSIC,
    FONT
}

/// <summary>
/// Who raised a pause event.
/// </summary>
public enum PauseCaller
{
    PauseButton,
    SettingsButton,
    ArrowButton
}

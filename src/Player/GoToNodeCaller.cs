/// <summary>
/// Who asked the node player to jump, which decides how the slider and audio follow.
/// </summary>
public enum GoToNodeCaller
{
    ArrowButton,
    Settings,
    SliderPress,
    SliderRelease,
    TextElement,
    PlayerManager,
    ChoiceElement
}

/// <summary>
/// Layout of a pop-up: a long message, a short one, or a question with several buttons.
/// </summary>
public enum PopUpType
{
    LongText,
    ShortText,
    MultiChoice
}

/// <summary>
/// The action waiting behind the parental gate.
/// </summary>
public enum ParentalEventType
{
    Share,
    Facebook,
    Twitter,
    IAP,
    AskRate,
    MoreGames,
    Close
}

/// <summary>
/// Names of the bonus books unlocked so far, saved as "unlocked".
/// </summary>
[System.Serializable]
public class UnlockContentFile : SaveFileBase
{
    public string[] booksUnlocked = new string[0];
}

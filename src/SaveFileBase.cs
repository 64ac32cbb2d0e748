/// <summary>
/// Base of every file written through SaveLoadManager.
/// </summary>
[System.Serializable]
public class SaveFileBase
{
}

namespace Data
{
    /// <summary>
    /// Side of the screen a row's character stands on.
    /// </summary>
    public enum CharacterLocation
    {
        Left,
        Middle,
        Right
    }
}

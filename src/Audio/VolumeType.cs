namespace Audio
{
    /// <summary>
    /// Which volume setting a source follows.
    /// </summary>
    public enum VolumeType
    {
        Voice,
        SFX,
        Music
    }
}

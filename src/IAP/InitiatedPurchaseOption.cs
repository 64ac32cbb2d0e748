namespace IAP
{
    /// <summary>
    /// How the current purchase started: by the store on its own, by the player, or by a restore.
    /// </summary>
    public enum InitiatedPurchaseOption
    {
        Automatic,
        Manual,
        Restore
    }
}

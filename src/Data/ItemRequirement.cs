namespace Data
{
    /// <summary>
    /// Items a choice needs in the inventory, each at least howMany times.
    /// </summary>
    [System.Serializable]
    public class ItemRequirement
    {
        public ItemSlot[] reqItems = new ItemSlot[0];
    }
}

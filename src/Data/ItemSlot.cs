namespace Data
{
    /// <summary>
    /// A count of one item. A struct, so the inventory's stacks never change the book's own
    /// slots.
    /// </summary>
    [System.Serializable]
    public struct ItemSlot
    {
        public Item item;
        public int howMany;
    }
}

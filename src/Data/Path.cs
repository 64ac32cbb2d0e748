namespace Data
{
    /// <summary>
    /// Where a node leads: the act, chapter and node to go on from, the weight for a random pick
    /// and the items gained on the way.
    /// </summary>
    [System.Serializable]
    public class Path
    {
        public int nodeID;
        public int chapterID;
        public int actID;
        public float probability;
        public ItemSlot[] items = new ItemSlot[0];
    }
}

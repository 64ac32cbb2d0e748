using Data;

namespace Player
{
    /// <summary>
    /// Where the reader is in a book and what they carry. Act and chapter ids index the book's
    /// arrays.
    /// </summary>
    [System.Serializable]
    public class ReadingProgress
    {
        public string bookName;
        public int actId;
        public int chapterId;
        public int nodeId;
        public ItemSlot[] inventory = new ItemSlot[0];
    }
}

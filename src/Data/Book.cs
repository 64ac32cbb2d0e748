using UnityEngine;

namespace Data
{
    /// <summary>
    /// A whole story: its acts and the bonus books that its illustrations unlock. The book's name
    /// is the asset's name.
    /// </summary>
    public class Book : ScriptableObject
    {
        public Act[] acts = new Act[0];
        public BookToUnlock[] booksToUnlock;
    }

    /// <summary>
    /// A bonus book that becomes playable once an illustration with one of unlockIds is shown.
    /// </summary>
    [System.Serializable]
    public class BookToUnlock
    {
        public string unlockedBookName;
        public int[] unlockIds = new int[0];
    }
}

namespace MenuSystem
{
    /// <summary>
    /// Chapters visited (saved under the book's name) and gallery images unlocked (saved as
    /// "Gallery").
    /// </summary>
    [System.Serializable]
    public class GallerySave : SaveFileBase
    {
        public int[] chapterVisited = new int[0];
        public int[] unlocked = new int[0];
    }
}

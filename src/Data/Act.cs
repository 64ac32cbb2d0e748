namespace Data
{
    /// <summary>
    /// A group of chapters; its id is its position in Book.acts.
    /// </summary>
    [System.Serializable]
    public class Act
    {
        public int id;
        public Chapter[] chapters = new Chapter[0];
    }
}

namespace Data
{
    /// <summary>
    /// A word of a node and the story time at which it is read.
    /// </summary>
    [System.Serializable]
    public class Word
    {
        public string word;
        public float time;
    }
}

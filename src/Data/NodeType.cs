namespace Data
{
    public enum NodeType
    {
        Normal,
        Dialogue,
        Choice,
        EndOfChapter,
        EndOfBook,
        Image,
        Illustration
    }
}

/// <summary>
/// The range a position may take on one axis.
/// </summary>
public struct PossiblePosition
{
    public float min;
    public float max;
}

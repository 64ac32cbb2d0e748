/// <summary>
/// Helpers for the plain arrays kept in save files; a null array counts as empty.
/// </summary>
public static class ArrayUtility
{
    public static bool Contains<T>(T[] array, T value)
    {
        if (array == null) return false;
        return System.Array.IndexOf(array, value) >= 0;
    }

    /// <summary>
    /// Gives a new array one longer, with value at the end.
    /// </summary>
    public static T[] Add<T>(T[] array, T value)
    {
        int length = array == null ? 0 : array.Length;
        T[] result = new T[length + 1];
        if (array != null)
        {
            System.Array.Copy(array, result, length);
        }
        result[length] = value;
        return result;
    }
}

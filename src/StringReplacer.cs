using System.Text;

public static class StringReplacer
{
    /// <summary>
    /// Replaces the n[i]-th whitespace-separated word (0-based) with with[i]. The whitespace
    /// between words, line breaks included, is kept as it was. E.g. "a b\nc" with n {2} and
    /// with {"X"} gives "a b\nX".
    /// </summary>
    public static string ReplaceNthWord(string text, int[] n, string[] with)
    {
        StringBuilder result = new StringBuilder(text.Length);
        int wordIndex = 0;
        int i = 0;
        while (i < text.Length)
        {
            if (char.IsWhiteSpace(text[i]))
            {
                result.Append(text[i]);
                i++;
                continue;
            }
            int start = i;
            while (i < text.Length && !char.IsWhiteSpace(text[i]))
            {
                i++;
            }
            int k = System.Array.IndexOf(n, wordIndex);
            if (k >= 0)
            {
                result.Append(with[k]);
            }
            else
            {
                result.Append(text, start, i - start);
            }
            wordIndex++;
        }
        return result.ToString();
    }
}

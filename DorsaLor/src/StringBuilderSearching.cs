using System.Text;

/// <summary>
/// Searches a StringBuilder without turning it into a string first.
/// </summary>
public static class StringBuilderSearching
{
    /// <summary>
    /// Index of the first occurrence of value at or after startIndex, or -1. An empty value is
    /// found at startIndex.
    /// </summary>
    public static int IndexOf(StringBuilder builder, string value, int startIndex = 0)
    {
        int last = builder.Length - value.Length;
        for (int i = startIndex; i <= last; ++i)
        {
            int j = 0;
            while (j < value.Length && builder[i + j] == value[j])
                ++j;
            if (j == value.Length)
                return i;
        }
        return -1;
    }
}

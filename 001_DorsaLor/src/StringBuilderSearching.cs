using System.Text;

/// <summary>
/// Searches a StringBuilder without turning it into a string first.
/// </summary>
public static class StringBuilderSearching
{
    /// <summary>
    /// Index of the first occurrence of value, or -1. An empty value is found at 0.
    /// </summary>
    public static int IndexOf(StringBuilder builder, string value)
    {
        int last = builder.Length - value.Length;
        for (int i = 0; i <= last; ++i)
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

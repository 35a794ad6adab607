// Stands in for the UniClipboard plugin (global class UniClipboard): the game copies a chat message
// with SetText. There is no device clipboard here, so the text is kept in memory.
public static class UniClipboard
{
    private static string s_Text = "";

    public static void SetText(string str)
    {
        s_Text = str ?? "";
    }

    /// <summary>The text set last.</summary>
    internal static string GetText()
    {
        return s_Text;
    }
}

// Stand-in for the clipboard plug-in (a device feature): it keeps the text it is given.
public static class UniClipboard
{
    static string text = string.Empty;
    public static void SetText(string value) { text = value ?? string.Empty; }
    public static string GetText() { return text; }
}

namespace PRINOVEL
{
    /// <summary>
    /// Translation lookup. No translation catalog ships, so every text is its own translation.
    /// </summary>
    public static class GettextCustom
    {
        public static string Get(string text) => text;
    }
}

namespace ModuleAPI.Runtime
{
    /// <summary>
    /// The module's hidden string table: every id answers an empty string.
    /// </summary>
    internal static class HiddenStringTable
    {
        internal static string Get(int id)
        {
            return string.Empty;
        }
    }
}

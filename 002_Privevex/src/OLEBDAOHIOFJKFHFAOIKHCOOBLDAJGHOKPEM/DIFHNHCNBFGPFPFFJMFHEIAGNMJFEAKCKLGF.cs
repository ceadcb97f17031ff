namespace OLEBDAOHIOFJKFHFAOIKHCOOBLDAJGHOKPEM
{
    /// <summary>
    /// The module's hidden string table. Its strings are hidden from a reader and stay hidden:
    /// every id answers an empty string.
    /// </summary>
    internal static class DIFHNHCNBFGPFPFFJMFHEIAGNMJFEAKCKLGF
    {
        internal static string GLNHMJFBLNOHICAMEBKHBONINMAAMNECGLNC(int id)
        {
            return string.Empty;
        }
    }
}

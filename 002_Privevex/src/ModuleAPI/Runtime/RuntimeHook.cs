namespace ModuleAPI.Runtime
{
    /// <summary>
    /// The protection tool's runtime hook. It does nothing.
    /// </summary>
    internal static class RuntimeHook
    {
        internal static void Initialize()
        {
        }
    }
}

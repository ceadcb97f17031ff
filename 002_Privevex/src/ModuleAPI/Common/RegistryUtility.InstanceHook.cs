namespace ModuleAPI.Common
{
    internal partial class RegistryUtility
    {
        /// <summary>
        /// The protection tool's per-instance hook: the same empty hook as InitializeRuntime.
        /// </summary>
        internal static void RegisterInstance(object instance)
        {
            InitializeRuntime();
        }
    }
}

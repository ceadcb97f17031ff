namespace ModuleAPI.Runtime
{
    internal partial class ModuleBootstrap
    {
        /// <summary>
        /// The protection tool's per-instance hook.
        /// </summary>
        internal static void RegisterInstance(object instance)
        {
            RuntimeHook.Initialize();
        }
    }
}

namespace Privevex.Noah.Modules
{
    public sealed partial class Modules
    {
        /// <summary>
        /// The protection tool's per-instance hook.
        /// </summary>
        void AttachToEventCore()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }
    }
}

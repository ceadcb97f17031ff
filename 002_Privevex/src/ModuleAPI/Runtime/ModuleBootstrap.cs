/*
 * Partial class whose Reset method and both constructors are marked NoInlining, so the runtime
 * keeps each of them as a separate call.
 */
using System.Runtime.CompilerServices;


namespace ModuleAPI.Runtime
{
    internal partial class ModuleBootstrap
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Reset()
        {
            initialized = false;
        }
        private static bool initialized;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModuleBootstrap()
        {
            // Every constructed instance passes itself to RegisterInstance before the constructor
            // returns.
            RegisterInstance(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModuleBootstrap()
        {
        }
    }
}

/*
 * Holds the Protocol objects of one Module and links back to that Module through Parent, which
 * only code in this assembly may set. Construction runs the runtime hook setup first and then the
 * instance id lookup on the new collection.
 */
#pragma warning disable
namespace Privevex.Noah.Modules
{

    public partial class Protocols : NoahObjectCollection<Protocol>
    {

        /// <summary>
        /// Null until assembly code assigns it through the internal Parent setter, since the
        /// constructor never sets it.
        /// </summary>
        private Module parent;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Protocols()
        {
            Initialize();
            GetInstanceId(this);
        }

        /// <summary>
        /// Module
        /// </summary>
        public Module Parent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return parent;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set
            {
                parent = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        /// <summary>
        /// Return fixed values and touch no collection state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}

/*
 * Holds one module category as a mutable code and name plus a link to its owning collection. It is
 * built in one of three ways: empty, as a copy of another category, or from a Noah client
 * interface, and each way runs the runtime hook first through the chained parameterless
 * constructor. The client path fetches the instance id from the process holder and reads code and
 * name through static readers that forward it. Outside construction, the parent link is read and
 * changed only through the internal GetParent and SetParent pair, not through the public
 * properties.
 */
namespace Privevex.Noah.Modules
{
	public class ModuleCategory : NoahObjectBase
	{
        private short code;
        private string name;
        /// <summary>
        /// Null for empty and copied categories; set by the client constructor or by SetParent.
        /// </summary>
        private ModuleCategories parent;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModuleCategory()
		{
            CheckRuntime();
		}

        /// <summary>
        /// A copy of the category, in no collection.
        /// </summary>
        public ModuleCategory(ModuleCategory other)
            : this()
        {
            // Reads the other object's fields directly, so a null argument throws
            // NullReferenceException after the hook has already run; the parent link is not
            // copied.
            code = other.code;
            name = other.name;
        }

        /// <summary>
        /// A category of Noah's catalogue.
        /// </summary>
        internal ModuleCategory(Privevex.Noah.ClientIF.IModuleCategory category, ModuleCategories parent)
            : this()
        {
            int instanceId = GetInstanceId(GetProcess());
            // The int is cast to short in the default unchecked context, keeping only the low 16
            // bits, so a client code of 40000 would be stored as -25536.
            code = (short)GetCode(category, instanceId);
            // A non-string result throws InvalidCastException; null is kept as null.
            name = (string)GetName(category, instanceId);
            this.parent = parent;
        }

        public short Code
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return code; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { code = value; }
        }

        public string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return name; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { name = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal ModuleCategories GetParent()
        {
            return parent;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetParent(ModuleCategories value)
        {
            // Only replaces the stored link; it does not add this category to the new collection
            // or remove it from the old one.
            parent = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CheckRuntime()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcess()
        {
            return ModuleProcessHolder.GetInstance();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetInstanceId(object process)
        {
            return ((ModuleNoahClientProcess)process).InstanceId;
        }

        /// <summary>
        /// Each of these readers casts the argument to the client interface IModuleCategory and
        /// passes instanceId through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetCode(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IModuleCategory)category).Code(instanceId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetName(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IModuleCategory)category).Name(instanceId);
        }
    }
}

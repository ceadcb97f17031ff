/*
 * Wraps one action category read from a Noah client interface into an object whose values never
 * change. Construction runs the runtime hook first through the chained parameterless constructor.
 * It then looks up the client instance id from the process holder and reads code, description,
 * ear, icon path and name through static readers that forward that id. The values are copied into
 * readonly fields once, so the public getters return that snapshot and never query the client
 * again.
 */
namespace Privevex.Noah.Modules
{
	public class ActionCategory : NoahObjectBase
	{
        private readonly short code;
        private readonly string description;
        private readonly short ear;
        private readonly string iconPath;
        private readonly string name;
        /// <summary>
        /// The owning collection given at construction; this class only stores it and does not add
        /// itself to it.
        /// </summary>
        private readonly ActionCategories parent;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ActionCategory()
		{
            // Runs the hook before any field is set; with this constructor alone the fields keep
            // their defaults, 0 for the shorts and null for the strings.
            CheckRuntime();
		}

        /// <summary>
        /// A category of Noah's catalogue.
        /// </summary>
        internal ActionCategory(Privevex.Noah.ClientIF.IActionCategory category, ActionCategories parent)
            : this()
        {
            // The id is fetched once and reused for all five reads, so every value is read with
            // the same instance id; GetInstanceId throws InvalidCastException if the holder
            // returns something other than a ModuleNoahClientProcess.
            int instanceId = GetInstanceId(GetProcess());
            // The explicit cast to short keeps only the low 16 bits in the default unchecked
            // context, so a client code of 70000 would be stored as 4464; ear below is narrowed
            // the same way.
            code = (short)GetCode(category, instanceId);
            // Casting the object result to string keeps null as null but throws
            // InvalidCastException for any non-string value; icon path and name behave alike.
            description = (string)GetDescription(category, instanceId);
            ear = (short)GetEar(category, instanceId);
            iconPath = (string)GetIconPath(category, instanceId);
            name = (string)GetName(category, instanceId);
            this.parent = parent;
        }

        public short Code
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return code; }

        }

        public string Description
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return description; }

        }

        public short Ear
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ear; }

        }

        public string IconPath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return iconPath; }

        }

        public string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return name; }

        }

        /// <summary>
        /// Returns the collection passed to the constructor, or null when only the parameterless
        /// constructor was used.
        /// </summary>
        public ActionCategories Parent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return parent; }

        }

        /// <summary>
        /// Both constructors reach this through the parameterless one, so the hook has run before
        /// any value is read from the client.
        /// </summary>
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
        /// These readers cast the argument to IActionCategory and pass instanceId through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetCode(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IActionCategory)category).Code(instanceId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDescription(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IActionCategory)category).Description(instanceId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetEar(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IActionCategory)category).Ear(instanceId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetIconPath(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IActionCategory)category).IconPath(instanceId);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetName(object category, int instanceId)
        {
            return ((Privevex.Noah.ClientIF.IActionCategory)category).Name(instanceId);
        }
    }
}

using System.Runtime.CompilerServices;

namespace Privevex.Noah.Modules
{
	public partial class ActionCategories : NoahObjectCollection<ActionCategory>
	{
		/// <summary>
		/// NoInlining keeps this constructor a separate call frame, so it is never merged into its
		/// callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ActionCategories()
		{
            // The static start-up step runs first, before this collection is passed to the
            // instance overload.
            InitializeRuntime();
            InitializeRuntime(this);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            // Every new collection reaches this call through its constructor.
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }
	}
}


/*
 * Declares the part of the module-category collection that runs the runtime hook on construction,
 * and a generic factory that hands out one shared instance per type argument. The factory's nested
 * Holder keeps that instance in a static readonly field, so every Create call for the same T
 * returns the same object.
 */
namespace Privevex.Noah.Modules
{
	public partial class ModuleCategories : NoahObjectCollection<ModuleCategory>
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ModuleCategories()
		{
            CheckRuntime();
            // Passes the new collection to the per-instance hook; the constructor is internal,
            // so only this assembly creates collections.
            RegisterInstance(this);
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
	}
}

namespace ModuleAPI.Settings
{
    static internal class InstanceFactory<T> where T : new()
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static T Create()
        {
            // The runtime runs Holder's type initializer once and thread-safely, so new T() runs
            // at most once per T; since Holder has no static constructor, that may happen at any
            // time up to the first access.
            return Holder.Instance;
        }

        private class Holder
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Holder()
            {
                // Runs only when a Holder object itself is constructed; creating the static
                // Instance does not pass through this constructor.
                global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            }

            internal static readonly T Instance = new T();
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
        }
    }
}

/*
 * Combines the chain collection with sorted insertion. Add places items by CompareTo, and the
 * inherited HandleRequest asks them from the highest index down, so the item that compares
 * greatest is offered a request first. This class derives from the chain collection, not the
 * sorted one, so it carries its own copy of the same binary-search insertion.
 */
namespace Privevex.Noah.Modules
{
    /// <summary>
    /// 항목 중에 IChain 인터페이스를 구현한 항목을 포함한 정렬 객체 컬렉션 입니다.
    /// </summary>
    /// <typeparam name="T">항목 형식 입니다.</typeparam>
    /// <typeparam name="P">상위 객체 형식 입니다.</typeparam>
    public abstract class NoahSortedObjectCollectionWithChain<T, P>
        : NoahObjectCollectionWithChain<T, P> where T : NoahObjectBase, System.IComparable<T>, IChain
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NoahSortedObjectCollectionWithChain()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected NoahSortedObjectCollectionWithChain(P parent)
        {
            // The implicit base() call has already run the chain collection's parameterless
            // constructor, which also initializes the hook; Parent is then assigned here.
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            Parent = parent;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InsertSorted(T item)
        {
            if (items.Count == 0)
            {
                items.Add(item);
                return;
            }
            // Items greater than the last are appended directly; anything else, including an item
            // equal to the last, goes through the search.
            if (item.CompareTo(items[items.Count - 1]) > 0)
            {
                items.Add(item);
                return;
            }
            int low = 0;
            int high = items.Count - 1;
            // With [10] and item 10, low and high are both 0, so the loop is skipped and 10 <= 10
            // inserts the new item at index 0, before the existing one.
            while (high - low > 1)
            {
                int middle = low + (high - low) / 2;
                int comparison = item.CompareTo(items[middle]);
                if (comparison == 0)
                {
                    items.Insert(middle, item);
                    return;
                }
                if (comparison < 0)
                {
                    high = middle;
                }
                else
                {
                    low = middle;
                }
            }
            if (item.CompareTo(items[low]) <= 0)
            {
                items.Insert(low, item);
                return;
            }
            items.Insert(low + 1, item);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected internal override void Add(T item)
        {
            // Inserts first, then calls UpdateFilteredCollection with the item already at its
            // sorted index.
            InsertSorted(item);
            UpdateFilteredCollection();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NoahSortedObjectCollectionWithChain()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            // Each pair of T and P gets a logger separate from the one held by the base chain
            // collection.
            NoahSortedObjectCollectionWithChain<T, P>.log = global::log4net.LogManager.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// 로그 입니다.
        /// </summary>
        private static readonly log4net.ILog log;
    }
}

/*
 * Keeps items ordered by their own CompareTo by placing each added item at its sorted position
 * rather than at the end. InsertSorted appends directly when it can and otherwise binary-searches
 * for the position.
 */
namespace Privevex.Noah.Modules
{
    /// <summary>
    /// 노아 시스템의 정렬된 객체 컬렉션의 기본 형식 입니다.
    /// </summary>
    /// <typeparam name="T">항목 형식 입니다.</typeparam>
    public abstract class NoahSortedObjectCollection<T> : NoahObjectCollection<T>
        where T : NoahObjectBase, System.IComparable<T>
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InsertSorted(T item)
        {
            if (items.Count == 0)
            {
                items.Add(item);
                return;
            }
            // An item greater than the last is appended without searching; an item equal to the
            // last falls through and ends up before it.
            if (item.CompareTo(items[items.Count - 1]) > 0)
            {
                items.Add(item);
                return;
            }
            int low = 0;
            int high = items.Count - 1;
            // The loop keeps item <= items[high] and narrows until low and high are adjacent or
            // equal. With [10, 20, 30] and item 25: middle 1 compares greater, so low becomes 1
            // and the loop ends with low 1 and high 2.
            while (high - low > 1)
            {
                // Computes the midpoint without adding low and high, which could overflow for very
                // large counts.
                int middle = low + (high - low) / 2;
                int comparison = item.CompareTo(items[middle]);
                if (comparison == 0)
                {
                    // An equal item goes before the equal element that was found, not necessarily
                    // before all equal ones.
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
            // Continuing the example: 25 is not <= 20, so it goes to index 2, giving [10, 20, 25,
            // 30]. An item 5 would have set high to 1 and be inserted at index 0.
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
            InsertSorted(item);
            // Runs after insertion, so it is called with the item already at its sorted index.
            UpdateFilteredCollection();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected NoahSortedObjectCollection()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NoahSortedObjectCollection()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            NoahSortedObjectCollection<T>.log = global::log4net.LogManager.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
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

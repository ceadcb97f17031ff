/*
 * Keeps chain items tied to a parent object and offers a request to them one by one until one
 * accepts it. HandleRequest walks the items from the highest index down and stops at the first
 * item whose own HandleRequest returns true. An empty collection counts as handled. The parent is
 * stored and exposed to subclasses but not read by this class. Each closed generic type gets its
 * own static logger from its static constructor.
 */
namespace Privevex.Noah.Modules
{
    /// <summary>
    /// 항목 중에 IChain 인터페이스를 구현한 항목을 포함한 객체 컬렉션 입니다.
    /// </summary>
    /// <typeparam name="T">항목 형식 입니다.</typeparam>
    /// <typeparam name="P">상위 객체 형식 입니다.</typeparam>
    public abstract class NoahObjectCollectionWithChain<T, P>
        : NoahObjectCollection<T> where T : NoahObjectBase, IChain
    {
        /// <summary>
        /// 상위 객체 입니다.
        /// </summary>
        private P parent;

        /// <summary>
        /// 상위 객체 입니다.
        /// </summary>
        protected internal P Parent
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return parent;
            }
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set
            {
                parent = value;
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NoahObjectCollectionWithChain()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected NoahObjectCollectionWithChain(P parent)
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            Parent = parent;
        }

        /// <summary>
        /// 항목 객체 컬렉션에서 INCEventArgs에 대한 IChain.HandleRequest()를 호출한 결과가 참인 항목을 찾습니다.
        /// </summary>
        /// <param name="args">INCEventArgs 입니다.</param>
        /// <returns>IChain.HandleRequest()를 호출한 결과가 참인 항목이 존재하거나 항목이 없으면 참 입니다.</returns>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HandleRequest(global::Privevex.Noah.ClientIF.INCEventArgs args)
        {
            bool result = false;
            int count = items.Count;
            // With no items the method returns true without asking anyone.
            if (count == 0)
            {
                if (NoahObjectCollectionWithChain<T, P>.log.IsDebugEnabled)
                {
                    NoahObjectCollectionWithChain<T, P>.log.Debug(global::ModuleAPI.Runtime.HiddenStringTable.Get(2506));
                }
                return true;
            }
            if (NoahObjectCollectionWithChain<T, P>.log.IsDebugEnabled)
            {
                // Logs the type of the item that is asked first, the one at the highest index.
                NoahObjectCollectionWithChain<T, P>.log.DebugFormat(global::ModuleAPI.Runtime.HiddenStringTable.Get(2578), items[count - 1].GetType());
            }
            int index = count;
            // index-- > 0 compares before it decrements: with three items the body sees indexes 2,
            // 1 and 0, and the test fails once index is 0.
            while (index-- > 0)
            {
                result = items[index].HandleRequest(args);
                if (NoahObjectCollectionWithChain<T, P>.log.IsDebugEnabled)
                {
                    NoahObjectCollectionWithChain<T, P>.log.DebugFormat(global::ModuleAPI.Runtime.HiddenStringTable.Get(2620), result);
                }
                // The first true ends the walk, so items at lower indexes are not asked.
                if (result)
                {
                    return result;
                }
            }
            // Reached only when every item returned false, so this is false.
            return result;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static NoahObjectCollectionWithChain()
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
            // Static fields of a generic type are separate for each closed type, so each pair of T
            // and P gets its own logger here.
            NoahObjectCollectionWithChain<T, P>.log = global::log4net.LogManager.GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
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

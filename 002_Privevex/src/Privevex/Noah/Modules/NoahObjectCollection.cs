/*
 * Keeps NoahObjectBase items in a full list and, while a filter predicate is set, also in a second
 * list holding only the items that match it. Add, the indexer setter, both Remove overloads,
 * RemoveAt and UpdateLastItemOcurrence each rebuild that second list after changing the full one.
 * The indexer getter, Count and enumeration read the filtered list while a predicate is set and
 * the full list otherwise. Lookups by Id take the last match, so several items may share an Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace Privevex.Noah.Modules
{
    public abstract class NoahObjectCollection<T>
        : IEnumerable<T> where T : NoahObjectBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Predicate<T> filterPredicate;
        protected List<T> items = new List<T>();
        /// <summary>
        /// Guards changes that a collection makes in several steps.
        /// </summary>
        protected readonly object syncRoot = new object();
        protected List<T> filteredItems;

        /// <summary>
        /// Builds a fresh list of every match on each call. With no predicate the old filtered list
        /// is left as it is and is simply not read.
        /// </summary>
        protected void UpdateFilteredCollection()
        {
            if (filterPredicate != null)
                this.filteredItems = this.items.FindAll(this.filterPredicate);
        }

        protected internal Predicate<T> FilterPredicate 
        { 
            get { return filterPredicate; }
            // Applying the predicate as soon as it is set means the filtered list exists before
            // any read uses it.
            set { filterPredicate = value; UpdateFilteredCollection(); }
        }

        /// <summary>
        /// The getter indexes the filtered view when a predicate is set, but the setter always
        /// indexes the full list. With items A, B, C and a filter that keeps B and C, this[0] reads
        /// B, yet this[0] = X replaces A.
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                if (filterPredicate != null)
                    return filteredItems[index];
                else
                    return items[index];
            }

            internal set
            {
                items[index] = value;
                this.UpdateFilteredCollection();
            }
        }

        protected internal virtual void Add(T item)
        {
            items.Add(item);
            this.UpdateFilteredCollection();
        }

        /// <summary>
        /// Replaces the last item whose Id matches. If no item matches, FindLastIndex returns -1
        /// and the assignment throws.
        /// </summary>
        internal void UpdateLastItemOcurrence(T item)
        {
            var index = items.FindLastIndex(noahObject => noahObject.Id == item.Id);
            items[index] = item;
            this.UpdateFilteredCollection();
        }

        protected internal virtual bool Remove(T item)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Removing {0} {1}", item.GetType(), item.Id);

                var result = items.Remove(item);

                if (result)
                    UpdateFilteredCollection();

                return result;
            }
            finally 
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Removed {0} {1}", item.GetType(), item.Id);
            }
        }

        protected internal virtual void Remove(int id)
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("Removing {0}", id);

            // Searches the full list, so an item that the filter hides is still removed.
            var item = Get(id, false);

            if (item != null)
            {
                this.items.Remove(item);

                this.UpdateFilteredCollection();
            }

            if (log.IsDebugEnabled)
                log.DebugFormat("TCP_IP didn't find message {0} to be removed", id);
        }

        protected internal virtual void RemoveAt(int index)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Removing index {0}", index);

                this.items.RemoveAt(index);

                this.UpdateFilteredCollection();
            }
            finally
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Removed index {0}", index);
            }
        }

        /// <summary>
        /// FindLast scans from the end, so among items that share an Id the one nearest the end of
        /// the list is returned. It returns null when nothing matches.
        /// </summary>
        protected internal T Get(int id, bool searchInFilteredItemsOnly)
        {
            if (searchInFilteredItemsOnly && FilterPredicate != null)
                return filteredItems.FindLast(noahObject => id == noahObject.Id);
            return items.FindLast(noahObject => id == noahObject.Id);
        }

        public int Count
        {
            get { return filterPredicate == null ? items.Count : filteredItems.Count; }
        }

        public virtual IEnumerator<T> GetEnumerator()
        {
            if (filterPredicate == null && items != null)
                return items.GetEnumerator();
            return filteredItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (filterPredicate == null)
                return items.GetEnumerator();
            return filteredItems.GetEnumerator();
        }
    }
}

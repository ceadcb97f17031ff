#region Using directives

using System;





#endregion

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Main purpose of this class is to handle requests of the NOAH server and find the
    /// <see cref="IChain"/> for further processing of the requests.
    /// </summary>
    /// <remarks>To be able to handle any request from server (especially NCEvent) IChain handlers should be provided.
    /// </remarks>
    public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
    {
    }
    
    /// <summary>
    /// Implements functions related to list of Module objects.
    /// </summary>
    /// <remarks>
    /// Wrapper around NOAH-API. 
    /// <para>Modules can filter the list without knowledge about API or NOAH.</para>
    /// </remarks>
    public sealed partial class Modules: NoahObjectCollection<Module>
    {
        /// <summary>
        /// The filter for get modules.
        /// </summary>
        /// <remarks>Note that only one filter can be applied to this list.</remarks>
        ModuleFilter moduleFilter;
        /// <summary>
        /// Object allows to make Modules locked between methods.
        /// </summary>
        readonly object syncRoot;

        /// <summary>
        /// Keeps the stored filter and the FilterPredicate in step under one lock, so a reader
        /// never sees one changed without the other.
        /// </summary>
        void DoFilter(ModuleFilter value)
        {
            // Monitor locks are reentrant, so the setter can call this while already holding
            // syncRoot without deadlocking.
            lock (syncRoot)
            {
                moduleFilter = value;
                // A null filter also clears FilterPredicate, so no stale predicate from an earlier
                // filter stays in use.
                if (value != null)
                    FilterPredicate = value.IsMatch;
                else
                    FilterPredicate = null;
            }
        }
        /// <summary>
        /// Gets or sets the actions filter.
        /// </summary>
        /// <value>A module filter, which show what types of modules should be included to list.</value>
        /// <remarks>Note that only one filter can be applied to this list and setting new filter is fine.</remarks>
        public ModuleFilter Filter
        {
            get 
            {
                lock (syncRoot)
                {
                    return moduleFilter;
                }
            }
            set
            {
                lock (syncRoot)
                {
                    if (value != null)
                    {
                        // The filter is told its owning list before its Filter method becomes the
                        // predicate.
                        value.Parent = this;
                        moduleFilter = value;
                        DoFilter(value);
                    }
                    else
                    {
                        // Setting null detaches the current filter; the old filter's Parent is
                        // left as it was.
                        moduleFilter = null;
                        DoFilter(null);
                    }
                }
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Modules"/> class.
        /// </summary>
        public Modules()
            : base()
        {
            // syncRoot must be assigned before anything else runs, since lock on a null object
            // throws ArgumentNullException.
            syncRoot = new object();
            
            AttachToEventCore();
        }
    }

}

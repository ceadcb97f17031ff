using System.Collections.Generic;

namespace ModuleAPI.Contracts
{
    #region INTERFACES

    /// <summary>  Encapsulated Enumeration </summary>
    internal interface IEntryList : IEnumerable<EFDJJEFELMLANECHALIJMMPAEFGJCNFBLCAG>
    {
        /// <summary>
        /// Count and the indexer give positional access alongside enumeration.
        /// </summary>
        int Count { get; }
        EFDJJEFELMLANECHALIJMMPAEFGJCNFBLCAG this[int index] { get; }
    }

    #endregion
}

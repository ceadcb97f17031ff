/*
 * A read-only indexed sequence of IEntry items that also supports foreach through
 * IEnumerable<IEntry>.
 */
using System.Collections.Generic;

namespace ModuleAPI.Contracts
{
    #region INTERFACES

    /// <summary>  Encapsulated Enumeration </summary>
    internal interface IEntryList : IEnumerable<IEntry>
    {
        int Count { get; }
        IEntry this[int index] { get; }
    }

    #endregion
}

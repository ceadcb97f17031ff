/*
 * Exposes DataType items by index and count; non-generic foreach yields object.
 */
using Privevex.Noah.Modules;

namespace ModuleAPI.Contracts
{
    internal interface IDataTypeCollection : System.Collections.IEnumerable
    {
        DataType this[int index] { get; }
        int Count { get; }
    }
}

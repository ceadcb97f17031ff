/*
 * Defines a transaction that holds items, files and status updates, exposes its state and order
 * type, and creates orders and status updates; most values are object, so callers cast.
 */
using System.Collections.ObjectModel;
using Privevex.Noah.Common;

namespace ModuleAPI.Contracts
{
    /// <summary>  Base Transaction Member Interface. </summary>
    internal interface ITransaction
    {
        int AttachActionItem(object item);
        object AttachFileItem(string fileName);
        /// <summary>
        /// State is read-only, so ChangeState is this contract's only way to alter it.
        /// </summary>
        void ChangeState(StateType state);
        void RemoveItem(object item);
        ReadOnlyCollection<object> GetItems();
        void AttachStatusUpdate(object status);
        object GetAction();
        object CreateProductOrder(string productId);
        object CreateStatusUpdate(object order, StatusUpdateType statusType, string statusText);
        object ConnectionInfo { get; set; }
        int Id { get; }
        bool IsUnBoundTransaction { get; }
        StateType State { get;}
        TransactionOrderType TransactionOrderType { get;}
        UserType UserType { get; }
    }
}

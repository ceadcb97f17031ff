/*
 * Describes a connection that is opened with untyped information and an Id. It then creates,
 * finds, cancels and removes transactions, submits requests, and handles untyped request and
 * response objects.
 */
using Privevex.Noah.Common;

namespace ModuleAPI.Contracts
{
    internal interface ITransactionConnection
    {
        ITransactionSession CreateSession();

        /// <summary>
        /// Connect takes untyped connection information, so there is no compile-time check of its
        /// shape.
        /// </summary>
        void Connect(object connectionInformation, int Id);

        ITransaction CreateTransaction(bool isRequest, TransactionOrderType transactionOrderType, string eventType);

        ITransaction GetTransaction(int portNumber);

        void RemoveTransaction(int portNumber);

        void Disconnect();

        void CancelTransaction(int id);

        int SubmitRequest(object reqestEntry);

        ITransaction GetTransactionByUrl(object url);

        void HandleResponse(object httpResponse);

        void HandleRequest(object httpRequest);

        bool IsValidUrl(string url);

        int TransactionCount { get; }
        UserType UserType { get; }
        string ServerUrl { get; }
        bool IsConnected { get; }
        bool IsBusy { get; }
    }
}

namespace ModuleAPI.Contracts
{
    /// <summary>
    /// An entry of an IEntryList. No member of it is used.
    /// </summary>
    internal interface IEntry
    {
    }

    /// <summary>
    /// The session that ITransactionConnection.CreateSession hands out. No member of it is used.
    /// </summary>
    internal interface ITransactionSession
    {
    }
}

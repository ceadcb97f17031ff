namespace Privevex.Noah.Common
{
    /// <summary>
    /// The Current State of a transaction
    /// </summary>
    public enum StateType 
    {
        /// <summary>
        /// Undefined is -1 so that the default value 0 is Draft, not an unset state.
        /// </summary>
        Undefined = -1,
        Draft = 0, 
        Closed = 1, 
        Queued = 2, 
        Open = 3, 
        Cancelled = 4, 
    }
}

namespace Privevex.Noah.Common
{
    /// <summary>
    /// The User accounting status
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Not Set
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Legacy Paper Based
        /// </summary>
        Traditional = 0,
        /// <summary>
        /// Combination Paper and Electronic  - Ordering Paper and Invoice Electronic
        /// </summary>
        Transitional = 1,
        /// <summary>
        /// Legacy Electronic
        /// </summary>
        Electronic = 2
    }
}

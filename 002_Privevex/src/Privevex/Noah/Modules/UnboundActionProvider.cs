namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Implements IUnboundActionProvider and adds no members of its own.
    /// </summary>
    internal class UnboundActionProvider : IUnboundActionProvider
    {
        public UnboundActionProvider()
        {
        }
    }
}

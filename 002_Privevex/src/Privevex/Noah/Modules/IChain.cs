/*
 * Contract for handlers that receive INCEventArgs and report a bool result.
 */
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    public interface IChain
    {
        bool HandleRequest(INCEventArgs args);
    }
}

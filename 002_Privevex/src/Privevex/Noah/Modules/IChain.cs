using Privevex.Noah.Common;
using Privevex.Noah.ClientIF;
using TRA = System.Globalization.CultureInfo;
using log4net;

namespace Privevex.Noah.Modules
{
    public interface IChain
    {
        /// <summary>
        /// Returns true when this link handled the request, so the chain can stop passing it on.
        /// </summary>
        bool HandleRequest(INCEventArgs args);
    }
}

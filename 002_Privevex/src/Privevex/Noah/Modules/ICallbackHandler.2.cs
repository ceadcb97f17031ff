using Privevex.Noah;
using Privevex.Noah.ClientIF;
using Privevex.Noah.DataIF;
using log4net;
using TRA = System.Globalization.CultureInfo;
using util = Privevex.Noah.Util;

namespace Privevex.Noah.Modules
{
    /// <summary>  Used for Module to Control Callbacks </summary>
    public interface ICallbackHandler
    {
        /// <summary>
        /// Returning false keeps the current patient in place; the host is expected to ask before
        /// switching.
        /// </summary>
        bool CanSwitchPatient();
        /// <summary>
        /// Returning false asks the host to keep this module connected.
        /// </summary>
        bool AcceptToDisconnect();
    }
}

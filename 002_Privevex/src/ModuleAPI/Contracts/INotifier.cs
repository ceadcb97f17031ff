using System;
using Privevex.Noah;
using CMNAUTIL = Privevex.Noah.Util; 
using util = Privevex.Noah.Util;

namespace ModuleAPI.Contracts
{
    /// <summary>
    /// A single event through which changes are reported to listeners.
    /// </summary>
    internal interface INotifier
    {
        event EventHandler Notify;
    }
}

/*
 * Returns one UnboundAction for an unsigned id through an out parameter.
 */
using Privevex.Noah.Modules;

namespace ModuleAPI.Contracts
{
    internal interface IUnboundActionSource
    {
        void GetUnboundAction(uint id, out UnboundAction action);
    }
}

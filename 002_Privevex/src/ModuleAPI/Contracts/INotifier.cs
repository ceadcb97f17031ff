/*
 * A minimal contract with one event, Notify, using the plain EventHandler signature.
 */
using System;

namespace ModuleAPI.Contracts
{
    internal interface INotifier
    {
        event EventHandler Notify;
    }
}

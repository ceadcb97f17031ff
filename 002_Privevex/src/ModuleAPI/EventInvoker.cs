using System;
using System.Runtime.Remoting.Messaging;
using log4net;

namespace ModuleAPI
{
    /// <summary>
    /// Invokes every subscriber of an event separately so that one failing
    /// subscriber does not prevent the others from being called.
    /// </summary>
    internal class EventInvoker
    {
        /// <summary>
        /// log4net.ILog
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Calls each delegate in the invocation list of the handler with the given arguments.
        /// </summary>
        public static void RaiseEvent(object handler, params object[] args)
        {
            // A null handler means the event has no subscribers.
            if (handler == null)
                return;

            if (log.IsDebugEnabled)
                log.Debug("");

            // A non-delegate handler throws InvalidCastException here, outside any catch. The list
            // is a snapshot, so changes to the subscriptions during delivery do not affect this
            // call.
            Delegate[] invocationList = ((Delegate)handler).GetInvocationList();
            foreach (Delegate subscriber in invocationList)
            {
                InvokeSubscriber(subscriber, args);
            }
        }

        /// <summary>
        /// Calls a single subscriber and logs any exception it throws.
        /// </summary>
        [OneWay]
        private static void InvokeSubscriber(Delegate subscriber, object[] args)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("{0}", subscriber.Method.Name);

                // DynamicInvoke wraps a subscriber's exception in TargetInvocationException, so
                // the logged error holds the real failure as its inner exception. Wrong argument
                // counts or types also throw here.
                subscriber.DynamicInvoke(args);
            }
            catch (Exception ex)
            {
                // Catching and only logging lets the caller's loop go on to the remaining
                // subscribers.
                log.Error(ex);
            }
        }
    }
}

/*
 * Relays the IMSCallBack calls to the ICallbackHandler given at construction. It derives from
 * MarshalByRefObject so the calls can come from another application domain through a proxy. Each
 * relay writes a debug line before and after calling the handler. Any exception from the handler
 * becomes a fatal log entry and a false answer.
 */
using System;
using System.Reflection;
using Privevex.Noah.ClientIF;
using log4net;

namespace Privevex.Noah.Modules
{
    class IMCAPIMediator : MarshalByRefObject, IMSCallBack
    {
        private static readonly ILog logger;

        static IMCAPIMediator()
        {
            logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        private readonly ICallbackHandler callbackHandler;

        public IMCAPIMediator(ICallbackHandler callbackHandler)
        {
            this.callbackHandler = callbackHandler;
        }

        /// <summary>
        /// Returning null gives the object an unlimited remoting lifetime, so the caller's proxy
        /// does not expire while idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public bool CanSwitchPatient()
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("{0}: enter", MethodBase.GetCurrentMethod().Name);

                return callbackHandler.CanSwitchPatient();
            }
            catch (Exception ex)
            {
                // A failing handler answers false, so the caller gets a refusal instead of the
                // exception.
                logger.Fatal(ex);
                return false;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("{0}: enter", MethodBase.GetCurrentMethod().Name);
            }
        }

        public bool AcceptToDisconnect()
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("{0}: enter", MethodBase.GetCurrentMethod().Name);

                return callbackHandler.AcceptToDisconnect();
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                return false;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("{0}: enter", MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}

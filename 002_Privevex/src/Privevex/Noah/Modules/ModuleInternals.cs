using System;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules.ModuleInternals
{
	/// <summary>
	/// Hands Noah's events on to the module's event publisher.
	/// </summary>
	internal class EventForwarder
	{
		private readonly EventPublisher publisher;

		internal EventForwarder(EventPublisher publisher)
		{
			this.publisher = publisher;
		}

		internal bool Forward(INCEventArgs args)
		{
			publisher.Store(args);
			return true;
		}
	}

	/// <summary>
	/// The object through which Noah calls back into the module across the remoting boundary.
	/// </summary>
	internal class CallbackSink : MarshalByRefObject
	{
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	/// <summary>
	/// The process's registration with Noah: the first one loads the connection with the event
	/// handler, the module id and the module's callback handler; it lasts while the connection is
	/// loaded, so a module connects again once the connection was shut down.
	/// </summary>
	internal class CallbackRegistry
	{
		internal delegate bool CallbackHandlerDelegate(INCEventArgs args);

		internal static readonly CallbackRegistry Instance = new CallbackRegistry();

		private readonly object syncRoot = new object();

		internal bool IsRegistered
		{
			get { return ModuleProcessHolder.GetInstance().IsLoaded; }
		}

		internal void Register(CallbackHandlerDelegate handler, int callbackId, ICallbackHandler callbackHandler)
		{
			lock (syncRoot)
			{
				if (IsRegistered)
				{
					return;
				}
				ModuleProcessHolder.GetInstance().Load(new ModuleNoahClientProcess.INCEventArgsCallBack(handler), callbackId, callbackHandler);
			}
		}
	}
}

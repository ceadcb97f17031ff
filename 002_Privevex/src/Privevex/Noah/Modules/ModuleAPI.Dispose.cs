using System;
using System.Threading;
using System.Runtime.CompilerServices;


namespace Privevex.Noah.Modules
{
	/// <summary>
	/// External module interface
	/// </summary>
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
#region PRIVATE_METHODS
		[MethodImpl(MethodImplOptions.NoInlining)]
		void Dispose(bool disposing)
		{
			bool lockTaken;
			object lockObject = null;

			try
			{
				if (logger.IsInfoEnabled)
				{
					logger.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
				}

				// This flag is cleared on every call, before the disposed check.
				initialized = false;

				// The flag is set only after the whole cleanup succeeds, so a throw from
				// unregistering leaves it false and a later call runs the cleanup again.
				if (!disposed)
				{
					if (disposing)
					{
						lockTaken = false;
						try
						{
							// Taking Connection.ModuleSyncRoot keeps other users of the connection from
							// running while it is unregistered and closed.
							Monitor.Enter(lockObject = Connection.ModuleSyncRoot, ref lockTaken);

							if (Connection.IsLoaded)
							{
								try
								{
									try
									{
										if (Connection.NoahClient != null)
										{
											//Release resources held by managed objects
											Connection.NoahClient.UnregisterModule(Connection.InstanceId, moduleHandle);
										}
									}
									catch (Exception ex)
									{
										logger.Error(ex);
										throw;
									}
								}
								finally
								{
									// The connection is closed even when unregistering throws;
									// that exception is logged and rethrown after the close.
									Connection.Dispose();
								}
							}

							if (launchInfo != null)
							{
								launchInfo.ModuleInfo = null;
								launchInfo.ActionSettings = null;
								launchInfo.ModuleCommands = null;
							}
						}
						finally
						{
							if (lockTaken)
							{
								Monitor.Exit(lockObject);
							}
						}
					}

					// Logging is skipped during process shutdown, when the logger may already be
					// torn down.
					if (!Environment.HasShutdownStarted)
					{
						if (logger.IsInfoEnabled)
						{
							logger.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
						}
					}
					else if (logger.IsInfoEnabled)
					{
						logger.InfoFormat("FNCDPPJOLOHEBJNJIIGMEPLDEPOFMIKJPJFN.", new object[0]);
					}

					disposed = true;
				}

				// A forced generation 2 collection runs on every call, including repeated ones
				// after cleanup has finished.
				GC.Collect(2, GCCollectionMode.Forced);
			}
			catch (Exception ex)
			{
				if (!Environment.HasShutdownStarted)
				{
					logger.Error(ex);
				}
				throw;
			}
			finally
			{
				if (!Environment.HasShutdownStarted && logger.IsInfoEnabled)
				{
					logger.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
				}
			}
		}
#endregion
	}
}

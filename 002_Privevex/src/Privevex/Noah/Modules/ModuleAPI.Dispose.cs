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
				if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsInfoEnabled)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
				}

				// This flag is cleared on every call, before the disposed check.
				GADKHMLKKPGHFHBFGMGKAGOGNNOHBDJMAGCC = false;

				// The flag is set only after the whole cleanup succeeds, so a throw from
				// unregistering leaves it false and a later call runs the cleanup again.
				if (!BFIFMKJIGLNAHLLIFHGEBFFBHIAIGKHHDEIC)
				{
					if (disposing)
					{
						lockTaken = false;
						try
						{
							// Taking Connection.ModuleSyncRoot keeps other users of the connection from
							// running while it is unregistered and closed.
							Monitor.Enter(lockObject = Connection.ModuleSyncRoot, ref lockTaken);

							if (Connection.IsLoading)
							{
								try
								{
									try
									{
										if (Connection.NoahClient != null)
										{
											//Release resources held by managed objects
											Connection.NoahClient.UnregisterModule(Connection.InstanceId, KEDODNIELKCNEMHEHNMAPBMONGPABDJHFANO);
										}
									}
									catch (Exception ex)
									{
										DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Error(ex);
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

							if (DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD != null)
							{
								DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.ModuleInfo = null;
								DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.ActionSettings = null;
								DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.ModuleCommands = null;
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
						if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsInfoEnabled)
						{
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
						}
					}
					else if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsInfoEnabled)
					{
						DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("FNCDPPJOLOHEBJNJIIGMEPLDEPOFMIKJPJFN.", new object[0]);
					}

					BFIFMKJIGLNAHLLIFHGEBFFBHIAIGKHHDEIC = true;
				}

				// A forced generation 2 collection runs on every call, including repeated ones
				// after cleanup has finished.
				GC.Collect(2, GCCollectionMode.Forced);
			}
			catch (Exception ex)
			{
				if (!Environment.HasShutdownStarted)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Error(ex);
				}
				throw;
			}
			finally
			{
				if (!Environment.HasShutdownStarted && DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsInfoEnabled)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("AKEMINBAIMBEINNMENBFJFMOCBDFBFLNDGJM {0}.", AppDomain.CurrentDomain.FriendlyName);
				}
			}
		}
#endregion
	}
}

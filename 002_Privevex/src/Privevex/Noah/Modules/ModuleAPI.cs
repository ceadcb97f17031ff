/*
 * Sets up log4net once per process and then, for each instance, logs details of the host
 * environment and reads launch parameters from the process command line. ModuleAPI derives from
 * MarshalByRefObject so it can be used across remoting boundaries, and its lease never expires.
 * The EventPublisher property creates a publisher together with the forwarder that wraps it the
 * first time it is read. RegisterCallback hooks OnServerCallback into the process-wide callback
 * registry and creates the callback sink.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Reflection;

using log4net;
using log4net.Config;

using PRIVEVEX.Noah.CommonUtil;

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// HA side Module API.
	/// Following events are supported:
	/// module load: triggered when this class is instantiated.
	/// module closing: triggered when call back tells module to close.
	/// patient census (to Module): triggerd when call back triggers an census.
	/// switch language and subscribe to patient role when necessary.
	/// patient info (to Module): triggered when call back actively delivers patient info to client.
	/// patience info requested (from module): triggered when client module requests patient info.	
	/// See definition of the members of EventType enumeration 
	/// for events that are subscribable.
	/// </summary>
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
		private Module module;
		private bool initialized;
		private bool disposed;
		private int userId;
		private int patientId;
		private int languageId;
		private EventPublisher eventPublisher;
		private ModuleInternals.EventForwarder eventForwarder;
		private static readonly ILog logger;
		private readonly int? actionId;
		private readonly int? archivedActionId;
		private readonly int? unboundActionId;
		private readonly int? moduleId;
		private readonly bool? print;
		private readonly DateTime? actionGroup;
		private readonly LaunchInfo launchInfo;
		private ModuleInternals.CallbackSink callbackSink;
		private User currentUser;
		private Patient currentPatient;

		static ModuleAPI()
		{
			// The process id is stored in the global log context before configuration, so every
			// log line from this process can carry it.
			GlobalContext.Properties[""] = Process.GetCurrentProcess().Id.ToString();
			ConfigureLogging();
			// The logger is created only after ConfigureLogging has run, so it uses whatever
			// configuration file was found.
			logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}

		private static void ConfigureLogging()
		{
			// The shared location under common application data is tried first. The path next to
			// the executing assembly is used only when the shared file does not exist.
			string localConfigPath = string.Concat(Assembly.GetExecutingAssembly().Location, "");
			string sharedConfigPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
				string.Concat("", Path.DirectorySeparatorChar, Path.GetFileName(localConfigPath)));

			FileInfo configFile = new FileInfo(sharedConfigPath);
			if (!configFile.Exists)
			{
				configFile = new FileInfo(localConfigPath);
			}
			if (configFile.Exists)
			{
				// If neither file exists, log4net is not configured from a file. ConfigureAndWatch
				// also reloads the configuration whenever the chosen file changes.
				XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), configFile);
			}
		}

		public EventPublisher EventPublisher
		{
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat("", MethodBase.GetCurrentMethod().Name);
					}
					// The publisher and its forwarder are created together on first access. Later
					// reads return the same publisher, and the forwarder is not replaced.
					if (eventPublisher == null)
					{
						eventPublisher = new EventPublisher();
						eventForwarder = new ModuleInternals.EventForwarder(eventPublisher);
					}
					return eventPublisher;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat("", MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		public ModuleAPI()
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat("", MethodBase.GetCurrentMethod().Name);
				}
				if (logger.IsInfoEnabled)
				{
					logger.InfoFormat("", Environment.MachineName);
					logger.InfoFormat("", Environment.UserName);
					logger.InfoFormat("", Environment.Is64BitProcess);
					logger.InfoFormat("", Environment.OSVersion);
					logger.InfoFormat("", Environment.Version);
					logger.InfoFormat("", Environment.CurrentDirectory);
					// Any failure while reading entry assembly details is logged as a warning, so
					// environment logging never stops construction.
					try
					{
						Assembly entryAssembly = Assembly.GetEntryAssembly();
						if (!string.IsNullOrEmpty(entryAssembly.Location))
						{
							logger.InfoFormat("", entryAssembly.GetName().Version);
							logger.InfoFormat("", entryAssembly.FullName);
							logger.InfoFormat("", entryAssembly.Location);
						}
					}
					catch (Exception ex)
					{
						logger.Warn("", ex);
					}
					try
					{
						Assembly executingAssembly = Assembly.GetExecutingAssembly();
						if (!string.IsNullOrEmpty(executingAssembly.Location))
						{
							logger.InfoFormat("", executingAssembly.GetName().Version);
							logger.InfoFormat("", executingAssembly.FullName);
							logger.InfoFormat("", FileVersionInfo.GetVersionInfo(executingAssembly.Location).FileVersion);
						}
					}
					catch (Exception ex)
					{
						logger.Warn("", ex);
					}
					logger.InfoFormat("", Environment.CommandLine);
					logger.InfoFormat("", AppDomain.CurrentDomain.FriendlyName);
				}
				logger.InfoFormat("", new object[0]);
				try
				{
					// Launch values come from the process command line, not from constructor
					// arguments.
					CmdLineModuleAPI commandLine = new CmdLineModuleAPI(Environment.GetCommandLineArgs());
					actionId = commandLine.ActionID;
					archivedActionId = commandLine.ArchivedActionID;
					unboundActionId = commandLine.UnboundActionID;
					moduleId = commandLine.ModuleID;
					actionGroup = commandLine.ActionGroup;
					print = commandLine.Print;

					launchInfo = new LaunchInfo();
					launchInfo.ModuleId = moduleId;
					launchInfo.ActionGroup = actionGroup;
					// When no print value was given, GetValueOrDefault makes launchInfo.Print
					// false.
					launchInfo.Print = print.GetValueOrDefault();
					logger.InfoFormat("", new object[] { actionId, archivedActionId, unboundActionId, moduleId, actionGroup, print });
				}
				catch (Exception ex)
				{
					// A parsing failure is only logged. The object is still built, but the
					// readonly launch fields and launchInfo stay null.
					logger.Warn("", ex);
				}
			}
			catch (Exception ex)
			{
				// Errors outside the guarded blocks are logged and rethrown, so construction
				// fails.
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat("", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		private void RegisterCallback(int callbackId, ICallbackHandler callbackHandler)
		{
			// The registry is a singleton, so only the first registration takes effect. Later
			// calls with a different callbackId or handler are ignored.
			if (!ModuleInternals.CallbackRegistry.Instance.IsRegistered)
			{
				ModuleInternals.CallbackRegistry.Instance.Register(
					new ModuleInternals.CallbackRegistry.CallbackHandlerDelegate(OnServerCallback),
					callbackId,
					callbackHandler);
			}
			// One sink is kept per instance and reused by later calls.
			if (callbackSink == null)
			{
				callbackSink = new ModuleInternals.CallbackSink();
			}
		}

		#region System EntryPoint

		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object InitializeLifetimeService()
		{
			// Returning null gives this remoting object an infinite lease, so it is not collected
			// while clients still hold a proxy.
			return null;
		}

		#endregion System EntryPoint
	}
}

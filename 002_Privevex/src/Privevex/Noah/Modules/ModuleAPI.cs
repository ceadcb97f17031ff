using System;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.Collections.Generic;
using System.Linq;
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
		private bool GADKHMLKKPGHFHBFGMGKAGOGNNOHBDJMAGCC;
		private bool BFIFMKJIGLNAHLLIFHGEBFFBHIAIGKHHDEIC;
		private int userId;
		private int patientId;
		private int languageId;
		private EventPublisher eventPublisher;
		private ModuleInternals.EventForwarder eventForwarder;
		private static readonly ILog DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF;
		private readonly int? FDKJMPEECOLIJAKKMKNBKNNBJDFHHLDJJJLB;
		private readonly int? archivedActionId;
		private readonly int? MINGEOEFKLMOIDHAIGLPHOPFJBAPBNLCENPO;
		private readonly int? moduleId;
		private readonly bool? print;
		private readonly DateTime? actionGroup;
		private readonly LaunchInfo DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD;
		private ModuleInternals.CallbackSink callbackSink;
		private User MPCMHPMILHDKPBLJCJINKNAJKMMIIEBBCDLO;
		private Patient LLGEPJAHHJMJJCLIPEEMKOOCOCANHJGANDBJ;

		/// <summary>
		/// Runs once per AppDomain before any instance exists. The process id goes into the log4net
		/// global context before logging is configured, so layouts can read it from the first
		/// message on.
		/// </summary>
		static ModuleAPI()
		{
			GlobalContext.Properties[""] = Process.GetCurrentProcess().Id.ToString();
			ConfigureLogging();
			// The logger is fetched only after configuration, so it binds to the repository that
			// ConfigureAndWatch has just set up.
			DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}

		/// <summary>
		/// The shared copy under CommonApplicationData wins over the file beside the assembly. If
		/// neither exists, log4net stays unconfigured and all logging is silent.
		/// </summary>
		private static void ConfigureLogging()
		{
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
				// ConfigureAndWatch reloads the file when it changes, so logging levels can be
				// altered without restarting the host.
				XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), configFile);
			}
		}

		public EventPublisher EventPublisher
		{
			get
			{
				try
				{
					if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsDebugEnabled)
					{
						DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.DebugFormat("", MethodBase.GetCurrentMethod().Name);
					}
					// Created lazily on first access. The forwarder is built together with the
					// publisher so events reach it from the start.
					if (eventPublisher == null)
					{
						eventPublisher = new EventPublisher();
						eventForwarder = new ModuleInternals.EventForwarder(eventPublisher);
					}
					return eventPublisher;
				}
				catch (Exception ex)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Error(ex);
					throw;
				}
				finally
				{
					if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsDebugEnabled)
					{
						DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.DebugFormat("", MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		public ModuleAPI()
		{
			try
			{
				if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsDebugEnabled)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.DebugFormat("", MethodBase.GetCurrentMethod().Name);
				}
				if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsInfoEnabled)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.MachineName);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.UserName);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.Is64BitProcess);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.OSVersion);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.Version);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.CurrentDirectory);
					// Each assembly block has its own catch, so a failure here costs only these
					// log lines and does not abort construction. GetEntryAssembly can be null when
					// the host is unmanaged, which lands in this catch.
					try
					{
						Assembly entryAssembly = Assembly.GetEntryAssembly();
						if (!string.IsNullOrEmpty(entryAssembly.Location))
						{
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", entryAssembly.GetName().Version);
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", entryAssembly.FullName);
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", entryAssembly.Location);
						}
					}
					catch (Exception ex)
					{
						DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Warn("", ex);
					}
					try
					{
						Assembly executingAssembly = Assembly.GetExecutingAssembly();
						if (!string.IsNullOrEmpty(executingAssembly.Location))
						{
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", executingAssembly.GetName().Version);
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", executingAssembly.FullName);
							DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", FileVersionInfo.GetVersionInfo(executingAssembly.Location).FileVersion);
						}
					}
					catch (Exception ex)
					{
						DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Warn("", ex);
					}
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", Environment.CommandLine);
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", AppDomain.CurrentDomain.FriendlyName);
				}
				DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", new object[0]);
				// Bad or missing launch arguments are logged as a warning and not rethrown. The
				// readonly ids, print and actionGroup then stay null, and
				// DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD stays null too.
				try
				{
					CmdLineModuleAPI commandLine = new CmdLineModuleAPI(Environment.GetCommandLineArgs());
					FDKJMPEECOLIJAKKMKNBKNNBJDFHHLDJJJLB = commandLine.ActionID;
					archivedActionId = commandLine.ArchivedActionID;
					MINGEOEFKLMOIDHAIGLPHOPFJBAPBNLCENPO = commandLine.UnboundActionID;
					moduleId = commandLine.ModuleID;
					actionGroup = commandLine.ActionGroup;
					print = commandLine.Print;

					DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD = new LaunchInfo();
					DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.ModuleId = moduleId;
					DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.ActionGroup = actionGroup;
					// A missing print flag becomes false here, while the print field itself keeps
					// the null.
					DABNOPKDJHIIAFIEHLFLMLNDNPCMKMHOEPHD.Print = print.GetValueOrDefault();
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.InfoFormat("", new object[] { FDKJMPEECOLIJAKKMKNBKNNBJDFHHLDJJJLB, archivedActionId, MINGEOEFKLMOIDHAIGLPHOPFJBAPBNLCENPO, moduleId, actionGroup, print });
				}
				catch (Exception ex)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Warn("", ex);
				}
			}
			catch (Exception ex)
			{
				DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.Error(ex);
				throw;
			}
			finally
			{
				if (DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.IsDebugEnabled)
				{
					DDAJBADPKCPFBOJFKPJMAMBBLEHGGDCFGKEF.DebugFormat("", MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Only the first registration in the process reaches the registry; later calls keep the
		/// original delegate, callbackId and handler. The sink is created at most once per
		/// instance.
		/// </summary>
		private void RegisterCallback(int callbackId, ICallbackHandler callbackHandler)
		{
			if (!ModuleInternals.CallbackRegistry.Instance.IsRegistered)
			{
				ModuleInternals.CallbackRegistry.Instance.Register(
					new ModuleInternals.CallbackRegistry.CallbackHandlerDelegate(OnServerCallback),
					callbackId,
					callbackHandler);
			}
			if (callbackSink == null)
			{
				callbackSink = new ModuleInternals.CallbackSink();
			}
		}

		#region System EntryPoint

		/// <summary>
		/// Returning null gives the remoted object an infinite lease, so the server can call back
		/// into the module for as long as it runs.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.RemotingConfiguration)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#endregion System EntryPoint
	}
}

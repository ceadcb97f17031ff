/*
 * Holds the ModuleAPI guard checks and a flat set of static helpers, each marked NoInlining. Most
 * helpers take their inputs as object, cast them to a framework, log4net or Noah data type, and
 * then do exactly one property read, property write or method call. A wrong runtime type fails at
 * the cast with InvalidCastException, and a null instance fails at the member access with
 * NullReferenceException. The only instance state read here is the disposed and initialized pair,
 * which the two guards check in that order. The logging helpers form one chain: get a method, take
 * its declaring type, get a logger, then test a level before writing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using PRIVEVEX.Noah.CommonUtil;
using ModuleAPI.Settings;
using log4net;
using log4net.Config;
using log4net.Repository;
using log4net.Util;
using Microsoft.Win32;
using NoahDataObjects;

namespace Privevex.Noah.Modules
{
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Does nothing while the disposed flag is clear and throws ObjectDisposedException once it
		/// is set. NoInlining keeps this method as its own frame, so it appears in exception stack
		/// traces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ThrowIfDisposed()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(global::ModuleAPI.Runtime.HiddenStringTable.Get(36448));
			}
		}

		/// <summary>
		/// Checks disposal before initialization. An instance that was disposed without ever being
		/// initialized therefore reports ObjectDisposedException, not InvalidOperationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ThrowIfNotInitialized()
		{
			ThrowIfDisposed();
			if (!initialized)
			{
				throw new InvalidOperationException(global::ModuleAPI.Runtime.HiddenStringTable.Get(36506));
			}
		}

		/// <summary>
		/// Static and independent of any ModuleAPI instance. It only forwards to
		/// RuntimeHook.Initialize.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeInitializer()
		{
			global::ModuleAPI.Runtime.RuntimeHook.Initialize();
		}

		/// <summary>
		/// Returns the process-wide log4net GlobalContext.Properties. Values set on it through
		/// SetContextProperty are visible to every logger in the process.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGlobalContextProperties()
		{
			return GlobalContext.Properties;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcess()
		{
			return Process.GetCurrentProcess();
		}

		/// <summary>
		/// Expects the Process returned by GetCurrentProcess.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetProcessId(object process)
		{
			return ((Process)process).Id;
		}

		/// <summary>
		/// The key must be a string. Assigning through the indexer replaces any earlier value
		/// stored under the same key, so repeated calls keep the last value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetContextProperty(object properties, object key, object value)
		{
			((ContextPropertiesBase)properties)[(string)key] = value;
		}

		/// <summary>
		/// Runs ConfigureLogging with no arguments and returns nothing to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeInternalSetup()
		{
			ConfigureLogging();
		}

		/// <summary>
		/// Because of NoInlining, GetCurrentMethod reports this helper itself, not its caller.
		/// Passing the result to GetDeclaringType therefore yields the ModuleAPI type, and passing
		/// that to GetLogger gives the logger for this class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentMethod()
		{
			return MethodBase.GetCurrentMethod();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetDeclaringType(object member)
		{
			return ((MemberInfo)member).DeclaringType;
		}

		/// <summary>
		/// The logger is returned as object and is later cast back to ILog by IsDebugEnabled,
		/// IsInfoEnabled and the logging helpers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLogger(Type type)
		{
			return LogManager.GetLogger(type);
		}

		/// <summary>
		/// Constant result; it reads no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}

		/// <summary>
		/// Constant result; it reads no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExecutingAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		/// <summary>
		/// Location is an empty string for an assembly loaded from a byte array rather than from a
		/// file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyLocation(object assembly)
		{
			return ((Assembly)assembly).Location;
		}

		/// <summary>
		/// A null operand is treated as an empty string, so ConcatStrings(null, "x") returns "x". A
		/// non-string operand fails at the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second)
		{
			return (string)first + (string)second;
		}

		/// <summary>
		/// Returns an empty string when the requested special folder does not exist on the machine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFolderPath(Environment.SpecialFolder folder)
		{
			return Environment.GetFolderPath(folder);
		}

		/// <summary>
		/// Keeps only the part after the last directory separator. For example, "C:\\dir\\app.exe"
		/// gives "app.exe", and a path ending in a separator gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileName(object path)
		{
			return Path.GetFileName((string)path);
		}

		/// <summary>
		/// The format can reference {0} and {1}. For example, "{0}.{1}" with "app" and "config"
		/// gives "app.config". A null format throws ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatTwo(object format, object arg0, object arg1)
		{
			return string.Format((string)format, arg0, arg1);
		}

		/// <summary>
		/// If path2 is rooted, path1 is dropped. Combine("C:\\a", "b.xml") gives "C:\\a\\b.xml",
		/// but Combine("C:\\a", "D:\\b.xml") gives "D:\\b.xml".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombinePath(object path1, object path2)
		{
			return Path.Combine((string)path1, (string)path2);
		}

		/// <summary>
		/// Accepts either a FileInfo or a DirectoryInfo. Exists returns false instead of throwing
		/// when the path is invalid or cannot be accessed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FileSystemInfoExists(object info)
		{
			return ((FileSystemInfo)info).Exists;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLogRepository()
		{
			return LogManager.GetRepository();
		}

		/// <summary>
		/// The repository must come from GetLogRepository and the file must be a FileInfo. log4net
		/// reads the XML configuration now and applies it again whenever the file changes on disk.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ConfigureAndWatch(object repository, object configFile)
		{
			XmlConfigurator.ConfigureAndWatch((ILoggerRepository)repository, (FileInfo)configFile);
		}

		/// <summary>
		/// Lets a caller skip building debug arguments when that level is switched off for this
		/// logger.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDebugEnabled(object log)
		{
			return ((ILog)log).IsDebugEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		/// <summary>
		/// Passes a single argument, so only the {0} placeholder in the format has a value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogDebugFormat(object log, object format, object arg)
		{
			((ILog)log).DebugFormat((string)format, arg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogFatal(object log, object message)
		{
			((ILog)log).Fatal(message);
		}

		/// <summary>
		/// Used like IsDebugEnabled, but for the info level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInfoEnabled(object log)
		{
			return ((ILog)log).IsInfoEnabled;
		}

		/// <summary>
		/// Returns the whole command line as one string, including the program path.
		/// GetCommandLineArgs returns the same line already split.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCommandLine()
		{
			return Environment.CommandLine;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogInfoFormat(object log, object format, object arg)
		{
			((ILog)log).InfoFormat((string)format, arg);
		}

		/// <summary>
		/// Returns the OperatingSystem object itself; callers format it as needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOSVersion()
		{
			return Environment.OSVersion;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetProcessorCount()
		{
			return Environment.ProcessorCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMachineName()
		{
			return Environment.MachineName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserDomainName()
		{
			return Environment.UserDomainName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnvironmentUserName()
		{
			return Environment.UserName;
		}

		/// <summary>
		/// Can be null when the process was started from unmanaged code, so callers of
		/// GetAssemblyName must handle that case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntryAssembly()
		{
			return Assembly.GetEntryAssembly();
		}

		/// <summary>
		/// Returns true for null, for "" and for text made only of spaces or tabs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrWhiteSpace(object text)
		{
			return string.IsNullOrWhiteSpace((string)text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object assembly)
		{
			return ((Assembly)assembly).GetName();
		}

		/// <summary>
		/// Expects the AssemblyName produced by GetAssemblyName, not the Assembly itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyVersion(object assemblyName)
		{
			return ((AssemblyName)assemblyName).Version;
		}

		/// <summary>
		/// Gives the full display name, which includes name, version, culture and public key token.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyFullName(object assembly)
		{
			return ((Assembly)assembly).FullName;
		}

		/// <summary>
		/// The exception argument may be null; the message is still written at warn level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWarn(object log, object message, object exception)
		{
			((ILog)log).Warn(message, (Exception)exception);
		}

		/// <summary>
		/// Throws FileNotFoundException when no file exists at the path. GetFileVersion then reads
		/// the version string from the returned object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileVersionInfo(object path)
		{
			return FileVersionInfo.GetVersionInfo((string)path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileVersion(object versionInfo)
		{
			return ((FileVersionInfo)versionInfo).FileVersion;
		}

		/// <summary>
		/// Returns the common language runtime version, which is separate from the assembly
		/// versions read above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetClrVersion()
		{
			return Environment.Version;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentDomain()
		{
			return AppDomain.CurrentDomain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainFriendlyName(object domain)
		{
			return ((AppDomain)domain).FriendlyName;
		}

		/// <summary>
		/// Unlike LogInfoFormat, args must be an object[]. Each element fills {0}, {1} and so on,
		/// and passing a single non-array value fails at the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogInfoFormatArgs(object log, object format, object args)
		{
			((ILog)log).InfoFormat((string)format, (object[])args);
		}

		/// <summary>
		/// The first element is the program name, and the real arguments start at index 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCommandLineArgs()
		{
			return Environment.GetCommandLineArgs();
		}

		/// <summary>
		/// Hands the raw string[] to Util.ParseCmdLineModuleAPI and returns its result untyped.
		/// SetPrint, SetImcClient, SetAction and SetUnboundAction then write into the LaunchInfo
		/// object.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ParseCommandLine(object args)
		{
			return Util.ParseCmdLineModuleAPI((string[])args);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPrint(object launchInfo, bool value)
		{
			((LaunchInfo)launchInfo).Print = value;
		}

		/// <summary>
		/// Returns the ModuleProcessHolder instance, whose Data property GetSettingsCache reads.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetServiceInstance()
		{
			return ModuleProcessHolder.GetInstance();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsClientLoaded(object client)
		{
			return ((ModuleNoahClientProcess)client).IsLoaded;
		}

		/// <summary>
		/// Casts kind to the INCEventArgsCallBack delegate type and handler to ICallbackHandler,
		/// then forwards them with id to Load on the client process.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterCallback(object client, object kind, int id, object handler)
		{
			((ModuleNoahClientProcess)client).Load((ModuleNoahClientProcess.INCEventArgsCallBack)kind, id, (ICallbackHandler)handler);
		}

		/// <summary>
		/// The returned object is suitable as a Monitor lock. A lock taken on it must be released
		/// with MonitorExit on the same thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEventSyncRoot(object client)
		{
			return ((ModuleNoahClientProcess)client).EventSyncRoot;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoahClient(object client)
		{
			return ((ModuleNoahClientProcess)client).NoahClient;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetInstanceId(object client)
		{
			return ((ModuleNoahClientProcess)client).InstanceId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReloadUnboundActions(object helper)
		{
			((global::ModuleAPI.Core.UnboundActionTracker)helper).Reload();
		}

		/// <summary>
		/// The args must be System.Timers ElapsedEventArgs, the type a System.Timers.Timer raises.
		/// The call forwards to the client's disconnect handler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void OnTimerElapsed(object client, object sender, object args)
		{
			((ModuleNoahClientProcess)client).OnDisconnectTimerElapsed(sender, (ElapsedEventArgs)args);
		}

		/// <summary>
		/// Single-argument variant of FormatTwo; only {0} may appear in the format.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatOne(object format, object arg)
		{
			return string.Format((string)format, arg);
		}

		/// <summary>
		/// Must run on the thread that currently holds the lock. Otherwise Monitor.Exit throws
		/// SynchronizationLockException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MonitorExit(object lockObject)
		{
			Monitor.Exit(lockObject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModuleSyncRoot(object client)
		{
			return ((ModuleNoahClientProcess)client).ModuleSyncRoot;
		}

		/// <summary>
		/// Returns the patient's sessions. GetActions reads the actions of one session.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSessions(object patient)
		{
			return ((Patient)patient).Sessions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetActions(object session)
		{
			return ((Session)session).Actions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetActionId(object action)
		{
			return ((Action)action).Id;
		}

		/// <summary>
		/// Together with DisposeObject this drives a foreach-style loop over an untyped enumerator:
		/// call MoveNext until it returns false, then dispose the enumerator.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MoveNext(object enumerator)
		{
			return ((IEnumerator)enumerator).MoveNext();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetModuleId(object client)
		{
			return ((ModuleNoahClientProcess)client).ModuleId;
		}

		/// <summary>
		/// Stores the client untyped. Because the parameter is object, no cast is made.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetImcClient(object launchInfo, object imcClient)
		{
			((LaunchInfo)launchInfo).IMCClient = imcClient;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAction(object launchInfo, object action)
		{
			((LaunchInfo)launchInfo).Action = (Action)action;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetUnboundAction(object launchInfo, object unboundAction)
		{
			((LaunchInfo)launchInfo).UnboundAction = (UnboundAction)unboundAction;
		}

		/// <summary>
		/// Reads the tracker's current Actions. ReloadUnboundActions refreshes the tracker through
		/// its Reload method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUnboundActions(object helper)
		{
			return ((global::ModuleAPI.Core.UnboundActionTracker)helper).Actions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetUnboundActionId(object unboundAction)
		{
			return ((UnboundAction)unboundAction).Id;
		}

		/// <summary>
		/// Returns false rather than throwing for a null path, an invalid path or a file the caller
		/// may not read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FileExists(object path)
		{
			return File.Exists((string)path);
		}

		/// <summary>
		/// Forwards the hive, key path and value name to RegistryUtility.GetRegistryValue and
		/// returns whatever it produces, untyped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadRegistryValue(RegistryHive hive, object keyPath, object valueName)
		{
			return global::ModuleAPI.Common.RegistryUtility.GetRegistryValue(hive, keyPath, valueName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSettingsCache()
		{
			return ModuleProcessHolder.GetInstance().Data;
		}

		/// <summary>
		/// The argument must be the SettingsCache from GetSettingsCache, and the result is its
		/// action categories.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetServiceClient(object service)
		{
			return ((SettingsCache)service).GetActionCategories();
		}

		/// <summary>
		/// The Noah client calls in this file take a handle as well as the client core. The handle
		/// is passed through unchanged to IClientCore.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentPatient(object clientCore, int handle)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).CurrentPatient(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetPatientId(object patient)
		{
			return ((Patient)patient).Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientNumber(object patient)
		{
			return ((Patient)patient).Number;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientFirstName(object patient)
		{
			return ((Patient)patient).FirstName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientMiddleName(object patient)
		{
			return ((Patient)patient).MiddleName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientLastName(object patient)
		{
			return ((Patient)patient).LastName;
		}

		/// <summary>
		/// Can be read together with GetPatientId, GetPatientNumber and the name getters to
		/// describe the patient returned by GetCurrentPatient.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientCurrentSession(object patient)
		{
			return ((Patient)patient).CurrentSession;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentUser(object clientCore, int handle)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).CurrentUser(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserInitials(object user)
		{
			return ((User)user).Initials;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUserFullName(object user)
		{
			return ((User)user).Name;
		}

		/// <summary>
		/// Reads the client process's EditOldActions setting directly; it does not go through
		/// IClientCore.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetEditOldActions(object client)
		{
			return ((ModuleNoahClientProcess)client).EditOldActions;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetLanguageId(object clientCore, int handle)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).GetLanguageID(handle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRegionId(object clientCore, int handle)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).GetRegionId(handle);
		}

		/// <summary>
		/// The result is untyped. GetManufacturerCode then reads the short Code of a single
		/// Manufacturer from it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetManufacturers(object service)
		{
			return ((SettingsCache)service).GetManufacturers();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetManufacturerCode(object manufacturer)
		{
			return ((Manufacturer)manufacturer).Code;
		}

		/// <summary>
		/// Writes the module id onto the client process. GetModuleId reads back the same property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetModuleId(object client, int moduleId)
		{
			((ModuleNoahClientProcess)client).ModuleId = moduleId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetModuleModuleId(object module)
		{
			return ((Module)module).ModuleId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModuleCategory(object module)
		{
			return ((Module)module).Category;
		}

		/// <summary>
		/// Returns the short Code of a ModuleCategory, such as the one GetModuleCategory returns
		/// for a Module.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetCategoryCode(object category)
		{
			return ((ModuleCategory)category).Code;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModuleCategories(object service)
		{
			return ((SettingsCache)service).GetModuleCategories();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModules(object service)
		{
			return ((SettingsCache)service).GetModules();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetActionConverters(object service)
		{
			return ((SettingsCache)service).GetActionConverters();
		}

		/// <summary>
		/// The identification must be a string. The patient id, type and handle are forwarded
		/// unchanged to IClientCore.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void PutPatientIdentification(object clientCore, int handle, int patientId, int type, object identification)
		{
			((Privevex.Noah.ClientIF.IClientCore)clientCore).PutPatientIdentification(handle, patientId, type, (string)identification);
		}

		/// <summary>
		/// Takes the same arguments as PutPatientIdentification but calls
		/// DeletePatientIdentification instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeletePatientIdentification(object clientCore, int handle, int patientId, int type, object identification)
		{
			((Privevex.Noah.ClientIF.IClientCore)clientCore).DeletePatientIdentification(handle, patientId, type, (string)identification);
		}

		/// <summary>
		/// Returns whatever bool StartGUI reports for the given handle.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StartNoahGui(object clientCore, int handle)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).StartGUI(handle);
		}

		/// <summary>
		/// Sets the ID on any BasicObject. SetObjectCreateDate sets its creation date.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetObjectId(object basicObject, int id)
		{
			((BasicObject)basicObject).ID = id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetObjectCreateDate(object basicObject, DateTime createDate)
		{
			((BasicObject)basicObject).CreateDate = createDate;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSetupPatientId(object setup, int patientId)
		{
			((PatientSetup)setup).PatientId = patientId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSetupModuleId(object setup, int moduleId)
		{
			((PatientSetup)setup).ModuleId = moduleId;
		}

		/// <summary>
		/// The data must be a byte[]. Any other type fails at the cast, while null is stored as
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSetupData(object setup, object data)
		{
			((PatientSetup)setup).Setup = (byte[])data;
		}

		/// <summary>
		/// Forwards patient id, module id and the bool flag unchanged, and returns the result
		/// untyped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientsSetup(object clientCore, int handle, int patientId, int moduleId, bool flag)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).GetPatientsSetup(handle, patientId, moduleId, flag);
		}

		/// <summary>
		/// Like GetPatientsSetup, but without a patient id.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPatientSetupForCompanyModules(object clientCore, int handle, int moduleId, bool flag)
		{
			return ((Privevex.Noah.ClientIF.IClientCore)clientCore).GetPatientSetupForCompanyModules(handle, moduleId, flag);
		}

		/// <summary>
		/// Sets the ID through the PatientSetup type, and SetSetupCreateDate does the same for the
		/// creation date.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSetupId(object setup, int value)
		{
			((PatientSetup)setup).ID = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSetupCreateDate(object setup, DateTime value)
		{
			((PatientSetup)setup).CreateDate = value;
		}
	}
}

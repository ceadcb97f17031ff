using System;
using System.Diagnostics;
using ModuleAPI.Settings;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// The handle of this module's connection, given by ConnectModule and handed back when the
		/// module is unregistered.
		/// </summary>
		private int moduleHandle;

		/// <summary>
		/// The module alias (0: none), the module id this instance connected as, and that module.
		/// </summary>
		private int moduleAlias;
		private int connectedModuleId;
		private Module connectedModule;

		/// <summary>
		/// The user's unbound actions, read again on every connect and kept in step with Noah's
		/// events.
		/// </summary>
		private readonly global::ModuleAPI.Core.UnboundActionTracker unboundActionTracker = new global::ModuleAPI.Core.UnboundActionTracker();

		/// <summary>
		/// The process's one connection to Noah.
		/// </summary>
		private ModuleNoahClientProcess Connection
		{
			get { return ModuleProcessHolder.GetInstance(); }
		}

		private IClientCore ClientCore
		{
			get { return ModuleProcessHolder.GetInstance().NoahClient; }
		}

		private int InstanceId
		{
			get { return ModuleProcessHolder.GetInstance().InstanceId; }
		}

		private SettingsCache Data
		{
			get { return ModuleProcessHolder.GetInstance().Data; }
		}

		private NoahProperties noahProperties
		{
			get { return ModuleProcessHolder.GetInstance().NoahProperties; }
		}

		/// <summary>
		/// A new cache, so the catalogue read from it is read fresh from Noah.
		/// </summary>
		private object GetActionCategoriesSource()
		{
			return new SettingsCache();
		}

		private object GetActionCategories(object source)
		{
			return ((SettingsCache)source).GetActionCategories();
		}

		/// <summary>
		/// Noah hands out the actions of the module this instance works as.
		/// </summary>
		private int GetActionCollectionFilter()
		{
			return GetEffectiveModuleId();
		}

		/// <summary>
		/// Noah's events reach the objects the module holds (the current patient's sessions and
		/// actions, the unbound actions), then the module's subscribers.
		/// </summary>
		private bool OnServerCallback(INCEventArgs args)
		{
			bool handled = false;
			if (currentPatient != null)
			{
				handled |= ((IChain)currentPatient).HandleRequest(args);
			}
			if (unboundActionTracker.Actions != null)
			{
				handled |= ((IChain)unboundActionTracker).HandleRequest(args);
			}
			if (eventForwarder != null)
			{
				handled |= eventForwarder.Forward(args);
			}
			return handled;
		}

		/// <summary>
		/// A Web or WebSocket module is opened at its address, with the same launch arguments a
		/// Windows module gets on its command line.
		/// </summary>
		private static void LaunchWebModule(int? actionId, object actionKind, object target)
		{
			Module module = (Module)target;
			PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI commandLine;
			if ("action" == (string)actionKind)
				commandLine = new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, actionId, null, null, null, null);
			else if ("unboundAction" == (string)actionKind)
				commandLine = new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, null, actionId, null, null, null);
			else
				throw new InvalidOperationException("Invalid operation by branching.");

			var process = new Process();
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.FileName = module.Path;
			process.StartInfo.Arguments = PRIVEVEX.Noah.CommonUtil.Util.MakeCmdLineModuleAPI(commandLine);
			bool started = process.Start();
			if (logger.IsDebugEnabled)
				logger.DebugFormat("[Executed] {0}", started);
		}
	}
}

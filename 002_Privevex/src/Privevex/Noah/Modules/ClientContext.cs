using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	// The names under which the files reach the process's one connection to Noah
	// (ModuleProcessHolder.GetInstance()).

	internal static class ModuleContext
	{
		internal static ModuleNoahClientProcess ClientCore
		{
			get { return ModuleProcessHolder.GetInstance(); }
		}

		internal static ModuleNoahClientProcess GetSettings()
		{
			return ModuleProcessHolder.GetInstance();
		}
	}

	/// <summary>
	/// Every member calls ModuleProcessHolder.GetInstance() on each access and caches nothing, so
	/// Client, NoahServer and ModuleContext always return the same values.
	/// </summary>
	internal static class Client
	{
		internal static int InstanceId
		{
			get { return ModuleProcessHolder.GetInstance().InstanceId; }
		}

		internal static int ModuleId
		{
			get { return ModuleProcessHolder.GetInstance().ModuleId; }
		}

		internal static object GetNoahClient()
		{
			return ModuleProcessHolder.GetInstance().NoahClient;
		}

		internal static object GetModuleSyncRoot()
		{
			return ModuleProcessHolder.GetInstance().ModuleSyncRoot;
		}
	}

	internal static class NoahServer
	{
		internal static int InstanceId
		{
			get { return ModuleProcessHolder.GetInstance().InstanceId; }
		}

		internal static int ModuleId
		{
			get { return ModuleProcessHolder.GetInstance().ModuleId; }
		}

		internal static object SyncRoot
		{
			get { return ModuleProcessHolder.GetInstance().ModuleSyncRoot; }
		}

		/// <summary>
		/// This is the same object as Client.GetNoahClient(), typed as INoahClient rather than
		/// object.
		/// </summary>
		internal static INoahClient CurrentNoahClient
		{
			get { return ModuleProcessHolder.GetInstance().NoahClient; }
		}

		internal static NoahProperties Properties
		{
			get { return ModuleProcessHolder.GetInstance().NoahProperties; }
		}
	}
}

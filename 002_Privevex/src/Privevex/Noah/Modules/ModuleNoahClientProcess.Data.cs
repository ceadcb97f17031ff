using System;
using ModuleAPI.Settings;

namespace Privevex.Noah.Modules
{
    internal partial class ModuleNoahClientProcess
    {
        private readonly SettingsCache _data = new SettingsCache();

        /// <summary>
        /// Raised when connecting the module fails.
        /// </summary>
        internal event EventHandler ErrorOccurred;

        /// <summary>
        /// Noah's catalogues, read once per connection.
        /// </summary>
        internal SettingsCache Data
        {
            get { return _data; }
        }

        /// <summary>
        /// The class id of the module this process works as, from Noah's module catalogue.
        /// </summary>
        internal string ClassId
        {
            get
            {
                foreach (Module module in _data.GetModules())
                {
                    if (module.ModuleId == ModuleId)
                    {
                        return module.ClassId;
                    }
                }
                return null;
            }
        }

        internal void RaiseErrorEvent(object sender, object e)
        {
            EventHandler handler = ErrorOccurred;
            if (handler != null)
            {
                handler(sender, e as EventArgs ?? EventArgs.Empty);
            }
        }

        /// <summary>
        /// The protection tool's per-instance hook.
        /// </summary>
        private static void RegisterInstance(object instance)
        {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }
    }

    /// <summary>
    /// Hands out the process's one connection to Noah.
    /// </summary>
    internal static class ModuleProcessHolder
    {
        private static readonly ModuleNoahClientProcess instance = new ModuleNoahClientProcess();

        internal static ModuleNoahClientProcess GetInstance()
        {
            return instance;
        }
    }

    /// <summary>
    /// The server's properties, asked of Noah through the process's connection.
    /// </summary>
    internal static class ServerProperties
    {
        internal static object GetNoahProperties()
        {
            ModuleNoahClientProcess process = ModuleProcessHolder.GetInstance();
            return process.NoahClient.GetNoahProperties(process.InstanceId);
        }
    }
}

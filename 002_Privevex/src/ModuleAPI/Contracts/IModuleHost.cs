/*
 * Describes the host that a module talks to: operations on actions, unbound actions and sessions
 * keyed by an integer Id, plus read access to patient, user, manufacturer and catalog objects.
 * Many results come back through out parameters, and several of those are typed only as object.
 */
using Modules = Privevex.Noah.Modules;

namespace ModuleAPI.Contracts
{
    internal interface IModuleHost
    {
        /// <summary>
        /// Gives the same outputs as GetAction plus a third out value typed object, which callers
        /// must cast before use.
        /// </summary>
        void OpenAction(int Id, out Modules.Module module, out Modules.Action action, out object clientUsedForCentralProcessInitiation);

        void GetAction(int Id, out Modules.Module module, out Modules.Action action);

        void SetPatient(Modules.Patient patient);

        void RemoveAction(int Id);

        void Refresh();

        void AddAction(Modules.Module module, Modules.Action action);

        /// <summary>
        /// Unbound actions are fetched by a date range rather than by Id.
        /// </summary>
        Modules.UnboundActions GetUnboundActions(System.DateTime fromDate, System.DateTime toDate);

        void AddUnboundAction(Modules.Module module, Modules.UnboundAction action);

        void GetApplication(int Id, out Modules.Module module, out object application_id);

        void GetApplicationInfo(int Id, out Modules.Module module, out object applicationName, out object cachedirectoryName);

        void UpdateAction(Modules.Module module, Modules.Action action);

        void UpdateUnboundAction(Modules.Module module, Modules.UnboundAction action);

        void Close();

        Modules.ActionCategories ActionCategories { get; }
        Modules.Actions Actions { get; }
        Modules.Patient Patient { get; }
        Modules.Session Session { get; }
        Modules.User User { get; }
        bool IsConnected { get; }
        /// <summary>
        /// ModuleId and ManufacturerId are the only writable members.
        /// </summary>
        int ModuleId { get; set; }
        Modules.Manufacturer Manufacturer { get; }
        Modules.Manufacturers Manufacturers { get; }
        int ManufacturerId { get; set; }
        Modules.ModuleCategories ModuleCategories { get; }
        Modules.Modules Modules { get; }
        Modules.ActionConverters ActionConverters { get; }
    }
}

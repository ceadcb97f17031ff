/*
 * Enumerates notification kinds for action, unbound-action, session, patient, user and other host
 * changes.
 */
namespace Privevex.Noah.Modules
{
    public enum NotificationType
    {
        /// <summary>
        /// No values are assigned, so None is 0 and each later member is one more; inserting or
        /// reordering members shifts every later number and changes what any stored or cast values
        /// mean.
        /// </summary>
        None,
        ActionAdded,
        ActionsAdded,
        ActionRemoved,
        ActionPurged,
        ActionRestored,
        ActionUpdated,
        UnboundActionAdded,
        UnboundActionRemoved,
        UnboundActionRestored,
        UnboundActionUpdated,
        SessionAdded,
        SessionRemoved,
        PatientUpdated,
        EnableeTONADeclined,
        eTONADisabled,
        eTONAEnabled,
        LanguageChanged,
        PatientChanged,
        SafeToClose,
        StatusUpdateAdded,
        StatusUpdateUpdated,
        UserChanged,
        UserUpdated,
        RegionChanged,
        ModuleDisconnect,
        StateReestablished,
        MustDisconnect,
        CanSwitchPatientCanceled,
        ResumeSuspendStartRecover,
        ResumeSuspendEndRecover,
        ManufacturerSetupChanged
    }
}

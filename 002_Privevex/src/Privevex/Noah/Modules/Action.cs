/*
 * Represents one recorded action of a patient session: its metadata, its public and private data
 * blobs and the ids of the actions it references, each read lazily from a client-side IAction
 * interface the first time its getter runs. A dictionary of property keys records which fields are
 * already loaded. Load fills most of them with one Retrieve call, and RemoveChangedItem or
 * ResetChanged drop keys so that the next read fetches the value again. Every public setter and
 * Set method first runs CanModify. When the action has a parent collection, it then sends the
 * change to the server through UpdateOnServer before storing it locally; a detached action only
 * changes its local fields. Update merges another Action field by field with server calls switched
 * off, sends all changes in one UpdateOnServer call, and restores the old field values if any step
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Privevex.Noah.ClientIF;
using log4net;

namespace Privevex.Noah.Modules
{
    //! Action data class.
    /*! This object contains all information about an action including its raw data. */
	public sealed partial class Action : NoahObjectBase, IChain, IComparable<Action>
	{
		/// <summary>
		/// Shared log4net logger for the class; most failures are logged here as errors just before
		/// the exception is thrown or rethrown.
		/// </summary>
		private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// While true, UpdateOnServer returns at once, so the setters called from Update change
        /// only local fields. Update clears it before its own combined server call and again in its
        /// finally block, so an exception cannot leave server updates switched off.
        /// </summary>
        private bool _disableChangedListener; //!< Private flag indicating whether the update notifications should be ignored.
        /// <summary>
        /// Set only on the objects built by GetArchivedActions; CanModify throws at its first check
        /// when it is true, so every setter and Set method rejects changes to an archived version.
        /// </summary>
        private bool _isFromClientArchive;
       
        // Private member variables some of which may be lazily initialized:
        private DateTime _actionGroup;
        private DateTime _createDate;
        private DateTime _lastModifiedDate;
        private string _description;
        private short _deviceType;
        private bool _hidden;
        private int _moduleId;
        /// <summary>
        /// Cache filled by the Module getter; it stays null until a module with a matching id is
        /// found.
        /// </summary>
        private Module _module;
        /// <summary>
        /// Null means the action is detached. Setters then change only local fields, CanModify
        /// skips its date, reference and module checks, and the DataType getter returns the field
        /// without loading it.
        /// </summary>
        private Actions _parent;
        private byte[] _privateData;
        private byte[] _publicData;
        private int[] _referencedActions;
        private DataType _dataType;
        private string _userInitials;
		/// <summary>
		/// Interface the values are read from and written through. When it is null, the lazy
		/// getters fall back to defaults (DateTime.MinValue, 0, false or null) and UpdateOnServer
		/// throws.
		/// </summary>
		private readonly IAction _action;
        /// <summary>
        /// The presence of a key means the matching field holds a loaded or assigned value. The
        /// stored bool is always true in this class, so only ContainsKey and TryGetValue matter.
        /// Removing a key makes the next getter call the server again.
        /// </summary>
        private readonly Dictionary<String, bool> _isValueAvailableMap;

        #region Private methods

        // Initializes all object members
        private void Load()
        {
            // Locals for the values Retrieve returns that have no field of their own; id goes to
            // Id, and the three short parts build the DataType.
            int id = 0;
            int statusFlags = 0;
            int ownerId = 0;
            short dataTypeCode = 0;
            short dataFmtStd = 0;
            short dataFmtExt = 0;
            bool archived = false;

            // One Retrieve call writes the dates, initials, module id, description, device type,
            // hidden flag and action group straight into their fields by ref, in place of the
            // separate per-property calls the lazy getters make.
            _action.Retrieve(ModuleContext.ClientCore.InstanceId, ref id, ref _createDate, ref _lastModifiedDate, ref statusFlags, ref ownerId,
              ref _userInitials, ref _moduleId, ref _description, ref _deviceType, ref dataTypeCode, ref dataFmtStd, ref dataFmtExt,
              ref archived, ref _hidden, ref _actionGroup);
            // An existing _dataType, for example one assigned while the action was detached, is
            // kept; only a missing one is built from the retrieved parts.
            if (_dataType == null)
            {
                // Create a data type from the retrieved values:
                DataType dataType = new DataType();
                dataType.Code = dataTypeCode;
                dataType.Format = dataFmtStd;
                dataType.FormatExt = dataFmtExt;
                _dataType = dataType;
            }
            Id = id;
            // Marks each field Retrieve filled as loaded so the getters do not fetch it again.
            // Private data, public data and referenced ids are not marked here and stay lazy.
            _isValueAvailableMap[NoahProperty.UserActionCreateDate.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionLastModifiedDate.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionUserInitials.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionModuleID.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionDescription.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionDeviceType.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionDataType.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionHidden.Key] = true;
            _isValueAvailableMap[NoahProperty.UserActionActionGroup.Key] = true;
        }

        // Returns true if the two arrays differ in length or content
        private static bool ArraysDiffer<T>(T[] first, T[] second)
        {
            // Two nulls count as equal, while null against any array, even an empty one, counts as
            // different. Example: {1,2} against {1,3} differs at index 1 and gives true; two empty
            // arrays give false.
            if (first == null && second == null)
                return false;
            if (first == null || second == null)
                return true;
            if (first.Length != second.Length)
                return true;
            for (int i = 0; i < first.Length; i++)
            {
                // Elements are compared with the type's default equality, so for byte and int this
                // is plain value comparison.
                if (!EqualityComparer<T>.Default.Equals(first[i], second[i]))
                    return true;
            }
            return false;
        }

        // Updates the action members
        public void Update(Action item)
        {
            List<string> itemsToUpdate;
            bool mapVal;
            string oldDescription;
            byte[] oldPublicData;
            byte[] oldPrivateData;
            int[] oldReferencedActions;
            DateTime oldActionGroup;
            short oldDeviceType;
            DataType oldDataType;
            bool oldHidden;
            // Each nullable holds the value to send for one part, or null when that part did not
            // change; UpdateOnServer gets all of them at the end.
            string description = null;
            byte[] publicData = null;
            byte[] privateData = null;
            int[] referencedActions = null;
            DateTime? actionGroup = null;
            short? deviceType = null;
            short? dataTypeCode = null;
            short? dataFormatStd = null;
            short? dataFormatExt = null;
            bool? hidden = null;

            // Without a map, item has no available values, so nothing is merged and no server call
            // is made.
            if (item._isValueAvailableMap == null)
                return;

            // Short tags for each changed part; the catch block uses them to decide which fields
            // to restore.
            itemsToUpdate = new List<string>();
            oldDescription = _description;
            // Clones of the current arrays kept for the restore in the catch block.
            oldPublicData = _publicData != null ? (byte[])_publicData.Clone() : null;
            oldPrivateData = _privateData != null ? (byte[])_privateData.Clone() : null;
            oldReferencedActions = _referencedActions != null ? (int[])_referencedActions.Clone() : null;
            oldActionGroup = _actionGroup;
            oldDeviceType = _deviceType;
            // The getter loads the stored data type into _dataType before it is kept.
            DataType loaded = DataType;
            // A copy is kept because the data type parts below are written into the _dataType
            // object itself rather than replacing it.
            oldDataType = _dataType != null ? _dataType.Copy() : null;
            oldHidden = _hidden;

            try
            {
                // With the flag set, each setter below still runs CanModify and its own checks,
                // but its UpdateOnServer call returns at once.
                _disableChangedListener = true; // switch off our local notification (to avoid conflicting events)

                // A part is merged only if it differs and item has its key in the map, that is,
                // item loaded or set that value. The value to send is read from the field after
                // the setter, so it matches what was stored.
                if (_description != item._description && item._isValueAvailableMap.TryGetValue("UserActionDescription", out mapVal))
                {
                    Description = item._description;
                    description = _description;
                    itemsToUpdate.Add("descr");
                }

                // On an action with a parent, SetPublicData turns a null from item into an empty
                // array, so publicData then holds an empty array rather than null.
                if (ArraysDiffer<byte>(_publicData, item._publicData) && item._isValueAvailableMap.TryGetValue("UserActionRawData", out mapVal))
                {
                    SetPublicData(item._publicData);
                    publicData = _publicData;
                    itemsToUpdate.Add("DNTD");
                }

                if (ArraysDiffer<byte>(_privateData, item._privateData) && item._isValueAvailableMap.TryGetValue("UserActionPrivateData", out mapVal))
                {
                    SetPrivateData(item._privateData);
                    privateData = _privateData;
                    itemsToUpdate.Add("TVND");
                }

                // The ReferencedActions setter also checks the new ids against the action's
                // patient; a failure throws ArgumentException and triggers the restore below.
                if (ArraysDiffer<int>(_referencedActions, item._referencedActions) && item._isValueAvailableMap.TryGetValue("UserActionReferencedActionIDs", out mapVal))
                {
                    ReferencedActions = item._referencedActions;
                    referencedActions = _referencedActions;
                    itemsToUpdate.Add("REFI");
                }

                // The action group is sent as item's value directly, which equals the field just
                // set.
                if (_actionGroup != item._actionGroup && item._isValueAvailableMap.TryGetValue("UserActionActionGroup", out mapVal))
                {
                    ActionGroup = item._actionGroup;
                    actionGroup = item._actionGroup;
                    itemsToUpdate.Add("GRPD");
                }

                if (_deviceType != item._deviceType && item._isValueAvailableMap.TryGetValue("UserActionDeviceType", out mapVal))
                {
                    DeviceType = item._deviceType;
                    deviceType = item._deviceType;
                    itemsToUpdate.Add("DVCD");
                }

                if (_dataType != item._dataType && item._isValueAvailableMap.TryGetValue("UserActionDataType", out mapVal) && item._dataType != null)
                {
                    // The data type parts are written straight into the field instead of through
                    // the DataType setter, so the permission check is made here. Exists is
                    // checked only through the other setters already run in this method.
                    CanModify();
                    // Each of the three parts is compared and sent on its own. Example: stored
                    // (code 1, format 2, ext 0) against item (1, 4, 0) sets only dataFormatStd = 4
                    // and adds only DTFO.
                    if (_dataType.Code != item._dataType.Code)
                    {
                        dataTypeCode = item._dataType.Code;
                        _dataType.Code = dataTypeCode.Value;
                        itemsToUpdate.Add("DTCO");
                    }

                    if (_dataType.Format != item._dataType.Format)
                    {
                        dataFormatStd = item._dataType.Format;
                        _dataType.Format = dataFormatStd.Value;
                        itemsToUpdate.Add("DTFO");
                    }

                    if (_dataType.FormatExt != item._dataType.FormatExt)
                    {
                        dataFormatExt = item._dataType.FormatExt;
                        _dataType.FormatExt = dataFormatExt.Value;
                        itemsToUpdate.Add("DTFE");
                    }
                }

                if (_hidden != item._hidden && item._isValueAvailableMap.TryGetValue("UserActionHidden", out mapVal))
                {
                    Hidden = item._hidden;
                    hidden = _hidden;
                    itemsToUpdate.Add("hide");
                }

                // If nothing differed or nothing was available, this throws; the catch logs and
                // rethrows it with nothing to restore.
                if (itemsToUpdate.Count == 0)
                    throw new InvalidOperationException("No fields to update");

                // Clearing the flag first is required, because UpdateOnServer does nothing while
                // it is set. The module id is always passed along with the collected parts.
                _disableChangedListener = false;
                UpdateOnServer(description, deviceType, _moduleId, publicData, privateData, referencedActions,
                               dataTypeCode, dataFormatStd, dataFormatExt, hidden, actionGroup);
            }
            catch (Exception ex)
            {
                // Every fault, including one from CanModify or a setter's own checks, is logged
                // before the fields are restored.
                _logger.Error(ex);
                // In case of an exception (f.ex. insufficient rights) we need to revert the internal member values as before calling this method!
                if (itemsToUpdate.Contains("descr"))
                    _description = oldDescription;
                if (itemsToUpdate.Contains("DNTD"))
                    _publicData = oldPublicData;
                if (itemsToUpdate.Contains("TVND"))
                    _privateData = oldPrivateData;
                if (itemsToUpdate.Contains("REFI"))
                    _referencedActions = oldReferencedActions;
                if (itemsToUpdate.Contains("GRPD"))
                    _actionGroup = oldActionGroup;
                if (itemsToUpdate.Contains("DVCD"))
                    _deviceType = oldDeviceType;
                // The data type is restored as a whole from the copy if any of its three parts
                // changed.
                if (itemsToUpdate.Contains("DTCO") || itemsToUpdate.Contains("DTFO") || itemsToUpdate.Contains("DTFE"))
                    _dataType = oldDataType;
                if (itemsToUpdate.Contains("hide"))
                    _hidden = oldHidden;
                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the flag is never left set after Update.
                _disableChangedListener = false;
            }
        }

        // Sends the given changes to the server and refreshes the modification date
        internal void UpdateOnServer(string description, short? deviceType, int? moduleId, byte[] publicData, byte[] privateData,
                                     int[] referencedActions, short? dataTypeCode, short? dataFormatStd, short? dataFormatExt,
                                     bool? hidden, DateTime? actionGroup)
        {
            // Calls made by setters while Update collects changes end here; Update sends them
            // afterwards in one call.
            if (_disableChangedListener)
                return;
            // A detached or unconnected action has no interface to write through, so the call
            // fails rather than silently keeping the change local.
            if (_action == null)
            {
                _logger.Error("The action is not connected to the server.");
                throw new InvalidOperationException("The action is not connected to the server.");
            }
            _action.Update(ModuleContext.ClientCore.InstanceId, description, deviceType, moduleId, publicData, privateData, referencedActions,
                           dataTypeCode, dataFormatStd, dataFormatExt, hidden, actionGroup);
            // The modification date is read back after the update and stored through the internal
            // setter, which also marks it loaded.
            LastModifiedDate = _action.LastModifiedDate(ModuleContext.ClientCore.InstanceId);
        }

        // Combines manufacturer id and manufacturer module id into one module id
        private static int GetUniqueModuleId(IManufacModulIds ids)
        {
            // The manufacturer id takes the upper 16 bits and the module id the lower ones. For
            // example, manufacturer 3 and module 7 give (3 << 16) + 7 = 196615.
            int manufacturerPart = ids.ManufactureID(ModuleContext.ClientCore.InstanceId) << 16;
            // The module part is added unshifted, so it fills the lower 16 bits only while it
            // stays below 65536.
            int modulePart = ids.ManufactureModuleID(ModuleContext.ClientCore.InstanceId);
            // checked makes an overflowing sum throw OverflowException instead of wrapping. The
            // shift itself is unchecked, so a manufacturer id of 32768 already gives a negative
            // upper part.
            return checked(manufacturerPart + modulePart);
        }

        // Returns true if the action belongs to the current module or to a module it may replace
        internal bool BelongsToCurrentModule()
        {
            // The ModuleId getter may fetch the id lazily; the alias lookup, which asks the client
            // for its alias list, runs only when the direct match fails.
            return ModuleId == ModuleContext.ClientCore.ModuleId || IsAliasOfCurrentModule();
        }

        // Returns true if the current module may replace the module that executed the action
        private bool IsAliasOfCurrentModule()
        {
            int currentModuleId = ModuleContext.ClientCore.ModuleId;
            // The client is cast to ISettings to get its alias list; a null list means no alias
            // can match.
            List<IModuleAlias> aliases = ((ISettings)ModuleContext.ClientCore.NoahClient).GetModuleAliases(ModuleContext.ClientCore.InstanceId);
            if (aliases == null)
                return false;

            foreach (IModuleAlias alias in aliases)
            {
                // The id of the module this alias entry describes, built the same way as the
                // action's ModuleId.
                int aliasModuleId = GetUniqueModuleId(alias.ManModIds(ModuleContext.ClientCore.InstanceId));
                // An alias whose replaceable list is null is skipped; the list is fetched again
                // for the loop.
                if (alias.CanReplaceManModIds(ModuleContext.ClientCore.InstanceId) != null)
                {
                    foreach (IManufacModulIds replaceable in alias.CanReplaceManModIds(ModuleContext.ClientCore.InstanceId))
                    {
                        int replaceableModuleId = GetUniqueModuleId(replaceable);
                        // Both must hold: the current module is this alias, and the action's
                        // module is one the alias can replace. Example: current module 196615
                        // equal to aliasModuleId, and action module 131073 in the replaceable
                        // list, gives true.
                        if (currentModuleId == aliasModuleId && ModuleId == replaceableModuleId)
                            return true;
                    }
                }
            }
            return false;
        }

        // Returns true if another action of the patient references this action
        private bool IsReferencedByOtherActions()
        {
            // Collects the referenced ids of every action of the patient, this one included,
            // before a single Contains check.
            List<int> referencedIds = new List<int>();
            // The chain is Parent (the Actions list), then its Parent (the Session), then
            // session.Parent.Parent (the Patient). A missing link throws InvalidOperationException
            // rather than returning false.
            if (Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            if (Parent.Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            Session session = Parent.Parent;
            if (session.Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            Patient patient = session.Parent.Parent;
            if (patient == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            if (patient.Sessions == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }

            foreach (Session patientSession in patient.Sessions)
            {
                // A session with no action list holds no references; the later sessions are still
                // checked.
                if (patientSession.Actions == null)
                    continue;

                foreach (Action act in patientSession.Actions)
                {
                    // An action without references adds nothing, and the scan moves on to the next
                    // action.
                    if (act.ReferencedActions == null)
                        continue;

                    int[] actionReferences = act.ReferencedActions;
                    for (int i = 0; i < actionReferences.Length; i++)
                    {
                        referencedIds.Add(actionReferences[i]);
                    }
                }
            }
            // This action counts as referenced if any collected id equals its Id; duplicates in
            // the list do not change the result.
            return referencedIds.Contains(Id);
        }

        // Checks that all referenced actions belong to the current patient of the client
        private static bool ReferencedActionsOfCurrentPatient(int[] referencedActions)
        {
            // An empty or null list is accepted without contacting the client.
            if (referencedActions == null || referencedActions.Length == 0)
                return true;

            INoahClient noahClient = ModuleContext.ClientCore.NoahClient;
            if (noahClient == null)
            {
                _logger.Error("No connection to the Noah client.");
                throw new InvalidOperationException("No connection to the Noah client.");
            }

            int instanceId = ModuleContext.ClientCore.InstanceId;
            List<int> patientActionIds = new List<int>();
            // Uses the client's current patient, not the patient the action belongs to; sessions
            // with no action list are skipped.
            foreach (ISession session in ((IPatient)((IClientCore)noahClient).CurrentPatient(instanceId)).SessionsIF(instanceId))
            {
                if (session.ActionsIF(instanceId) != null)
                {
                    foreach (IAction action in session.ActionsIF(instanceId))
                    {
                        patientActionIds.Add(action.ID(instanceId));
                    }
                }
            }
            // If the current patient has no actions at all, any non-empty list is rejected.
            if (patientActionIds.Count == 0)
                return false;
            // Except works on distinct values, so duplicates are harmless. Example: references {4,
            // 9, 9} and patient actions {4, 5, 9} leave nothing, so the result is true.
            return referencedActions.Except(patientActionIds).Count() == 0;
        }

        // Checks that all newly referenced actions belong to the patient of the action
        private bool ReferencedActionsAvailable(int[] referencedActions)
        {
            // The parent chain is checked before the empty-list shortcut, so a broken chain throws
            // even when no ids are given.
            if (Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            if (Parent.Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            Session session = Parent.Parent;
            if (session.Parent == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            Patient patient = session.Parent.Parent;
            if (patient == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }
            if (patient.Sessions == null)
            {
                _logger.Error("This is a bug. Please, contact Noah 4 developers.");
                throw new InvalidOperationException("This is a bug. Please, contact Noah 4 developers.");
            }

            if (referencedActions == null || referencedActions.Length == 0)
                return true;

            // Ids of all actions in all sessions of the action's own patient, read from the local
            // objects.
            List<int> patientActionIds = new List<int>();
            foreach (Session patientSession in patient.Sessions)
            {
                if (patientSession.Actions != null)
                {
                    foreach (Action act in patientSession.Actions)
                    {
                        patientActionIds.Add(act.Id);
                    }
                }
            }
            // A patient with no actions rejects any non-empty list.
            if (patientActionIds.Count == 0)
                return false;

            // Only ids not already referenced are checked. Example: current {4} and new {4, 12}
            // leave {12}; with patient actions {4, 7}, 12 is unknown and the result is false.
            List<int> newReferences = _referencedActions != null
                ? referencedActions.Except(_referencedActions).ToList()
                : referencedActions.ToList();
            List<int> unknownReferences = newReferences.Except(patientActionIds).ToList();
            return unknownReferences.Count == 0;
        }

        // Checks whether the action may be modified by the current client; throws if not
        private bool CanModify()
        {
            // CanModify either returns true or throws, so callers see a denial as an exception. An
            // archived version is rejected before any other check.
            if (_isFromClientArchive)
            {
                _logger.Error("Cannot update a client archived action.");
                throw new InvalidOperationException("Cannot update a client archived action.");
            }
            // A detached action is freely editable; the checks below need its place in a session
            // and patient.
            if (_parent == null)
                return true;

            // Only calendar days are compared. An action created at 23:59 fails at 00:01 server
            // time the next day unless the client allows editing old actions.
            DateTime createDate = CreateDate;
            if (createDate.Date != ((IClientCore)ModuleContext.ClientCore.NoahClient).NoahServerTime(ModuleContext.ClientCore.InstanceId).Date
                && !ModuleContext.ClientCore.EditOldActions)
            {
                _logger.Error("Cannot modify an action that was not created today.");
                throw new InvalidOperationException("Cannot modify an action that was not created today.");
            }
            // Scans every action of the patient; an action that another one points to is locked.
            if (IsReferencedByOtherActions())
            {
                _logger.Error("Cannot modify an action that is referenced by other actions.");
                throw new InvalidOperationException("Cannot modify an action that is referenced by other actions.");
            }
            // The action must come from the current module, or from one the current module may
            // replace as an alias.
            if (ModuleId == ModuleContext.ClientCore.ModuleId)
                return true;
            if (IsAliasOfCurrentModule())
                return true;

            // The id goes only to the info log; the exception text stays generic.
            if (_logger.IsInfoEnabled)
                _logger.InfoFormat("Action {0} was created by another module.", Id);
            _logger.Error("Cannot modify an action that was created by another module.");
            throw new InvalidOperationException("Cannot modify an action that was created by another module.");
        }

        #endregion

        #region Public methods

        //! Returns the number of archived versions of the action.
        public int GetArchivedActionsCount()
        {
            // An unsaved action (Id 0) and one with no client interface both report zero without a
            // client call.
            if (Id == 0)
                return 0;
            if (_action == null)
                return 0;
            return ((IClientCore)ModuleContext.ClientCore.NoahClient).GetArchivedActionsCount(ModuleContext.ClientCore.InstanceId, Id, false);
        }

        //! Returns the archived versions of the action.
        public ReadOnlyCollection<Action> GetArchivedActions()
        {
            // Returns null, not an empty collection, for an unsaved action or when the client
            // returns no list.
            if (Id == 0)
                return null;

            List<IAction> archivedActions = ((IClientCore)ModuleContext.ClientCore.NoahClient).GetArchivedActions(ModuleContext.ClientCore.InstanceId, Id);
            if (archivedActions != null)
            {
                List<Action> result = new List<Action>();
                foreach (IAction archived in archivedActions)
                {
                    // Each version is wrapped with no parent and marked as archived, so CanModify
                    // rejects any change to it.
                    result.Add(new Action(archived, null) { _isFromClientArchive = true });
                }
                // Callers get a read-only wrapper, so the list itself cannot be changed.
                return result.AsReadOnly();
            }
            return null;
        }

        //! Returns a copy of the action.
        public Action Copy()
        {
            // The copy is built with the constructor that takes another Action.
            return new Action(this);
        }

        //! Returns a copy of the action with its public data converted to the given format.
        public Action ConvertData(short convertToFormat)
        {
            try
            {
                // The getter loads the stored data type into _dataType the first time.
                DataType loaded = DataType;
                // Uses _dataType directly, after the getter above has loaded it.
                if (_logger.IsDebugEnabled)
                    _logger.DebugFormat("Converting action {0} with data type {1} from format {2} to format {3}", Id, _dataType.Code, _dataType.Format, convertToFormat);

                Action result = new Action(this);
                // When the format already matches, a plain copy is returned with no conversion
                // call.
                if (_dataType.Format == convertToFormat)
                    return result;

                // An action with a parent is converted by its own client interface; a detached one
                // is converted by the client core from the local data.
                if (Parent != null)
                {
                    // Loads and caches the public data if needed; the returned clone is not used.
                    GetPublicData();
                    byte[] converted = (byte[])_action.ConvertData(ModuleContext.ClientCore.InstanceId, convertToFormat);
                    // A null conversion result is passed on as null instead of a copy.
                    if (converted == null)
                        return null;

                    Action convertedAction = new Action(this);
                    convertedAction._publicData = converted;
                    // The new type keeps the code and takes the target format; FormatExt stays as
                    // a new DataType sets it.
                    DataType convertedType = new DataType();
                    convertedType.Code = _dataType.Code;
                    convertedType.Format = convertToFormat;
                    // The type is set on the copy only; the stored action keeps its own.
                    convertedAction._dataType = convertedType;
                    // Marking the key means that, if the copy has a parent, its DataType getter
                    // returns this type instead of loading the stored one.
                    convertedAction._isValueAvailableMap[NoahProperty.UserActionDataType.Key] = true;
                    return convertedAction;
                }

                if (ModuleContext.ClientCore == null || ModuleContext.ClientCore.NoahClient == null)
                    throw new InvalidOperationException("No connection to the client core.");

                // Converts the local _publicData field as it stands, using the explicit code and
                // both formats.
                byte[] publicData = (byte[])((IClientCore)ModuleContext.ClientCore.NoahClient).ConvertPublicData(ModuleContext.ClientCore.InstanceId,
                    _dataType.Code, _dataType.Format, convertToFormat, _publicData);
                if (publicData == null)
                    return null;

                Action copy = new Action(this);
                copy._publicData = publicData;
                DataType dataType = new DataType();
                dataType.Code = _dataType.Code;
                dataType.Format = convertToFormat;
                // Assigned through the setter, so the copy's CanModify runs and, for a detached
                // copy, the Exists check as well.
                copy.DataType = dataType;
                return copy;
            }
            catch (Exception ex)
            {
                // Every fault is logged here and then rethrown unchanged.
                _logger.Error(ex);
                throw;
            }
        }

        //! Validates the public data of the action against its data type.
        public void ValidateData()
        {
            try
            {
                // The validator fills errorText by ref, but the exception thrown below uses a
                // fixed message.
                string errorText = string.Empty;
                bool isValid;

                // Reads _dataType directly, unlike the checks below, which go through the DataType
                // getter.
                if (_logger.IsDebugEnabled)
                    _logger.DebugFormat("Validating action {0} with data type {1} and format {2}", Id, _dataType.Code, _dataType.Format);

                if (ModuleContext.ClientCore == null || ModuleContext.ClientCore.NoahClient == null)
                    throw new InvalidOperationException("No connection to the client core.");

                IClientCore clientCoreIF = (IClientCore)ModuleContext.ClientCore.NoahClient;
                // The pair Format 500 with Code 1 goes to ValidateXMLAudiogramFormat; every other
                // pair goes to the general validator with its code and format.
                if (DataType.Format == 500 && DataType.Code == 1)
                {
                    // Loads the public data first so the validator gets the current bytes rather
                    // than an unloaded null field.
                    GetPublicData();
                    isValid = clientCoreIF.ValidateXMLAudiogramFormat(ModuleContext.ClientCore.InstanceId, _publicData, ref errorText);
                }
                else
                {
                    GetPublicData();
                    isValid = clientCoreIF.ValidateXMLFormatAction(ModuleContext.ClientCore.InstanceId, _publicData, DataType.Code, DataType.Format, ref errorText);
                }

                // An invalid result becomes a FormatException, which the catch logs and rethrows.
                if (!isValid)
                    throw new FormatException("The public data of the action is not valid.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        #endregion

        #region Access methods

        //! Specialization of the property [Id] that allows setting the value internally.
        public new int Id
        {
			// Hides the base Id so that this class can add an internal setter; reads and writes go
			// to the base value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Id;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
            {
                base.Id = value;
            }
        }

        //! User-defined date to which the action is assigned.
        public DateTime ActionGroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Lazy pattern shared by the getters below: the first read fetches from _action,
                // or falls back to a default when there is none, and marks the key so later reads
                // use the field.
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionActionGroup.Key)) 
                {
                    _actionGroup = _action != null ? _action.ActionGroup(ModuleContext.ClientCore.InstanceId) : DateTime.MinValue;
                    _isValueAvailableMap[NoahProperty.UserActionActionGroup.Key] = true;
                }
                return _actionGroup;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // CanModify throws instead of returning false, so a denied change stops here with
                // an exception.
                if (!CanModify()) return;
                // The server is updated before the field, so a failing server call leaves the
                // local value unchanged.
                if (Parent != null)
                {
                    UpdateOnServer(null, null, _moduleId, null, null, null, null, null, null, null, value);
                }
                _actionGroup = value;
                _isValueAvailableMap[NoahProperty.UserActionActionGroup.Key] = true;
            }
        }

        //! Creation date of the action.
        public DateTime CreateDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionCreateDate.Key)) 
                {
                    _createDate = _action != null ? _action.CreateDate(ModuleContext.ClientCore.InstanceId) : DateTime.MinValue;
                    _isValueAvailableMap[NoahProperty.UserActionCreateDate.Key] = true;
                }
                return _createDate;
            }
            // Internal setters skip CanModify and the server; they only store the value and mark
            // it loaded.
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _createDate = value;
                _isValueAvailableMap[NoahProperty.UserActionCreateDate.Key] = true;
            }
		}
		
        //! Data type and format of the public data.
        public DataType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A detached action returns the field itself, which may be null, with no loading
                // and no copy.
                if (_parent == null)
                    return _dataType;

                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionDataType.Key))
                {
                    // Without an interface the key stays unmarked, and a missing type is replaced
                    // by an empty one; later reads try again.
                    if (_action != null)
                    {
                        _dataType = new DataType(_action.DataTypeCode(ModuleContext.ClientCore.InstanceId),
                                                 _action.DataFmtStd(ModuleContext.ClientCore.InstanceId),
                                                 _action.DataFmtExt(ModuleContext.ClientCore.InstanceId));
                        _isValueAvailableMap[NoahProperty.UserActionDataType.Key] = true;
                    }
                    else if (_dataType == null)
                    {
                        _dataType = new DataType();
                    }
                }
                // Returns _dataType.Copy() rather than the field, so callers change the action's
                // type by assigning through the setter.
                return _dataType.Copy();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The permission check runs before any part is compared or sent.
                if (!CanModify()) return;

                if (Parent != null)
                {
                    // Only the parts that differ are sent. Null means "leave unchanged" on the
                    // server. The getter loads the stored data type into _dataType first.
                    DataType loaded = DataType;
                    // Example: stored (1, 2, 0) and value (1, 3, 0) send only dataFormatStd = 3;
                    // the other two parts are null.
                    short? dataTypeCode = _dataType.Code != value.Code ? value.Code : (short?)null;
                    short? dataFormatStd = _dataType.Format != value.Format ? value.Format : (short?)null;
                    short? dataFormatExt = _dataType.FormatExt != value.FormatExt ? value.FormatExt : (short?)null;

                    UpdateOnServer(null, null, _moduleId, null, null, null, dataTypeCode, dataFormatStd, dataFormatExt, null, null);
                    // The caller's object itself is stored, not a copy.
                    _dataType = value;
                }
                else
                {
                    // The Exists check runs only for detached actions. For an action with a
                    // parent, the value goes straight to the server.
                    if (!value.Exists())
                    {
                        _logger.Error("The data type of the action is not valid.");
                        throw new InvalidOperationException("The data type of the action is not valid.");
                    }
                    _dataType = value;
                }
                // The key is marked in both branches, so later reads return the assigned type.
                _isValueAvailableMap[NoahProperty.UserActionDataType.Key] = true;
            }
        }

        //! Description of the action.
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionDescription.Key)) 
                {
                    // With no interface the description defaults to null.
                    _description = _action != null ? _action.Description(ModuleContext.ClientCore.InstanceId) : null;
                    _isValueAvailableMap[NoahProperty.UserActionDescription.Key] = true;
                }
                return _description;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!CanModify()) return;
                // IsNullOrEmpty already rules out length 0, so the check below limits the length
                // to 1 through 64; a 65-character value throws ArgumentException.
                if (string.IsNullOrEmpty(value))
                {
                    _logger.Error("Property 'Description' cannot be empty or null!");
                    throw new ArgumentException("Property 'Description' cannot be empty or null!");
                }
                if (value.Length < 1 || value.Length > 64)
                {
                    _logger.Error("Property 'Description' cannot contain more than 64 characters");
                    throw new ArgumentException("Property 'Description' cannot contain more than 64 characters");
                }
                // Only an action with a parent sends the new text; a detached one just stores it.
                if (Parent != null)
                {
                    UpdateOnServer(value, null, _moduleId, null, null, null, null, null, null, null, null);
                }
                _description = value;
                _isValueAvailableMap[NoahProperty.UserActionDescription.Key] = true;
            }
        }

        //! Type of the device that executed the action.
        public short DeviceType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionDeviceType.Key)) 
                {
                    // With no interface the device type defaults to 0.
                    _deviceType = _action != null ? _action.DeviceType(ModuleContext.ClientCore.InstanceId) : (short)0;
                    _isValueAvailableMap[NoahProperty.UserActionDeviceType.Key] = true;
                }
                return _deviceType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!CanModify()) return;
                // Sends the new device type as the only non-null part besides the module id.
                if (Parent != null)
                {
                    UpdateOnServer(null, value, _moduleId, null, null, null, null, null, null, null, null);
                }
                _deviceType = value;
                _isValueAvailableMap[NoahProperty.UserActionDeviceType.Key] = true;
            }
        }

        //! A flag indicating whether this item should be shown in the user interface.
        public bool Hidden
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionHidden.Key)) 
                {
                    // With no interface the flag defaults to false.
                    _hidden = _action != null ? _action.Hidden(ModuleContext.ClientCore.InstanceId) : false;
                    _isValueAvailableMap[NoahProperty.UserActionHidden.Key] = true;
                }
                return _hidden;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (!CanModify()) return;
                if (Parent != null)
                {
                    UpdateOnServer(null, null, _moduleId, null, null, null, null, null, null, value, null);
                }
                _hidden = value;
                _isValueAvailableMap[NoahProperty.UserActionHidden.Key] = true;
            }
        }

        //! Modification date of the action.
        public DateTime LastModifiedDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionLastModifiedDate.Key)) 
                {
                    // With no interface the date defaults to DateTime.MinValue.
                    _lastModifiedDate = _action != null ? _action.LastModifiedDate(ModuleContext.ClientCore.InstanceId) : DateTime.MinValue;
                    _isValueAvailableMap[NoahProperty.UserActionLastModifiedDate.Key] = true;
                }
                return _lastModifiedDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _lastModifiedDate = value;
                _isValueAvailableMap[NoahProperty.UserActionLastModifiedDate.Key] = true;
            }
        }
		
        //! Module which executed the action.
        public Module Module
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The module is looked up lazily among the modules of
                // ModuleContext.ClientCore.Data by ModuleId. If none matches, the field stays null
                // and the search runs again on the next read.
                if (_module == null)
                {
                    if (ModuleContext.ClientCore != null && ModuleContext.ClientCore.Data != null)
                    {
                        foreach (Module m in ModuleContext.ClientCore.Data.GetModules())
                        {
                            if (ModuleId == m.ModuleId)
                            {
                                // Caches a new Module built from the match rather than the listed
                                // object itself.
                                _module = new Module(m);
                                break;
                            }
                        }
                    }
                }
                return _module;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _module = value;
            }
        }

		//! ID of the module which executed the action.
        public int ModuleId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionModuleID.Key)) 
                {
                    // With no interface the module id defaults to 0.
                    _moduleId = _action != null ? _action.ModuleID(ModuleContext.ClientCore.InstanceId) : 0;
                    _isValueAvailableMap[NoahProperty.UserActionModuleID.Key] = true;
                }
                return _moduleId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _moduleId = value;
                _isValueAvailableMap[NoahProperty.UserActionModuleID.Key] = true;
            }
        }

		//! Session to which the action belongs.
        public Actions Parent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Null means detached; see the _parent field.
                return _parent;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _parent = value;
            }
        }

        //! Returns the private data of the action.
        public byte[] GetPrivateData()
        {
            // With no interface the private data defaults to null.
            if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionPrivateData.Key)) 
            {
                _privateData = _action != null ? _action.PrivateData(ModuleContext.ClientCore.InstanceId) : null;
                _isValueAvailableMap[NoahProperty.UserActionPrivateData.Key] = true;
            }
            if (_privateData == null)
                return null;
            // A clone is returned, so changes to the result do not reach the cached array.
            return (byte[])_privateData.Clone();
        }

        //! Updates private action data.
        /*! \param data Private action data.
         *  Size restrictions:
         *  - Private data added with this method may not exceed the maximum small blob size of the server.
         *  - Setting null on an action that belongs to a session stores an empty array.
         */
        public void SetPrivateData(byte[] data)
        {
            byte[] privateData;

            // The permission check runs before the size check and before any server call.
            if (!CanModify()) return;

            if (data != null)
            {
                int length = data.Length;
                // The maximum is an int?. If it is null, the lifted comparison is false and no
                // limit applies. Example: 100 bytes against a maximum of 50 throws
                // ArgumentException.
                int? maximum = ModuleContext.ClientCore.NoahProperties.MaxSmallBlobSize;
                if (length > maximum)
                {
                    _logger.Error("The private data was not set, because it exceeded max size");
                    throw new ArgumentException("Private action data too large");
                }
            }
            // A detached action keeps a clone of the data, or null, without contacting the server.
            if (Parent == null)
            {
                _privateData = data != null ? (byte[])data.Clone() : data;
            }
            else if (data == null)
            {
                // On an action with a parent, null is sent and stored as an empty array.
                UpdateOnServer(null, null, _moduleId, null, new byte[0], null, null, null, null, null, null);
                _privateData = new byte[0];
            }
            else
            {
                // The data is cloned before it is sent, so later changes to the caller's array
                // affect neither the server call nor the field.
                privateData = (byte[])data.Clone();
                UpdateOnServer(null, null, _moduleId, null, privateData, null, null, null, null, null, null);
                _privateData = privateData;
            }
            _isValueAvailableMap[NoahProperty.UserActionPrivateData.Key] = true;
        }

        //! Returns the public data of the action.
        public byte[] GetPublicData()
        {
            // With no interface the public data defaults to null.
            if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionRawData.Key)) 
            {
                _publicData = _action != null ? _action.PublicData(ModuleContext.ClientCore.InstanceId) : null;
                _isValueAvailableMap[NoahProperty.UserActionRawData.Key] = true;
            }
            if (_publicData == null)
                return null;
            // A clone is returned, so changes to the result do not reach the cached array.
            return (byte[])_publicData.Clone();
        }

        //! Updates public action data.
        /*! \param data Public action data.
         * 
         *  Size restrictions:
         *  - Public data added with this method may not exceed the maximum big blob size of the server.
         *  - Setting null on an action that belongs to a session stores an empty array.
         */
        public void SetPublicData(byte[] data)
        {
            byte[] publicData;

            if (!CanModify()) return;

            if (data != null)
            {
                int length = data.Length;
                // Same rule as for private data but against MaxBigBlobSize; a null maximum means
                // no limit.
                int? maximum = ModuleContext.ClientCore.NoahProperties.MaxBigBlobSize;
                if (length > maximum)
                {
                    _logger.Error("The public data was not set, because it exceeded max size");
                    throw new ArgumentException("Public action data too large");
                }
            }
            // A detached action keeps a clone of the data, or null, without contacting the server.
            if (Parent == null)
            {
                _publicData = data != null ? (byte[])data.Clone() : data;
            }
            else if (data == null)
            {
                // On an action with a parent, null is sent and stored as an empty array.
                UpdateOnServer(null, null, _moduleId, new byte[0], null, null, null, null, null, null, null);
                _publicData = new byte[0];
            }
            else
            {
                // The data is cloned before it is sent, so later changes to the caller's array do
                // not reach the field.
                publicData = (byte[])data.Clone();
                UpdateOnServer(null, null, _moduleId, publicData, null, null, null, null, null, null, null);
                _publicData = publicData;
            }
            _isValueAvailableMap[NoahProperty.UserActionRawData.Key] = true;
        }

        //! Get the reference action ids
        public int[] ReferencedActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionReferencedActionIDs.Key)) 
                {
                    // With no interface the referenced ids default to null.
                    _referencedActions = _action != null ? _action.ReferencedActionIDs(ModuleContext.ClientCore.InstanceId) : null;
                    _isValueAvailableMap[NoahProperty.UserActionReferencedActionIDs.Key] = true;
                }
                if (_referencedActions == null)
                    return null;
                // A clone is returned, so changes to the result do not reach the cached array.
                return (int[])_referencedActions.Clone();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                int[] referencedActions;

                if (!CanModify()) return;

                // A detached action checks all ids against the client's current patient; a null
                // value is stored without a check.
                if (Parent == null)
                {
                    if (value == null)
                    {
                        _referencedActions = value;
                    }
                    else
                    {
                        referencedActions = (int[])value.Clone();
                        if (!ReferencedActionsOfCurrentPatient(referencedActions))
                        {
                            _logger.Error("Cannot perform operation while active client has lesser right over action modules/patients than those referenced.");
                            throw new ArgumentException("Cannot perform operation while active client has lesser right over action modules/patients than those referenced.");
                        }
                        _referencedActions = referencedActions;
                    }
                }
				else if (value == null)
				{
                    // On an action with a parent, null is sent and stored as an empty array.
                    UpdateOnServer(null, null, _moduleId, null, null, new int[0], null, null, null, null, null);
					_referencedActions = new int[0];
				}
                else
                {
                    referencedActions = (int[])value.Clone();
                    // With a parent, only ids not already referenced must exist among the action's
                    // own patient's actions; see ReferencedActionsAvailable.
                    if (!ReferencedActionsAvailable(referencedActions))
                    {
                        _logger.Error("Cannot perform operation while active client has lesser right over action modules/patients than those referenced.");
                        throw new ArgumentException("Cannot perform operation while active client has lesser right over action modules/patients than those referenced.");
                    }
                    UpdateOnServer(null, null, _moduleId, null, null, referencedActions, null, null, null, null, null);
                    _referencedActions = referencedActions;
                }
                // The key is marked on every path, so the next read returns the value just set.
                _isValueAvailableMap[NoahProperty.UserActionReferencedActionIDs.Key] = true;
            }
        }

        //! Initials of the user creating/altering the action.
        public string UserInitials
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!_isValueAvailableMap.ContainsKey(NoahProperty.UserActionUserInitials.Key)) 
                {
                    // With no interface the initials default to null.
                    _userInitials = _action != null ? _action.UserInitials(ModuleContext.ClientCore.InstanceId) : null;
                    _isValueAvailableMap[NoahProperty.UserActionUserInitials.Key] = true;
                }
                return _userInitials;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal set
            {
                _userInitials = value;
                _isValueAvailableMap[NoahProperty.UserActionUserInitials.Key] = true;
            }
        }

        /// <summary>
        /// Exposes the underlying client interface, which is null for an action without one.
        /// </summary>
        internal IAction ClientActionIF
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _action;
            }
        }

        /// <summary>
        /// Dropping a key makes the matching getter fetch from the server on its next read.
        /// </summary>
        internal void RemoveChangedItem(string propName)
        {
            if (_isValueAvailableMap.ContainsKey(propName))
                _isValueAvailableMap.Remove(propName);
        }

        /// <summary>
        /// Clears every key, so each lazy field reloads on its next read; the Module and Parent
        /// fields are not affected.
        /// </summary>
        internal void ResetChanged()
        {
            _isValueAvailableMap.Clear();
        }

        #endregion

        #region IChain implementation

        /// <summary>
        /// Accepts every request by returning true without reading args.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IChain.HandleRequest(INCEventArgs args)
        {
            return true;
        }

        #endregion

        #region IComparable implementation

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(Action other)
        {
            // Orders by creation date, oldest first, and breaks ties by Id. Example: equal dates
            // with Id 5 and Id 9 give -4, so the action with Id 5 sorts first. Reading CreateDate
            // may fetch it from the server.
            if (this.CreateDate == other.CreateDate)
            {
                // If the dates are identical we cannot rely on it only for the sorting, because
                // we will lose the insert/update logic that List<T>.Sort() is built upon - instead
                // we do a quick hack to get identical dates to be sorted by their id instead:
                return Id-other.Id;
            }
            else if (this.CreateDate < other.CreateDate)
            {
                return -1;
            }
            // Lastly we must account for the possibility that this action is newer than the other:
            return 1;
        }

        #endregion
    }
}

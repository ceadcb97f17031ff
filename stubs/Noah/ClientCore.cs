// Stand-in for the Noah client service: the client core a connected module talks to (current
// patient and user, sessions and actions, unbound actions, setups, patient identifications,
// module connections) and the catalogues of its settings. Every call answers from the stand-in's
// database (see NoahService).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privevex.Noah.ClientIF
{
    /// <summary>Result of a module connection; 0 is success.</summary>
    public enum NCRCode
    {
        OK = 0,
        ModuleNotRegistered = 1
    }

    public interface IClientCore
    {
        object CurrentPatient(int instanceId);
        object CurrentUser(int instanceId);
        DateTime NoahServerTime(int instanceId);
        NoahProperties GetNoahProperties(int instanceId);
        NCRCode ConnectModule(int ownModuleId, int moduleId, bool asPrintHandler, ref object launchData, ref int moduleHandle);
        bool UnregisterModule(int instanceId, int moduleHandle);
        void SetModuleAlias(int instanceId, int moduleId);
        bool IsNoahAlive(int instanceId);
        int GetLanguageID(int instanceId);
        int GetRegionId(int instanceId);
        bool StartGUI(int instanceId);
        object GetGlobalClientSettings(int instanceId, string key);
        IEnumerable<IAction> GetActionCollection(int instanceId, int moduleId);
        int GetArchivedActionsCount(int instanceId, int actionId, bool unbound);
        List<IAction> GetArchivedActions(int instanceId, int actionId);
        List<IUnBoundAction> GetArchivedUnBoundActions(int instanceId, int actionId);
        object ConvertPublicData(int instanceId, short dataTypeCode, short fromDataFmt, short toDataFmt, byte[] data);
        bool ValidateXMLAudiogramFormat(int instanceId, byte[] data, ref string errorText);
        bool ValidateXMLFormatAction(int instanceId, byte[] data, short dataTypeCode, short dataFmt, ref string errorText);
        bool SetPatientIDByInfo(int instanceId, int[] patientInfo, out int patientId);
        bool GetPatientIDsByInfo(int instanceId, object patientInfo, out int[] patientIds);
        void GetPatientFromIdentification(int instanceId, string patientInfo, int type, out int[] patientIds);
        void PutPatientIdentification(int instanceId, int patientId, int type, string identification);
        void DeletePatientIdentification(int instanceId, int patientId, int type, string identification);
        object GetPatientsSetup(int instanceId, int patientId, int moduleId, bool obsolete);
        object GetPatientSetupForCompanyModules(int instanceId, int moduleId, bool obsolete);
        object GetManufacturerSetupKeys(int instanceId, int manufacturerId);
        object GetManufacturerSetup(int instanceId, int manufacturerId, string[] keys);
        object CreateManufacturerSetup(int instanceId, int manufacturerId, string key, byte[] setup);
        void PutManufacturerSetup(int instanceId, IManufacturerSetup[] setups);
        void IMCRequest(int instanceId, int moduleId, int callerModuleId, object imcClient);
        void RevokeIMCRequest(int instanceId, int moduleId);
    }

    public partial interface INoahClient : IClientCore, ISettings
    {
        bool AddAction(int instanceId, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, bool hidden, DateTime actionGroup, out int actionId, out int sessionId);
        bool AddActions(int instanceId, string[] descriptions, short[] deviceTypes, short[] dataFmtStds, short[] dataFmtExts, int[] moduleIds, short[] dataTypeCodes, byte[][] publicData, byte[][] privateData, int[][] referencedActionIds, bool[] hidden, DateTime[] actionGroups, ref int[] actionIds, ref int sessionId);
        bool AddNonCurrentAction(int instanceId, DateTime createDate, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, out int actionId, out int sessionId, bool hidden, DateTime actionGroup);
        void AddUnBoundAction(int instanceId, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, bool hidden, DateTime actionGroup, out int unboundActionId);
        List<IUnBoundAction> GetUnBoundActions(int instanceId);
        object GetUnBoundAction(int instanceId, int unboundActionId);
    }

    internal partial class NoahClient
    {
        /// <summary>The module this connection works for (ConnectModule), its alias and its handle.</summary>
        private int connectedModuleId;
        private int moduleAlias;
        private int moduleHandle;

        public object CurrentPatient(int instanceId)
        {
            this.CheckInstance(instanceId);
            int id = NoahService.Read(db => db.CurrentPatientId);
            return id == 0 ? null : new PatientIF(id);
        }

        public object CurrentUser(int instanceId)
        {
            this.CheckInstance(instanceId);
            int id = NoahService.Read(db => db.CurrentUserId);
            return id == 0 ? null : new UserIF(id);
        }

        public DateTime NoahServerTime(int instanceId)
        {
            this.CheckInstance(instanceId);
            return DateTime.Now;
        }

        public NoahProperties GetNoahProperties(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.Properties);
        }

        /// <summary>Connects the client to a registered module; the handle names that connection.</summary>
        public NCRCode ConnectModule(int ownModuleId, int moduleId, bool asPrintHandler, ref object launchData, ref int moduleHandle)
        {
            this.CheckInstance(this.instanceId);
            if (!NoahService.Read(db => db.Modules.Any(m => m.Id == moduleId)))
            {
                return NCRCode.ModuleNotRegistered;
            }
            this.connectedModuleId = moduleId;
            this.moduleHandle = NoahService.Change(db => db.NextId());
            moduleHandle = this.moduleHandle;
            return NCRCode.OK;
        }

        public bool UnregisterModule(int instanceId, int moduleHandle)
        {
            this.CheckInstance(instanceId);
            if (moduleHandle == 0 || moduleHandle != this.moduleHandle)
            {
                return false;
            }
            this.moduleHandle = 0;
            this.connectedModuleId = 0;
            this.moduleAlias = 0;
            return true;
        }

        public void SetModuleAlias(int instanceId, int moduleId)
        {
            this.CheckInstance(instanceId);
            this.moduleAlias = moduleId;
        }

        public bool IsNoahAlive(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.IsRunning;
        }

        public int GetLanguageID(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.LanguageId);
        }

        public int GetRegionId(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.RegionId);
        }

        /// <summary>Asks Noah to show its own window; the stand-in counts the requests.</summary>
        public bool StartGUI(int instanceId)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db => db.GuiRequests++);
            return true;
        }

        public object GetGlobalClientSettings(int instanceId, string key)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db =>
            {
                object value;
                return db.GlobalClientSettings.TryGetValue(key, out value) ? value : null;
            });
        }

        /// <summary>The current patient's actions made by the given module.</summary>
        public IEnumerable<IAction> GetActionCollection(int instanceId, int moduleId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db =>
            {
                List<int> sessions = db.Sessions.Where(s => s.PatientId == db.CurrentPatientId).Select(s => s.Id).ToList();
                return db.Actions.Where(a => sessions.Contains(a.SessionId) && a.ModuleId == moduleId).Select(a => (IAction)new ActionIF(a.Id, false)).ToList();
            });
        }

        public int GetArchivedActionsCount(int instanceId, int actionId, bool unbound)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => (unbound ? db.UnboundActions : db.Actions).Where(a => a.Id == actionId).Select(a => a.Archive.Count).FirstOrDefault());
        }

        public List<IAction> GetArchivedActions(int instanceId, int actionId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.Actions.Where(a => a.Id == actionId).SelectMany(a => a.Archive).Select(a => (IAction)new ActionIF(a, false)).ToList());
        }

        public List<IUnBoundAction> GetArchivedUnBoundActions(int instanceId, int actionId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.UnboundActions.Where(a => a.Id == actionId).SelectMany(a => a.Archive).Select(a => (IUnBoundAction)new ActionIF(a, true)).ToList());
        }

        public object ConvertPublicData(int instanceId, short dataTypeCode, short fromDataFmt, short toDataFmt, byte[] data)
        {
            this.CheckInstance(instanceId);
            return Convert(dataTypeCode, fromDataFmt, toDataFmt, data);
        }

        /// <summary>Data in another format, through a converter registered for the data type and
        /// both formats; null (no conversion) without one. The stand-in runs no converter program:
        /// the data are handed on as they are.</summary>
        internal static byte[] Convert(short dataTypeCode, short fromDataFmt, short toDataFmt, byte[] data)
        {
            bool converter = NoahService.Read(db => db.Converters.Any(c => c.DataType == dataTypeCode && c.FromDataFmt == fromDataFmt && c.ToDataFmt == toDataFmt));
            return fromDataFmt == toDataFmt || converter ? data : null;
        }

        public bool ValidateXMLAudiogramFormat(int instanceId, byte[] data, ref string errorText)
        {
            this.CheckInstance(instanceId);
            return ValidateXml(data, ref errorText);
        }

        public bool ValidateXMLFormatAction(int instanceId, byte[] data, short dataTypeCode, short dataFmt, ref string errorText)
        {
            this.CheckInstance(instanceId);
            return ValidateXml(data, ref errorText);
        }

        /// <summary>The data must be a well-formed XML document.</summary>
        private static bool ValidateXml(byte[] data, ref string errorText)
        {
            try
            {
                var document = new System.Xml.XmlDocument();
                document.Load(new System.IO.MemoryStream(data ?? new byte[0]));
                return true;
            }
            catch (System.Xml.XmlException ex)
            {
                errorText = ex.Message;
                return false;
            }
        }

        /// <summary>Makes the first known patient of the list the current one.</summary>
        public bool SetPatientIDByInfo(int instanceId, int[] patientInfo, out int patientId)
        {
            this.CheckInstance(instanceId);
            int found = NoahService.Change(db =>
            {
                int id = (patientInfo ?? new int[0]).FirstOrDefault(i => db.Patients.Any(p => p.Id == i));
                if (id != 0)
                {
                    db.CurrentPatientId = id;
                }
                return id;
            });
            patientId = found;
            if (found != 0)
            {
                NoahService.Raise(instanceId, NCEventType.PatientChanged, 0, 0);
            }
            return found != 0;
        }

        /// <summary>Patients matching "Field|pattern|Field|pattern…" ('*' is any text, case ignored).</summary>
        public bool GetPatientIDsByInfo(int instanceId, object patientInfo, out int[] patientIds)
        {
            this.CheckInstance(instanceId);
            string[] terms = ((string)patientInfo ?? string.Empty).Split('|');
            patientIds = NoahService.Read(db => db.Patients.Where(p => Matches(p, terms)).Select(p => p.Id).ToArray());
            return patientIds.Length > 0;
        }

        private static bool Matches(PatientRecord patient, string[] terms)
        {
            for (int i = 0; i + 1 < terms.Length; i += 2)
            {
                System.Reflection.FieldInfo field = typeof(PatientRecord).GetField(terms[i]);
                string value = field == null ? null : Convert(field.GetValue(patient));
                string pattern = "^" + Regex.Escape(terms[i + 1]).Replace("\\*", ".*") + "$";
                if (value == null || !Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        private static string Convert(object value)
        {
            return value == null ? null : value.ToString();
        }

        /// <summary>Patients whose identification of the given type matches the pattern.</summary>
        public void GetPatientFromIdentification(int instanceId, string patientInfo, int type, out int[] patientIds)
        {
            this.CheckInstance(instanceId);
            string pattern = "^" + Regex.Escape(patientInfo ?? string.Empty).Replace("\\*", ".*") + "$";
            patientIds = NoahService.Read(db => db.PatientIdentifications.Where(i => i.Type == type && Regex.IsMatch(i.Identification, pattern, RegexOptions.IgnoreCase)).Select(i => i.PatientId).Distinct().ToArray());
        }

        public void PutPatientIdentification(int instanceId, int patientId, int type, string identification)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db =>
            {
                db.PatientIdentifications.RemoveAll(i => i.PatientId == patientId && i.Type == type && i.Identification == identification);
                db.PatientIdentifications.Add(new PatientIdentification { PatientId = patientId, Type = type, Identification = identification });
            });
        }

        public void DeletePatientIdentification(int instanceId, int patientId, int type, string identification)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db => db.PatientIdentifications.RemoveAll(i => i.PatientId == patientId && i.Type == type && i.Identification == identification));
        }

        /// <summary>The patient's setups stored by the module.</summary>
        public object GetPatientsSetup(int instanceId, int patientId, int moduleId, bool obsolete)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.PatientSetups.Where(s => s.OwnerId == patientId && s.ModuleId == moduleId).Select(ToPatientSetup).ToArray());
        }

        /// <summary>The current patient's setups stored by modules of the module's manufacturer.</summary>
        public object GetPatientSetupForCompanyModules(int instanceId, int moduleId, bool obsolete)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.PatientSetups.Where(s => s.OwnerId == db.CurrentPatientId && s.ModuleId >> 16 == moduleId >> 16).Select(ToPatientSetup).ToArray());
        }

        private static PatientSetup ToPatientSetup(SetupRecord setup)
        {
            return new PatientSetup { ID = setup.Id, CreateDate = setup.CreateDate, PatientId = setup.OwnerId, ModuleId = setup.ModuleId, Setup = setup.Setup };
        }

        public object GetManufacturerSetupKeys(int instanceId, int manufacturerId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.ManufacturerSetups.Where(s => s.ManufacturerId == manufacturerId).Select(s => s.Key).ToArray());
        }

        public object GetManufacturerSetup(int instanceId, int manufacturerId, string[] keys)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.ManufacturerSetups.Where(s => s.ManufacturerId == manufacturerId && (keys == null || keys.Contains(s.Key))).Cast<IManufacturerSetup>().ToArray());
        }

        public object CreateManufacturerSetup(int instanceId, int manufacturerId, string key, byte[] setup)
        {
            this.CheckInstance(instanceId);
            return new ManufacturerSetupRecord { ManufacturerId = manufacturerId, Key = key, Setup = setup };
        }

        public void PutManufacturerSetup(int instanceId, IManufacturerSetup[] setups)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db =>
            {
                foreach (ManufacturerSetupRecord setup in setups)
                {
                    db.ManufacturerSetups.RemoveAll(s => s.ManufacturerId == setup.ManufacturerId && s.Key == setup.Key);
                    db.ManufacturerSetups.Add(setup);
                }
            });
            foreach (int manufacturerId in setups.Select(s => ((ManufacturerSetupRecord)s).ManufacturerId).Distinct())
            {
                NoahService.Raise(instanceId, NCEventType.ManufacturerSetupChanged, 0, manufacturerId);
            }
        }

        /// <summary>Records that the calling module asks the module for an IMC session.</summary>
        public void IMCRequest(int instanceId, int moduleId, int callerModuleId, object imcClient)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db => db.ImcRequests[moduleId] = callerModuleId);
        }

        public void RevokeIMCRequest(int instanceId, int moduleId)
        {
            this.CheckInstance(instanceId);
            NoahService.Change(db => db.ImcRequests.Remove(moduleId));
        }

        /// <summary>Adds an action to the current patient's session of today, which is made when
        /// missing; true when a new session was made.</summary>
        public bool AddAction(int instanceId, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, bool hidden, DateTime actionGroup, out int actionId, out int sessionId)
        {
            return this.AddNonCurrentAction(instanceId, DateTime.Now, description, deviceType, dataFmtStd, dataFmtExt, moduleId, dataTypeCode, publicData, privateData, referencedActionIds, out actionId, out sessionId, hidden, actionGroup);
        }

        public bool AddActions(int instanceId, string[] descriptions, short[] deviceTypes, short[] dataFmtStds, short[] dataFmtExts, int[] moduleIds, short[] dataTypeCodes, byte[][] publicData, byte[][] privateData, int[][] referencedActionIds, bool[] hidden, DateTime[] actionGroups, ref int[] actionIds, ref int sessionId)
        {
            bool newSession = false;
            actionIds = new int[descriptions.Length];
            for (int i = 0; i < descriptions.Length; i++)
            {
                int session;
                newSession |= this.AddAction(instanceId, descriptions[i], deviceTypes[i], dataFmtStds[i], dataFmtExts[i], moduleIds[i], dataTypeCodes[i], publicData[i], privateData[i], referencedActionIds[i], hidden[i], actionGroups[i], out actionIds[i], out session);
                sessionId = session;
            }
            return newSession;
        }

        /// <summary>Adds an action to the current patient's session of the given date, made when missing.</summary>
        public bool AddNonCurrentAction(int instanceId, DateTime createDate, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, out int actionId, out int sessionId, bool hidden, DateTime actionGroup)
        {
            this.CheckInstance(instanceId);
            int[] ids = NoahService.Change(db =>
            {
                UserRecord user = db.Users.FirstOrDefault(u => u.Id == db.CurrentUserId);
                if (user == null || db.CurrentPatientId == 0)
                {
                    throw new InvalidOperationException("Noah has no current user or patient.");
                }
                SessionRecord session = db.Sessions.LastOrDefault(s => s.PatientId == db.CurrentPatientId && s.CreateDate.Date == createDate.Date);
                bool made = session == null;
                if (made)
                {
                    session = new SessionRecord { Id = db.NextId(), PatientId = db.CurrentPatientId, CreateDate = createDate };
                    db.Sessions.Add(session);
                }
                var action = new ActionRecord
                {
                    Id = db.NextId(), SessionId = session.Id, CreateDate = createDate, LastModifiedDate = DateTime.Now,
                    UserInitials = user.Initials, ModuleId = moduleId, Description = description, DeviceType = deviceType,
                    DataTypeCode = dataTypeCode, DataFmtStd = dataFmtStd, DataFmtExt = dataFmtExt, Hidden = hidden,
                    ActionGroup = actionGroup, PublicData = publicData, PrivateData = privateData, ReferencedActionIds = referencedActionIds
                };
                db.Actions.Add(action);
                return new[] { action.Id, session.Id, made ? 1 : 0 };
            });
            actionId = ids[0];
            sessionId = ids[1];
            if (ids[2] == 1)
            {
                NoahService.Raise(instanceId, NCEventType.NewSession, sessionId, 0);
            }
            NoahService.Raise(instanceId, NCEventType.ActionAdded, sessionId, 0, actionId);
            return ids[2] == 1;
        }

        public void AddUnBoundAction(int instanceId, string description, short deviceType, short dataFmtStd, short dataFmtExt, int moduleId, short dataTypeCode, byte[] publicData, byte[] privateData, int[] referencedActionIds, bool hidden, DateTime actionGroup, out int unboundActionId)
        {
            this.CheckInstance(instanceId);
            unboundActionId = NoahService.Change(db =>
            {
                UserRecord user = db.Users.FirstOrDefault(u => u.Id == db.CurrentUserId);
                if (user == null)
                {
                    throw new InvalidOperationException("Noah has no current user.");
                }
                var action = new ActionRecord
                {
                    Id = db.NextId(), UserId = user.Id, CreateDate = DateTime.Now, LastModifiedDate = DateTime.Now,
                    UserInitials = user.Initials, ModuleId = moduleId, Description = description, DeviceType = deviceType,
                    DataTypeCode = dataTypeCode, DataFmtStd = dataFmtStd, DataFmtExt = dataFmtExt, Hidden = hidden,
                    ActionGroup = actionGroup, PublicData = publicData, PrivateData = privateData, ReferencedActionIds = referencedActionIds
                };
                db.UnboundActions.Add(action);
                return action.Id;
            });
            NoahService.Raise(instanceId, NCEventType.NCSubmitOrderRequest, 0, 0, unboundActionId);
        }

        /// <summary>The current user's unbound actions, removed ones included.</summary>
        public List<IUnBoundAction> GetUnBoundActions(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.UnboundActions.Where(a => a.UserId == db.CurrentUserId).Select(a => (IUnBoundAction)new ActionIF(a.Id, true)).ToList());
        }

        public object GetUnBoundAction(int instanceId, int unboundActionId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.UnboundActions.Any(a => a.Id == unboundActionId)) ? new ActionIF(unboundActionId, true) : null;
        }

        /// <summary>The aliases the connected module was registered with: the modules it may work as.</summary>
        public List<IModuleAlias> GetModuleAliases(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.Modules.Where(m => m.Id == this.connectedModuleId && m.Aliases != null && m.Aliases.Count > 0).Select(m => (IModuleAlias)new ModuleAlias
            {
                Module = new ManufacModulIds { ManufacturerId = m.ManufacturerId, ModuleId = m.ManufacturerModuleId },
                Replaces = m.Aliases
            }).ToList());
        }

        public List<IActionCategory> GetActionCategories(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.ActionCategories.Cast<IActionCategory>().ToList());
        }

        public List<IDataType> GetDataTypes(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.DataTypes.Cast<IDataType>().ToList());
        }

        public List<IManufacture> GetManufatures(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.Manufacturers.Cast<IManufacture>().ToList());
        }

        public List<IModuleCategory> GetModuleCategories(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.ModuleCategories.Cast<IModuleCategory>().ToList());
        }

        public List<IModule> GetModules(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db =>
            {
                foreach (ProtocolDescr protocol in db.Modules.Where(m => m.Protocols != null).SelectMany(m => m.Protocols))
                {
                    protocol.Instance = instanceId;
                }
                return db.Modules.Cast<IModule>().ToList();
            });
        }

        public List<IActionConverter> GetActionConverters(int instanceId)
        {
            this.CheckInstance(instanceId);
            return NoahService.Read(db => db.Converters.Cast<IActionConverter>().ToList());
        }
    }
}

/*
 * Wraps a Noah patient record for a client module: the constructor loads the whole session and
 * action tree from the server at once, while each scalar field is fetched only when first read and
 * then kept. One name-keyed dictionary records which fields are already cached, and the internal
 * setters fill that cache without calling the server. The patient's setup blob is read and written
 * per module, and callers only ever get copies of it. AddNonCurrentAction and the IChain handler
 * keep the local Sessions tree in step with server changes, and both can replace the cached
 * current session; AddNonCurrentAction and the CurrentSession property run under
 * NoahServer.SyncRoot.
 */
using System;
using System.Collections.Generic;
using Privevex.Noah.ClientIF;
using NoahDataInterfaces;
using log4net;
using System.Reflection;

namespace Privevex.Noah.Modules
{
    public sealed class Patient : NoahObjectBase, IChain
    {
        #region 필드
        /// <summary>
        /// One logger is shared by every Patient, named after the declaring type.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Internal so the chain handler can reach the server-side patient through Sessions.Parent
        /// when it fetches a new session by id.
        /// </summary>
        internal readonly IPatient _Patient;
        /// <summary>
        /// A key's presence means the matching field has been fetched or assigned. Its bool value
        /// is always true and is never read. Once a key is set, later reads use the cached field
        /// even if it holds null, so each field costs at most one server call.
        /// </summary>
        private readonly Dictionary<string, bool> _LoadedProperties = new Dictionary<string, bool>();
        /// <summary>
        /// Null means no current session has been resolved yet. The CurrentSession getter resolves
        /// it lazily, and a RemoveSession event resets it to null.
        /// </summary>
        private Session _CurrentSession = null;
        #endregion

        /// <summary>
        /// The patient stored in Noah, with its sessions and their actions as Noah holds them now.
        /// </summary>
        internal Patient(IPatient patient)
        {
            // Scalar fields are not read here. Only the id and the session tree are loaded
            // eagerly.
            _Patient = patient;
            Id = patient.ID(NoahServer.InstanceId);
            // The collection is created before the loop so each Session can be built with its
            // parent collection already set.
            _Sessions = new Sessions(this);
            foreach (ISession session in patient.SessionsIF(NoahServer.InstanceId))
            {
                Session s = new Session(session, _Sessions);
                // Each session gets its own Actions container before its actions are added,
                // because every Action is built with that container as its parent.
                s.Actions = new Actions(s);
                foreach (Privevex.Noah.ClientIF.IAction action in session.ActionsIF(NoahServer.InstanceId))
                {
                    // AddLocal only fills the local list. This loop mirrors actions that already
                    // exist on the server and does not write anything back.
                    s.Actions.AddLocal(new Action(action, s.Actions));
                }
                _Sessions.Add(s);
            }
        }

        #region PROPERTY
        /// <summary>
        /// Hides the base Id so the patient can keep a public getter with an internal setter, while
        /// the value is still stored in the base class.
        /// </summary>
        public new int Id
        {
            get { return base.Id; }
            internal set { base.Id = value; }
        }

        #region Active
        private short _Active;

        public short Active
        {
            get
            {
                // Every lazy property below works the same way: on the first read, it calls the
                // matching IPatient accessor with the instance id and marks the key. Later reads
                // return the cached value until an internal setter replaces it.
                if (!_LoadedProperties.ContainsKey("Active"))
                {
                    _Active = _Patient.ActivePatient(NoahServer.InstanceId);
                    _LoadedProperties["Active"] = true;
                }
                return _Active;
            }
            internal set
            {
                // Assigning through the setter also marks the key, so the server value is never
                // fetched afterwards. This is how local updates override what the server last
                // returned.
                _Active = value;
                _LoadedProperties["Active"] = true;
            }
        }
        #endregion

        #region Address1
        private string _Address1 = null;

        public string Address1
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Address1"))
                {
                    _Address1 = (string)_Patient.Address1(NoahServer.InstanceId);
                    _LoadedProperties["Address1"] = true;
                }
                return _Address1;
            }
            internal set
            {
                _Address1 = value;
                _LoadedProperties["Address1"] = true;
            }
        }
        #endregion

        #region Address2
        private string _Address2 = null;

        public string Address2
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Address2"))
                {
                    _Address2 = (string)_Patient.Address2(NoahServer.InstanceId);
                    _LoadedProperties["Address2"] = true;
                }
                return _Address2;
            }
            internal set
            {
                _Address2 = value;
                _LoadedProperties["Address2"] = true;
            }
        }
        #endregion

        #region Address3
        private string _Address3 = null;

        public string Address3
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Address3"))
                {
                    _Address3 = (string)_Patient.Address3(NoahServer.InstanceId);
                    _LoadedProperties["Address3"] = true;
                }
                return _Address3;
            }
            internal set
            {
                _Address3 = value;
                _LoadedProperties["Address3"] = true;
            }
        }
        #endregion

        #region BirthDate
        /// <summary>
        /// DateTime.MinValue only marks "not loaded". A loaded BirthDate is whatever the server
        /// returned.
        /// </summary>
        private DateTime _BirthDate = DateTime.MinValue;

        public DateTime BirthDate
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("BirthDate"))
                {
                    _BirthDate = _Patient.BirthDate(NoahServer.InstanceId);
                    _LoadedProperties["BirthDate"] = true;
                }
                return _BirthDate;
            }
            internal set
            {
                _BirthDate = value;
                _LoadedProperties["BirthDate"] = true;
            }
        }
        #endregion

        #region City
        private string _City = null;

        public string City
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("City"))
                {
                    _City = (string)_Patient.City(NoahServer.InstanceId);
                    _LoadedProperties["City"] = true;
                }
                return _City;
            }
            internal set
            {
                _City = value;
                _LoadedProperties["City"] = true;
            }
        }
        #endregion

        #region Country
        private string _Country = null;

        public string Country
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Country"))
                {
                    _Country = (string)_Patient.Country(NoahServer.InstanceId);
                    _LoadedProperties["Country"] = true;
                }
                return _Country;
            }
            internal set
            {
                _Country = value;
                _LoadedProperties["Country"] = true;
            }
        }
        #endregion

        #region CreateDate
        private DateTime _CreateDate = DateTime.MinValue;

        public DateTime CreateDate
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("CreateDate"))
                {
                    _CreateDate = _Patient.CreateDate(NoahServer.InstanceId);
                    _LoadedProperties["CreateDate"] = true;
                }
                return _CreateDate;
            }
            internal set
            {
                _CreateDate = value;
                _LoadedProperties["CreateDate"] = true;
            }
        }
        #endregion

        #region CreatedBy
        private string _CreatedBy = null;

        public string CreatedBy
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("CreatedBy"))
                {
                    _CreatedBy = (string)_Patient.CreatedBy(NoahServer.InstanceId);
                    _LoadedProperties["CreatedBy"] = true;
                }
                return _CreatedBy;
            }
            internal set
            {
                _CreatedBy = value;
                _LoadedProperties["CreatedBy"] = true;
            }
        }
        #endregion

        #region Email
        private string _Email = null;

        public string Email
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Email"))
                {
                    // The cache key is "Email" but the server accessor is EMail. Keys follow the
                    // property names, not the remote method names.
                    _Email = (string)_Patient.EMail(NoahServer.InstanceId);
                    _LoadedProperties["Email"] = true;
                }
                return _Email;
            }
            internal set
            {
                _Email = value;
                _LoadedProperties["Email"] = true;
            }
        }
        #endregion

        #region FirstName
        private string _FirstName = null;

        public string FirstName
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("FirstName"))
                {
                    _FirstName = (string)_Patient.FirstName(NoahServer.InstanceId);
                    _LoadedProperties["FirstName"] = true;
                }
                return _FirstName;
            }
            internal set
            {
                _FirstName = value;
                _LoadedProperties["FirstName"] = true;
            }
        }
        #endregion

        #region Gender
        /// <summary>
        /// Gender is kept as the raw short from the server, with no mapping to named values here.
        /// </summary>
        private short _Gender;

        public short Gender
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Gender"))
                {
                    _Gender = _Patient.Gender(NoahServer.InstanceId);
                    _LoadedProperties["Gender"] = true;
                }
                return _Gender;
            }
            internal set
            {
                _Gender = value;
                _LoadedProperties["Gender"] = true;
            }
        }
        #endregion

        #region Guid
        private Guid _Guid;

        public Guid Guid
        {
            get
            {
                // The server accessor for this field is PatientGUID, while the cache key is
                // "Guid".
                if (!_LoadedProperties.ContainsKey("Guid")) {
                    _Guid = _Patient.PatientGUID(NoahServer.InstanceId);
                    _LoadedProperties["Guid"] = true;
                }
                return _Guid;
            }
            internal set
            {
                _Guid = value;
                _LoadedProperties["Guid"] = true;
            }
        }
        #endregion

        #region HomeTelephone
        private string _HomeTelephone = null;

        public string HomeTelephone
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("HomeTelephone"))
                {
                    _HomeTelephone = (string)_Patient.HomeTelephone(NoahServer.InstanceId);
                    _LoadedProperties["HomeTelephone"] = true;
                }
                return _HomeTelephone;
            }
            internal set
            {
                _HomeTelephone = value;
                _LoadedProperties["HomeTelephone"] = true;
            }
        }
        #endregion

        #region Insurance1
        private string _Insurance1 = null;

        public string Insurance1
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Insurance1"))
                {
                    _Insurance1 = (string)_Patient.Insurance1(NoahServer.InstanceId);
                    _LoadedProperties["Insurance1"] = true;
                }
                return _Insurance1;
            }
            internal set
            {
                _Insurance1 = value;
                _LoadedProperties["Insurance1"] = true;
            }
        }
        #endregion

        #region Insurance2
        private string _Insurance2 = null;

        public string Insurance2
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Insurance2"))
                {
                    _Insurance2 = (string)_Patient.Insurance2(NoahServer.InstanceId);
                    _LoadedProperties["Insurance2"] = true;
                }
                return _Insurance2;
            }
            internal set
            {
                _Insurance2 = value;
                _LoadedProperties["Insurance2"] = true;
            }
        }
        #endregion

        #region LastName
        private string _LastName = null;

        public string LastName
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("LastName"))
                {
                    _LastName = (string)_Patient.LastName(NoahServer.InstanceId);
                    _LoadedProperties["LastName"] = true;
                }
                return _LastName;
            }
            internal set
            {
                _LastName = value;
                _LoadedProperties["LastName"] = true;
            }
        }
        #endregion

        #region MiddleName
        private string _MiddleName = null;

        public string MiddleName
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("MiddleName"))
                {
                    _MiddleName = (string)_Patient.MiddleName(NoahServer.InstanceId);
                    _LoadedProperties["MiddleName"] = true;
                }
                return _MiddleName;
            }
            internal set
            {
                _MiddleName = value;
                _LoadedProperties["MiddleName"] = true;
            }
        }
        #endregion

        #region MobileTelephone
        private string _MobileTelephone = null;

        public string MobileTelephone
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("MobileTelephone"))
                {
                    // The server accessor is MobilePhone, while the cache key stays
                    // "MobileTelephone".
                    _MobileTelephone = (string)_Patient.MobilePhone(NoahServer.InstanceId);
                    _LoadedProperties["MobileTelephone"] = true;
                }
                return _MobileTelephone;
            }
            internal set
            {
                _MobileTelephone = value;
                _LoadedProperties["MobileTelephone"] = true;
            }
        }
        #endregion

        #region Number
        private string _Number = null;

        public string Number
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Number"))
                {
                    // Number is read from the server's PatientNo accessor.
                    _Number = (string)_Patient.PatientNo(NoahServer.InstanceId);
                    _LoadedProperties["Number"] = true;
                }
                return _Number;
            }
            internal set
            {
                _Number = value;
                _LoadedProperties["Number"] = true;
            }
        }
        #endregion

        #region Other1
        private string _Other1 = null;

        public string Other1
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Other1"))
                {
                    _Other1 = (string)_Patient.Other1(NoahServer.InstanceId);
                    _LoadedProperties["Other1"] = true;
                }
                return _Other1;
            }
            internal set
            {
                _Other1 = value;
                _LoadedProperties["Other1"] = true;
            }
        }
        #endregion

        #region Other2
        private string _Other2 = null;

        public string Other2
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Other2"))
                {
                    _Other2 = (string)_Patient.Other2(NoahServer.InstanceId);
                    _LoadedProperties["Other2"] = true;
                }
                return _Other2;
            }
            internal set
            {
                _Other2 = value;
                _LoadedProperties["Other2"] = true;
            }
        }
        #endregion

        #region Physician
        private string _Physician = null;

        public string Physician
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Physician"))
                {
                    _Physician = (string)_Patient.Physician(NoahServer.InstanceId);
                    _LoadedProperties["Physician"] = true;
                }
                return _Physician;
            }
            internal set
            {
                _Physician = value;
                _LoadedProperties["Physician"] = true;
            }
        }
        #endregion

        #region PostalCode
        private string _PostalCode = null;

        public string PostalCode
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("PostalCode"))
                {
                    _PostalCode = (string)_Patient.PostalCode(NoahServer.InstanceId);
                    _LoadedProperties["PostalCode"] = true;
                }
                return _PostalCode;
            }
            internal set
            {
                _PostalCode = value;
                _LoadedProperties["PostalCode"] = true;
            }
        }
        #endregion

        #region Province
        private string _Province = null;

        public string Province
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Province"))
                {
                    _Province = (string)_Patient.Province(NoahServer.InstanceId);
                    _LoadedProperties["Province"] = true;
                }
                return _Province;
            }
            internal set
            {
                _Province = value;
                _LoadedProperties["Province"] = true;
            }
        }
        #endregion

        #region Referral
        private string _Referral = null;

        public string Referral
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Referral"))
                {
                    _Referral = (string)_Patient.Referral(NoahServer.InstanceId);
                    _LoadedProperties["Referral"] = true;
                }
                return _Referral;
            }
            internal set
            {
                _Referral = value;
                _LoadedProperties["Referral"] = true;
            }
        }
        #endregion

        #region Salutation
        private string _Salutation = null;

        public string Salutation
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Salutation"))
                {
                    _Salutation = (string)_Patient.Salutation(NoahServer.InstanceId);
                    _LoadedProperties["Salutation"] = true;
                }
                return _Salutation;
            }
            internal set
            {
                _Salutation = value;
                _LoadedProperties["Salutation"] = true;
            }
        }
        #endregion

        #region Sessions
        /// <summary>
        /// Assigned in the constructor, and replaced by the chain handler if it is ever null when a
        /// NewSession event arrives.
        /// </summary>
        private Sessions _Sessions;

        public Sessions Sessions
        {
            get { return _Sessions; }
            internal set { _Sessions = value; }
        }
        #endregion

        #region SetupData
        /// <summary>
        /// Holds null in two cases: before the first load, or after the server reports that the
        /// patient has no setup. The loaded flag tells these two cases apart.
        /// </summary>
        private byte[] _SetupData;

        /// <summary>
        /// Returns a copy of the setup blob for the current module, or null when there is none. The
        /// clone means a caller who changes the returned array never changes the cached one.
        /// </summary>
        public byte[] GetSetupData()
        {
            if (!_LoadedProperties.ContainsKey("SetupData"))
            {
                try
                {
                    // Setup data is stored per module: the call passes NoahServer.ModuleId as well
                    // as the instance id, so each module sees its own blob.
                    _SetupData = (byte[])_Patient.GetPatientSetup(NoahServer.InstanceId, NoahServer.ModuleId);
                    _LoadedProperties["SetupData"] = true;
                }
                catch (NoahDatabaseException exc)
                {
                    // PATIENT_NO_SETUP is treated as a normal empty result. It is cached as null,
                    // so the server is not asked again.
                    if ((int)exc.Error == (int)NOAHErrorLib.NOAHErrorType.PATIENT_NO_SETUP)
                    {
                        _LoadedProperties["SetupData"] = true;
                        _SetupData = null;
                    }
                    else
                    {
                        // Any other database error leaves the key unset, so the next call tries
                        // the server again.
                        throw;
                    }
                }
            }
            if (_SetupData == null)
            {
                return null;
            }
            return (byte[])_SetupData.Clone();
        }

        /// <summary>
        /// The public write always goes to the server. Only internal callers can update the cache
        /// alone, through the localOnly overload.
        /// </summary>
        public void SetSetupData(byte[] data)
        {
            SetSetupData(data, false);
        }

        /// <summary>
        /// With localOnly true, the value is only stored locally. This suits values that are
        /// already on the server and just need to be mirrored.
        /// </summary>
        internal void SetSetupData(byte[] data, bool localOnly)
        {
            byte[] setup;
            if (data != null)
            {
                int size = data.Length;
                // The limit is a nullable int. If MaxSetupBlobSize is null, the lifted comparison
                // is false and any size is accepted. With a limit of 1024, a 2000-byte array
                // throws and a 1024-byte array passes.
                int? size_limit = NoahServer.Properties.MaxSetupBlobSize;
                if (size > size_limit)
                {
                    _Logger.Error("necessary message removed");
                    throw new ArgumentException("necessary message removed");
                }
            }
            if (data == null)
            {
                // Null input is stored and sent as an empty array, not as null. After
                // SetSetupData(null), GetSetupData returns a zero-length array rather than null.
                setup = new byte[0];
            }
            else
            {
                // The input is cloned so that later changes to the caller's array don't reach the
                // cache or what was sent.
                setup = (byte[])data.Clone();
            }
            if (!localOnly)
            {
                // The server is written before the cache is updated. If SetPatientSetup throws,
                // the cached blob and its flag stay as they were.
                _Patient.SetPatientSetup(NoahServer.InstanceId, NoahServer.ModuleId, setup);
            }
            _SetupData = setup;
            _LoadedProperties["SetupData"] = true;
        }
        #endregion

        #region SSNumber
        private string _SSNumber = null;

        public string SSNumber
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("SSNumber"))
                {
                    _SSNumber = (string)_Patient.SSNumber(NoahServer.InstanceId);
                    _LoadedProperties["SSNumber"] = true;
                }
                return _SSNumber;
            }
            internal set
            {
                _SSNumber = value;
                _LoadedProperties["SSNumber"] = true;
            }
        }
        #endregion

        #region Title
        private string _Title = null;

        public string Title
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("Title"))
                {
                    _Title = (string)_Patient.Title(NoahServer.InstanceId);
                    _LoadedProperties["Title"] = true;
                }
                return _Title;
            }
            internal set
            {
                _Title = value;
                _LoadedProperties["Title"] = true;
            }
        }
        #endregion

        #region WorkTelephone
        private string _WorkTelephone = null;

        public string WorkTelephone
        {
            get
            {
                if (!_LoadedProperties.ContainsKey("WorkTelephone"))
                {
                    _WorkTelephone = (string)_Patient.WorkTelephone(NoahServer.InstanceId);
                    _LoadedProperties["WorkTelephone"] = true;
                }
                return _WorkTelephone;
            }
            internal set
            {
                _WorkTelephone = value;
                _LoadedProperties["WorkTelephone"] = true;
            }
        }
        #endregion
        #endregion

        #region Function
        /// <summary>
        /// Creates a new action on the server for the given create date. It then wraps the session
        /// and action that the server reports and adds them to the local tree. If the server opened
        /// a new session, that session joins Sessions, and it may become CurrentSession.
        /// </summary>
        public void AddNonCurrentAction(DateTime createDate, Action item)
        {
            try
            {
                // The whole sequence runs under the shared server lock. This covers the server
                // call, the session lookup, and the local tree updates, so no other locked call
                // sees them half done.
                lock (NoahServer.SyncRoot)
                {
                    // The method name is pushed onto the log4net thread-context stack for log
                    // output. The finally block pops it again, on both normal exit and exception.
                    ThreadContext.Stacks["NCMethodName"].Push("AddNonCurrentAction");
                    if (_Logger.IsDebugEnabled)
                    {
                        _Logger.DebugFormat("Calling {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    if (item == null)
                    {
                        _Logger.Error("necessary message removed");
                        throw new ArgumentNullException("item", "param is null");
                    }
                    INoahClient client = NoahServer.CurrentNoahClient;
                    if (client == null)
                    {
                        _Logger.Error("necessary message removed");
                        throw new InvalidOperationException("Could not get current NoahClient");
                    }
                    if (client.CurrentUser(NoahServer.InstanceId) == null)
                    {
                        _Logger.Error("necessary message removed");
                        throw new InvalidOperationException("No current user");
                    }

                    int addedActionId;
                    int addedSessionId;
                    bool isNewSession = false;
                    // The call returns the ids of the new action and its session through out
                    // parameters. Its bool result tells whether the server produced session
                    // information that this method must add as a new Session.
                    bool changesessioninfo = client.AddNonCurrentAction(NoahServer.InstanceId, createDate, item.Description, item.DeviceType, item.DataType.Format, item.DataType.FormatExt, NoahServer.ModuleId, item.DataType.Code, item.GetPublicData(), item.GetPrivateData(), item.ReferencedActions, out addedActionId, out addedSessionId, item.Hidden, item.ActionGroup);
                    if (_Logger.IsInfoEnabled)
                    {
                        _Logger.InfoFormat("Added CA(a-{0}, s-{1})", addedActionId, addedSessionId);
                    }

                    // The session is looked up through the client's current patient, not through
                    // _Patient. FindLast takes the last session whose id equals the one the server
                    // returned.
                    IPatient currentPatient = (IPatient)client.CurrentPatient(NoahServer.InstanceId);
                    ISession foundSession = currentPatient.SessionsIF(NoahServer.InstanceId).FindLast(o => o.ID(NoahServer.InstanceId) == addedSessionId);
                    Session newSess = null;
                    Actions currentActions = null;
                    if (changesessioninfo) // 신규로 세션이 만들어진 것이면 Sessions에 추가시킨다.
                    {
                        // The session counts as new only if Utility.IfDate holds for its create
                        // date against the server's current time. Only then does it become
                        // CurrentSession. Otherwise it is added to Sessions but the current
                        // session is kept.
                        if (Utility.IfDate(foundSession.CreateDate(NoahServer.InstanceId), client.NoahServerTime(NoahServer.InstanceId)))
                        {
                            isNewSession = true;
                            if (_Logger.IsDebugEnabled)
                            {
                                _Logger.Debug(" getSession().Change just session info");
                            }
                        }
                        else if (_Logger.IsDebugEnabled)
                        {
                            _Logger.Debug("getSession().Change session and action info");
                        }
                        // The new Session gets a fresh, empty Actions container. The added action
                        // is put into it by the lookup further down.
                        newSess = new Session(foundSession, this.Sessions);
                        this.Sessions.Add(newSess);
                        currentActions = new Actions(newSess);
                        newSess.Actions = currentActions;

                        if (isNewSession)
                        {
                            CurrentSession = newSess;
                        }
                    }
                    else if (this.Sessions != null)
                    {
                        //Find the session the action was added to
                        foreach (Session currentSess in this.Sessions)
                        {
                            // The loop does not stop on a match, so if several sessions share the
                            // id, the last one's Actions is used. If none matches, currentActions
                            // stays null.
                            if (currentSess.Id == addedSessionId)
                            {
                                currentActions = currentSess.Actions;
                                if (_Logger.IsDebugEnabled)
                                {
                                    _Logger.DebugFormat("Action added to the session {0}", currentActions.Parent.Id);
                                }
                            }
                        }
                    }

                    //add the action info to the Actions
                    if (foundSession.ActionsIF(NoahServer.InstanceId) != null)
                    {

                        // The new action is found by id among the server session's actions. The id
                        // is then compared again before the action is wrapped, and a mismatch
                        // raises an InvalidOperationException.
                        ClientIF.IAction newActionIF = foundSession.ActionsIF(NoahServer.InstanceId).FindLast(ao => ao.ID(NoahServer.InstanceId) == addedActionId);

                        int actionID = newActionIF.ID(NoahServer.InstanceId);
                        if (addedActionId == actionID)
                        {
                            // The wrapper is parented to the container chosen above, either the
                            // new session's or the matching existing session's. AddLocal then adds
                            // it to the local list only.
                            Action newAction = new Action(newActionIF, currentActions);
                            currentActions.AddLocal(newAction);
                        }
                        else
                        {
                            _Logger.ErrorFormat("AddedActionID {0}, foundIDFromServer {1}", addedActionId, actionID);
                            throw new InvalidOperationException("error was occurred in the AddNonCurrentAction method. The client side cannot get the added action");
                        }
                    }
                    else
                    {
                        _Logger.Error("server response is wrong. Could not find sessionINfo");
                        throw new InvalidOperationException("server response is wrong. Could not find sessionINfo");
                    }
                }
            }
            catch (Exception exc) {
                // Every failure is logged as fatal and then rethrown unchanged, so callers still
                // see the original exception type.
                _Logger.Fatal(exc);
                throw;
            }
            finally {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("End {0}", MethodBase.GetCurrentMethod().Name);
                }
                ThreadContext.Stacks["NCMethodName"].Pop();
            }
        }
        #endregion

        #region propCurrentSession
        /// <summary>
        /// Returns the cached current session. On first use after a reset, it picks the first
        /// session in Sessions for which Utility.IfDate holds against the server's time.
        /// </summary>
        public Session CurrentSession
        {
            get
            {
                lock (NoahServer.SyncRoot)
                {
                    try
                    {
                        if (_Logger.IsDebugEnabled)
                        {
                            _Logger.DebugFormat("Calling {0}", MethodBase.GetCurrentMethod().Name);
                        }
                        if (_CurrentSession == null)
                        {
                            bool bFound = false;
                            // Server time is read once, before the scan, so every session is
                            // compared against the same moment.
                            DateTime serverTime = NoahServer.CurrentNoahClient.NoahServerTime(NoahServer.InstanceId);
                            foreach (Session sess in this.Sessions)
                            {
                                bFound = Utility.IfDate(sess.CreateDate, serverTime);
                                if (bFound)
                                {
                                    _CurrentSession = sess;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                // If no session matches, a new Session is made with an empty
                                // Actions container. This getter does not add it to Sessions, and
                                // it stays cached as the current session until it is replaced or
                                // cleared.
                                _CurrentSession = new Session(_Sessions);
                                _CurrentSession.Actions = new Actions(_CurrentSession);
                            }
                        }
                        return _CurrentSession;
                    }
                    finally
                    {
                        if (_Logger.IsDebugEnabled)
                        {
                            _Logger.DebugFormat("End {0}", MethodBase.GetCurrentMethod().Name);
                        }
                    }
                }
            }
            // The setter takes the same lock as the getter, so a value assigned here can't be
            // overwritten halfway through the getter's lazy resolution.
            internal set
            {
                lock (NoahServer.SyncRoot)
                {
                    _CurrentSession = value;
                }
            }
        }
        #endregion



        #region IChain Members

        /// <summary>
        /// Handles server events for this patient. NewSession and RemoveSession are handled here
        /// and always return true. Every other event type is passed on to the Sessions collection,
        /// and its result is returned.
        /// </summary>
        bool IChain.HandleRequest(INCEventArgs args)
        {
            bool handled = true;
            NCEventType eventType = args.EventType;
            if (eventType == NCEventType.NewSession)
            {
                if (_Logger.IsInfoEnabled)
                {
                    _Logger.InfoFormat("PatientID : {0}, ActionID : {1}, new SessionID = {2}", args.EventType, args.ActionId, args.SessionId);
                }
                if (this.Sessions == null)
                {
                    // A missing collection is recreated before use, so a NewSession event can
                    // still be recorded.
                    this.Sessions = new Sessions(this);
                }
                // The session is fetched by id from the patient that the Sessions collection names
                // as its parent, then wrapped with that collection as its parent.
                Session s = new Session((ISession)this.Sessions.Parent._Patient.GetSession(NoahServer.InstanceId, args.SessionId), this.Sessions);
                this.Sessions.Add(s);
                // A new session of today's server date becomes the current session.
                if (s.CreateDate.Date == NoahServer.CurrentNoahClient.NoahServerTime(NoahServer.InstanceId).Date)
                {
                    // The test compares only the calendar dates of the session's CreateDate and
                    // the server time. A session created at 23:59 on the server's current day
                    // therefore qualifies. A matching session replaces any cached current session
                    // without going through the locked setter.
                    this._CurrentSession = s;
                }
            }
            else if (eventType == NCEventType.RemoveSession)
            {
                if (_Logger.IsInfoEnabled)
                {
                    _Logger.InfoFormat("PatientID : {0}, ActionID : {1}, SessionID = {2}", args.EventType, args.ActionId, args.SessionId);
                }
                // The removal is passed to the Sessions collection by id.
                this.Sessions.Remove(args.SessionId);
                // The cache is cleared on every removal, whichever session was removed. The next
                // CurrentSession read resolves it again from the sessions that remain.
                this._CurrentSession = null;
            }
            else
            {
                // Every other event type is handled by the Sessions collection, and its result
                // decides whether the event counts as handled.
                handled = this.Sessions.HandleRequest(args);
            }
            return handled;
        }

        #endregion
    }

}

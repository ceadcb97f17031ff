// Stand-in for the Noah client service: patients, their sessions and the users, as the client
// objects IPatient, ISession and IUser. Each object holds only its id and reads the stand-in's
// database on every call (see NoahService).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public interface IBaseObject
    {
        int ID(int instanceId);
    }

    public interface IPatient : IBaseObject
    {
        short ActivePatient(int instanceId);
        string Address1(int instanceId);
        string Address2(int instanceId);
        string Address3(int instanceId);
        DateTime BirthDate(int instanceId);
        string City(int instanceId);
        string Country(int instanceId);
        DateTime CreateDate(int instanceId);
        string CreatedBy(int instanceId);
        string EMail(int instanceId);
        string FirstName(int instanceId);
        short Gender(int instanceId);
        Guid PatientGUID(int instanceId);
        string HomeTelephone(int instanceId);
        string Insurance1(int instanceId);
        string Insurance2(int instanceId);
        string LastName(int instanceId);
        string MiddleName(int instanceId);
        string MobilePhone(int instanceId);
        string PatientNo(int instanceId);
        string Other1(int instanceId);
        string Other2(int instanceId);
        string Physician(int instanceId);
        string PostalCode(int instanceId);
        string Province(int instanceId);
        string Referral(int instanceId);
        string Salutation(int instanceId);
        string SSNumber(int instanceId);
        string Title(int instanceId);
        string WorkTelephone(int instanceId);
        object GetPatientSetup(int instanceId, int moduleId);
        void SetPatientSetup(int instanceId, int moduleId, byte[] setup);
        List<ISession> SessionsIF(int instanceId);
        object GetSession(int instanceId, int sessionId);
    }

    public interface ISession : IBaseObject
    {
        List<IAction> ActionsIF(int instanceId);
        DateTime CreateDate(int instanceId);
        IAction GetAction(int instanceId, int actionId);
    }

    public interface IUser
    {
        string UserInitials(int instanceId);
        string UserName(int instanceId);
        object GetUserSetup(int instanceId, int moduleId);
        void PutUserSetup(int instanceId, int moduleId, byte[] setup);
    }

    [Serializable]
    public class PatientRecord
    {
        public int Id;
        public Guid Guid = Guid.NewGuid();
        public short Active = 1;
        public string Address1, Address2, Address3, City, Country, CreatedBy, EMail, FirstName, HomeTelephone,
            Insurance1, Insurance2, LastName, MiddleName, MobilePhone, PatientNo, Other1, Other2, Physician,
            PostalCode, Province, Referral, Salutation, SSNumber, Title, WorkTelephone;
        public DateTime BirthDate;
        public DateTime CreateDate;
        public short Gender;
    }

    [Serializable]
    public class SessionRecord
    {
        public int Id;
        public int PatientId;
        public DateTime CreateDate;
    }

    [Serializable]
    public class UserRecord
    {
        public int Id;
        public string Initials;
        public string Name;
    }

    /// <summary>A setup blob: a patient's (PatientSetups) or a user's (UserSetups) for one module.</summary>
    [Serializable]
    public class SetupRecord
    {
        public int Id;
        public DateTime CreateDate;
        public int OwnerId;
        public int ModuleId;
        public byte[] Setup;
    }

    internal class PatientIF : IPatient
    {
        private readonly int id;

        internal PatientIF(int id)
        {
            this.id = id;
        }

        private T Get<T>(Func<PatientRecord, T> field)
        {
            return NoahService.Read(db =>
            {
                PatientRecord patient = db.Patients.FirstOrDefault(p => p.Id == this.id);
                if (patient == null)
                {
                    throw new InvalidOperationException("Patient " + this.id + " does not exist.");
                }
                return field(patient);
            });
        }

        public int ID(int instanceId) { return this.id; }
        public short ActivePatient(int instanceId) { return Get(p => p.Active); }
        public string Address1(int instanceId) { return Get(p => p.Address1); }
        public string Address2(int instanceId) { return Get(p => p.Address2); }
        public string Address3(int instanceId) { return Get(p => p.Address3); }
        public DateTime BirthDate(int instanceId) { return Get(p => p.BirthDate); }
        public string City(int instanceId) { return Get(p => p.City); }
        public string Country(int instanceId) { return Get(p => p.Country); }
        public DateTime CreateDate(int instanceId) { return Get(p => p.CreateDate); }
        public string CreatedBy(int instanceId) { return Get(p => p.CreatedBy); }
        public string EMail(int instanceId) { return Get(p => p.EMail); }
        public string FirstName(int instanceId) { return Get(p => p.FirstName); }
        public short Gender(int instanceId) { return Get(p => p.Gender); }
        public Guid PatientGUID(int instanceId) { return Get(p => p.Guid); }
        public string HomeTelephone(int instanceId) { return Get(p => p.HomeTelephone); }
        public string Insurance1(int instanceId) { return Get(p => p.Insurance1); }
        public string Insurance2(int instanceId) { return Get(p => p.Insurance2); }
        public string LastName(int instanceId) { return Get(p => p.LastName); }
        public string MiddleName(int instanceId) { return Get(p => p.MiddleName); }
        public string MobilePhone(int instanceId) { return Get(p => p.MobilePhone); }
        public string PatientNo(int instanceId) { return Get(p => p.PatientNo); }
        public string Other1(int instanceId) { return Get(p => p.Other1); }
        public string Other2(int instanceId) { return Get(p => p.Other2); }
        public string Physician(int instanceId) { return Get(p => p.Physician); }
        public string PostalCode(int instanceId) { return Get(p => p.PostalCode); }
        public string Province(int instanceId) { return Get(p => p.Province); }
        public string Referral(int instanceId) { return Get(p => p.Referral); }
        public string Salutation(int instanceId) { return Get(p => p.Salutation); }
        public string SSNumber(int instanceId) { return Get(p => p.SSNumber); }
        public string Title(int instanceId) { return Get(p => p.Title); }
        public string WorkTelephone(int instanceId) { return Get(p => p.WorkTelephone); }

        /// <summary>The setup this module stored for the patient; none stored is a database error.</summary>
        public object GetPatientSetup(int instanceId, int moduleId)
        {
            SetupRecord setup = NoahService.Read(db => db.PatientSetups.FirstOrDefault(s => s.OwnerId == this.id && s.ModuleId == moduleId));
            if (setup == null)
            {
                throw new NoahDataInterfaces.NoahDatabaseException(NOAHErrorLib.NOAHErrorType.PATIENT_NO_SETUP);
            }
            return setup.Setup;
        }

        public void SetPatientSetup(int instanceId, int moduleId, byte[] setup)
        {
            NoahService.Change(db =>
            {
                db.PatientSetups.RemoveAll(s => s.OwnerId == this.id && s.ModuleId == moduleId);
                db.PatientSetups.Add(new SetupRecord { Id = db.NextId(), CreateDate = DateTime.Now, OwnerId = this.id, ModuleId = moduleId, Setup = setup });
            });
        }

        public List<ISession> SessionsIF(int instanceId)
        {
            return NoahService.Read(db => db.Sessions.Where(s => s.PatientId == this.id).Select(s => (ISession)new SessionIF(s.Id)).ToList());
        }

        public object GetSession(int instanceId, int sessionId)
        {
            return NoahService.Read(db => db.Sessions.Any(s => s.Id == sessionId && s.PatientId == this.id)) ? new SessionIF(sessionId) : null;
        }
    }

    internal class SessionIF : ISession
    {
        private readonly int id;

        internal SessionIF(int id)
        {
            this.id = id;
        }

        public int ID(int instanceId) { return this.id; }

        public DateTime CreateDate(int instanceId)
        {
            return NoahService.Read(db => db.Sessions.First(s => s.Id == this.id).CreateDate);
        }

        /// <summary>The session's actions that are not removed, oldest first.</summary>
        public List<IAction> ActionsIF(int instanceId)
        {
            return NoahService.Read(db => db.Actions.Where(a => a.SessionId == this.id && !a.Removed).Select(a => (IAction)new ActionIF(a.Id, false)).ToList());
        }

        public IAction GetAction(int instanceId, int actionId)
        {
            return NoahService.Read(db => db.Actions.Any(a => a.Id == actionId && a.SessionId == this.id)) ? new ActionIF(actionId, false) : null;
        }
    }

    internal class UserIF : IUser
    {
        private readonly int id;

        internal UserIF(int id)
        {
            this.id = id;
        }

        public string UserInitials(int instanceId)
        {
            return NoahService.Read(db => db.Users.First(u => u.Id == this.id).Initials);
        }

        public string UserName(int instanceId)
        {
            return NoahService.Read(db => db.Users.First(u => u.Id == this.id).Name);
        }

        public object GetUserSetup(int instanceId, int moduleId)
        {
            SetupRecord setup = NoahService.Read(db => db.UserSetups.FirstOrDefault(s => s.OwnerId == this.id && s.ModuleId == moduleId));
            if (setup == null)
            {
                throw new NoahDataInterfaces.NoahDatabaseException(NOAHErrorLib.NOAHErrorType.USER_NO_SETUP);
            }
            return setup.Setup;
        }

        public void PutUserSetup(int instanceId, int moduleId, byte[] setup)
        {
            NoahService.Change(db =>
            {
                db.UserSetups.RemoveAll(s => s.OwnerId == this.id && s.ModuleId == moduleId);
                db.UserSetups.Add(new SetupRecord { Id = db.NextId(), CreateDate = DateTime.Now, OwnerId = this.id, ModuleId = moduleId, Setup = setup });
            });
        }
    }
}

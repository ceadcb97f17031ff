// Stand-in for the Noah client service: actions (bound to a session) and unbound actions (bound
// to a user), as the client objects IAction and IUnBoundAction. Each object holds only its id and
// reads or changes the stand-in's database on every call (see NoahService). An update keeps the
// earlier version in the action's archive; a removed action is not updated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public interface IAction : IBaseObject
    {
        void Retrieve(int instanceId, ref int id, ref DateTime createDate, ref DateTime lastModifiedDate, ref int statusFlags, ref int ownerId, ref string userInitials, ref int moduleId, ref string description, ref short deviceType, ref short dataTypeCode, ref short dataFmtStd, ref short dataFmtExt, ref bool archived, ref bool hidden, ref DateTime actionGroup);
        void Update(int instanceId, string description, short? deviceType, int? moduleId, byte[] publicData, byte[] privateData, int[] referencedActionIds, short? dataTypeCode, short? dataFmtStd, short? dataFmtExt, bool? hidden, DateTime? actionGroup);
        DateTime LastModifiedDate(int instanceId);
        DateTime ActionGroup(int instanceId);
        DateTime CreateDate(int instanceId);
        short DataTypeCode(int instanceId);
        short DataFmtStd(int instanceId);
        short DataFmtExt(int instanceId);
        string Description(int instanceId);
        short DeviceType(int instanceId);
        bool Hidden(int instanceId);
        int ModuleID(int instanceId);
        byte[] PrivateData(int instanceId);
        byte[] PublicData(int instanceId);
        int[] ReferencedActionIDs(int instanceId);
        string UserInitials(int instanceId);
        object ConvertData(int instanceId, short toDataFmt);
        void Remove(int instanceId);
        bool IsRemoved(int instanceId);
    }

    public interface IUnBoundAction : IBaseObject
    {
        void Retrieve(int instanceId, ref int id, ref DateTime createDate, ref DateTime lastModifiedDate, ref int ownerId, ref string userInitials, ref int moduleId, ref string description, ref short deviceType, ref short dataTypeCode, ref short dataFmtStd, ref short dataFmtExt, ref bool archived, ref bool hidden, ref DateTime actionGroup);
        void Update(int instanceId, string description, short? deviceType, int? moduleId, byte[] publicData, byte[] privateData, int[] referencedActionIds, short? dataTypeCode, short? dataFmtStd, short? dataFmtExt, bool? hidden, DateTime? actionGroup);
        DateTime LastModifiedDate(int instanceId);
        DateTime ActionGroup(int instanceId);
        DateTime CreateDate(int instanceId);
        short DataTypeCode(int instanceId);
        short DataFmtStd(int instanceId);
        short DataFmtExt(int instanceId);
        string Description(int instanceId);
        short DeviceType(int instanceId);
        bool Hidden(int instanceId);
        int ModuleID(int instanceId);
        byte[] PrivateData(int instanceId);
        byte[] PublicData(int instanceId);
        int[] ReferencedActionIDs(int instanceId);
        string UserInitials(int instanceId);
        void Remove(int instanceId);
        bool IsRemoved(int instanceId);
    }

    /// <summary>One stored action, bound (SessionId) or unbound (UserId), with its earlier versions.</summary>
    [Serializable]
    public class ActionRecord
    {
        public int Id;
        public int SessionId;
        public int UserId;
        public DateTime CreateDate;
        public DateTime LastModifiedDate;
        public string UserInitials;
        public int ModuleId;
        public string Description;
        public short DeviceType;
        public short DataTypeCode;
        public short DataFmtStd;
        public short DataFmtExt;
        public bool Hidden;
        public DateTime ActionGroup;
        public byte[] PublicData;
        public byte[] PrivateData;
        public int[] ReferencedActionIds;
        public bool Removed;
        public bool Archived;
        public List<ActionRecord> Archive = new List<ActionRecord>();

        public ActionRecord Copy()
        {
            ActionRecord copy = (ActionRecord)this.MemberwiseClone();
            copy.Archive = new List<ActionRecord>();
            return copy;
        }
    }

    /// <summary>An action or unbound action of the database, or one of its archived versions.</summary>
    internal class ActionIF : IAction, IUnBoundAction
    {
        private readonly int id;
        private readonly bool unbound;
        private readonly ActionRecord archived;

        internal ActionIF(int id, bool unbound)
        {
            this.id = id;
            this.unbound = unbound;
        }

        internal ActionIF(ActionRecord archived, bool unbound)
        {
            this.id = archived.Id;
            this.unbound = unbound;
            this.archived = archived;
        }

        private static List<ActionRecord> Table(NoahDatabase db, bool unbound)
        {
            return unbound ? db.UnboundActions : db.Actions;
        }

        private T Get<T>(Func<ActionRecord, T> field)
        {
            if (this.archived != null)
            {
                return field(this.archived);
            }
            return NoahService.Read(db => field(Find(db)));
        }

        private ActionRecord Find(NoahDatabase db)
        {
            ActionRecord action = Table(db, this.unbound).FirstOrDefault(a => a.Id == this.id);
            if (action == null)
            {
                throw new InvalidOperationException("Action " + this.id + " does not exist.");
            }
            return action;
        }

        public int ID(int instanceId) { return this.id; }

        public void Retrieve(int instanceId, ref int id, ref DateTime createDate, ref DateTime lastModifiedDate, ref int statusFlags, ref int ownerId, ref string userInitials, ref int moduleId, ref string description, ref short deviceType, ref short dataTypeCode, ref short dataFmtStd, ref short dataFmtExt, ref bool archived, ref bool hidden, ref DateTime actionGroup)
        {
            ActionRecord a = Get(r => r);
            id = a.Id;
            createDate = a.CreateDate;
            lastModifiedDate = a.LastModifiedDate;
            statusFlags = a.Removed ? 1 : 0;
            ownerId = this.unbound ? a.UserId : a.SessionId;
            userInitials = a.UserInitials;
            moduleId = a.ModuleId;
            description = a.Description;
            deviceType = a.DeviceType;
            dataTypeCode = a.DataTypeCode;
            dataFmtStd = a.DataFmtStd;
            dataFmtExt = a.DataFmtExt;
            archived = a.Archived;
            hidden = a.Hidden;
            actionGroup = a.ActionGroup;
        }

        public void Retrieve(int instanceId, ref int id, ref DateTime createDate, ref DateTime lastModifiedDate, ref int ownerId, ref string userInitials, ref int moduleId, ref string description, ref short deviceType, ref short dataTypeCode, ref short dataFmtStd, ref short dataFmtExt, ref bool archived, ref bool hidden, ref DateTime actionGroup)
        {
            int statusFlags = 0;
            this.Retrieve(instanceId, ref id, ref createDate, ref lastModifiedDate, ref statusFlags, ref ownerId, ref userInitials, ref moduleId, ref description, ref deviceType, ref dataTypeCode, ref dataFmtStd, ref dataFmtExt, ref archived, ref hidden, ref actionGroup);
        }

        /// <summary>Changes the given fields (null: unchanged); the earlier version goes to the archive.</summary>
        public void Update(int instanceId, string description, short? deviceType, int? moduleId, byte[] publicData, byte[] privateData, int[] referencedActionIds, short? dataTypeCode, short? dataFmtStd, short? dataFmtExt, bool? hidden, DateTime? actionGroup)
        {
            if (this.archived != null)
            {
                throw new InvalidOperationException("An archived action cannot be changed.");
            }
            int sessionId = NoahService.Change(db =>
            {
                ActionRecord a = Find(db);
                if (a.Removed)
                {
                    throw new InvalidOperationException("Action " + this.id + " is removed.");
                }
                ActionRecord before = a.Copy();
                before.Archived = true;
                a.Archive.Add(before);
                a.Description = description ?? a.Description;
                a.DeviceType = deviceType ?? a.DeviceType;
                a.ModuleId = moduleId ?? a.ModuleId;
                a.PublicData = publicData ?? a.PublicData;
                a.PrivateData = privateData ?? a.PrivateData;
                a.ReferencedActionIds = referencedActionIds ?? a.ReferencedActionIds;
                a.DataTypeCode = dataTypeCode ?? a.DataTypeCode;
                a.DataFmtStd = dataFmtStd ?? a.DataFmtStd;
                a.DataFmtExt = dataFmtExt ?? a.DataFmtExt;
                a.Hidden = hidden ?? a.Hidden;
                a.ActionGroup = actionGroup ?? a.ActionGroup;
                a.LastModifiedDate = DateTime.Now;
                return a.SessionId;
            });
            NoahService.Raise(instanceId, this.unbound ? NCEventType.OrderStatus : NCEventType.ActionUpdated, sessionId, 0, this.id);
            if (!this.unbound)
            {
                NoahService.Raise(instanceId, NCEventType.ActionEditEnded, sessionId, 0, this.id);
            }
        }

        public DateTime LastModifiedDate(int instanceId) { return Get(a => a.LastModifiedDate); }
        public DateTime ActionGroup(int instanceId) { return Get(a => a.ActionGroup); }
        public DateTime CreateDate(int instanceId) { return Get(a => a.CreateDate); }
        public short DataTypeCode(int instanceId) { return Get(a => a.DataTypeCode); }
        public short DataFmtStd(int instanceId) { return Get(a => a.DataFmtStd); }
        public short DataFmtExt(int instanceId) { return Get(a => a.DataFmtExt); }
        public string Description(int instanceId) { return Get(a => a.Description); }
        public short DeviceType(int instanceId) { return Get(a => a.DeviceType); }
        public bool Hidden(int instanceId) { return Get(a => a.Hidden); }
        public int ModuleID(int instanceId) { return Get(a => a.ModuleId); }
        public byte[] PrivateData(int instanceId) { return Get(a => a.PrivateData); }
        public byte[] PublicData(int instanceId) { return Get(a => a.PublicData); }
        public int[] ReferencedActionIDs(int instanceId) { return Get(a => a.ReferencedActionIds); }
        public string UserInitials(int instanceId) { return Get(a => a.UserInitials); }
        public bool IsRemoved(int instanceId) { return Get(a => a.Removed); }

        /// <summary>The public data in another format, through a registered converter of the data type.</summary>
        public object ConvertData(int instanceId, short toDataFmt)
        {
            ActionRecord a = Get(r => r);
            return NoahClient.Convert(a.DataTypeCode, a.DataFmtStd, toDataFmt, a.PublicData);
        }

        public void Remove(int instanceId)
        {
            int sessionId = NoahService.Change(db =>
            {
                ActionRecord a = Find(db);
                a.Removed = true;
                a.LastModifiedDate = DateTime.Now;
                return a.SessionId;
            });
            NoahService.Raise(instanceId, this.unbound ? NCEventType.OnlineOrderStatus : NCEventType.ActionDeleted, sessionId, 0, this.id);
        }
    }
}

// Stand-in for Noah's own screens and setup (host side of the Noah client service stand-in), for
// the modules' sessions and actions: the data types Noah knows, its "edit old actions" setting,
// and actions that other modules stored earlier.
using System;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        /// <summary>Makes Noah know the data type in the given formats (added to those it knows).</summary>
        public static void AddDataType(short code, params short[] formats)
        {
            NoahService.Change(db =>
            {
                DataTypeEntry entry = db.DataTypes.FirstOrDefault(d => d.Code == code);
                if (entry == null)
                {
                    db.DataTypes.Add(entry = new DataTypeEntry { Code = code, Formats = new short[0] });
                }
                entry.Formats = entry.Formats.Union(formats).ToArray();
            });
        }

        /// <summary>Noah's setting that lets modules edit actions of earlier days.</summary>
        public static void SetEditOldActions(bool allowed)
        {
            NoahService.Change(db => db.GlobalClientSettings["ModuleCallbackHandler.EditOldMethod"] = allowed);
        }

        /// <summary>An action that the module stored on that date for the current patient (and
        /// user), in the patient's session of that day, opened when missing; returns its id.</summary>
        public static int StoreAction(int moduleId, DateTime createDate, string description, byte[] publicData)
        {
            return NoahService.Change(db =>
            {
                SessionRecord session = db.Sessions.LastOrDefault(s => s.PatientId == db.CurrentPatientId && s.CreateDate.Date == createDate.Date);
                if (session == null)
                {
                    db.Sessions.Add(session = new SessionRecord { Id = db.NextId(), PatientId = db.CurrentPatientId, CreateDate = createDate });
                }
                var action = new ActionRecord
                {
                    Id = db.NextId(), SessionId = session.Id, CreateDate = createDate, LastModifiedDate = createDate, ModuleId = moduleId,
                    UserInitials = db.Users.Where(u => u.Id == db.CurrentUserId).Select(u => u.Initials).FirstOrDefault(),
                    Description = description, DataTypeCode = 1, DataFmtStd = 500, PublicData = publicData
                };
                db.Actions.Add(action);
                return action.Id;
            });
        }
    }
}

// Stand-in for what a user finds in Noah besides this module's work (host side of the Noah client
// service stand-in): an unbound action of the current user as another module, or this one on an
// earlier day, left it in Noah's database; for examples and tests.
using System;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        public static int AddUnboundAction(int moduleId, string description, short dataTypeCode, short dataFmtStd, DateTime createDate)
        {
            return NoahService.Change(db =>
            {
                UserRecord user = db.Users.First(u => u.Id == db.CurrentUserId);
                var action = new ActionRecord
                {
                    Id = db.NextId(), UserId = user.Id, CreateDate = createDate, LastModifiedDate = createDate, UserInitials = user.Initials,
                    ModuleId = moduleId, Description = description, DataTypeCode = dataTypeCode, DataFmtStd = dataFmtStd
                };
                db.UnboundActions.Add(action);
                return action.Id;
            });
        }
    }
}

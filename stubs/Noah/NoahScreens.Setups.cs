// Stand-in for what other modules leave in Noah (host side of the Noah client service stand-in):
// the current patient's setup as another module stored it; for examples and tests.
using System;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        public static void StorePatientSetup(int moduleId, byte[] setup)
        {
            NoahService.Change(db =>
            {
                db.PatientSetups.RemoveAll(s => s.OwnerId == db.CurrentPatientId && s.ModuleId == moduleId);
                db.PatientSetups.Add(new SetupRecord { Id = db.NextId(), CreateDate = DateTime.Now, OwnerId = db.CurrentPatientId, ModuleId = moduleId, Setup = setup });
            });
        }
    }
}

// Stand-in for Noah's own screens and setup (host side of the Noah client service stand-in), for
// the modules' sessions and actions: its "edit old actions" setting, and actions that modules
// store on a given date.
using System;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        /// <summary>Noah's setting that lets modules edit actions of earlier days.</summary>
        public static void SetEditOldActions(bool allowed)
        {
            NoahService.Change(db => db.GlobalClientSettings["ModuleCallbackHandler.EditOldMethod"] = allowed);
        }

        /// <summary>A module (through a client connection of its own) adds an action of the
        /// module's data type 129/100 to the current patient's session of that date; returns its id.</summary>
        public static int StoreAction(int moduleId, DateTime createDate, string description, byte[] publicData)
        {
            return AsOtherModule((client, instanceId) =>
            {
                int actionId, sessionId;
                client.AddNonCurrentAction(instanceId, createDate, description, 0, 100, 0, moduleId, 129, publicData, null, null, out actionId, out sessionId, false, createDate);
                return actionId;
            });
        }
    }
}

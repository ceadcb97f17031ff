// Stand-in for Noah's own screens (host side of the Noah client service stand-in): what Noah does
// with the modules connected to it. Before it switches patient or closes, it asks each connected
// module through the module's IMSCallBack; another module's work is done through a client
// connection of its own.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahScreens
    {
        /// <summary>Makes the patient current when every connected module agrees.</summary>
        public static bool SwitchPatient(int patientId)
        {
            if (!Callbacks().All(c => c.CanSwitchPatient()))
            {
                return false;
            }
            SelectPatient(patientId);
            return true;
        }

        /// <summary>Asks every connected module whether Noah may close; true when all accept.</summary>
        public static bool AskToClose()
        {
            return Callbacks().All(c => c.AcceptToDisconnect());
        }

        private static List<IMSCallBack> Callbacks()
        {
            lock (NoahService.Clients)
            {
                return NoahService.Clients.Values.Where(c => c.callBack != null).Select(c => c.callBack).ToList();
            }
        }

        /// <summary>Another module adds an action to the current patient's session of today.</summary>
        public static int AddAction(int moduleId, string description)
        {
            int instanceId, actionId, sessionId;
            var connect = new NoahClientConnect();
            INoahClient client = connect.Connect(null, NoahAppType.NOAH_MODULE, out instanceId);
            try
            {
                client.AddAction(instanceId, description, 0, 0, 0, moduleId, 0, null, null, null, false, DateTime.Now, out actionId, out sessionId);
                return actionId;
            }
            finally
            {
                connect.Disconnect(instanceId);
            }
        }
    }
}

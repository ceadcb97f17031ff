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
        public static int AddAction(int moduleId, string description, params int[] referencedActionIds)
        {
            return AsOtherModule((client, instanceId) =>
            {
                int actionId, sessionId;
                client.AddAction(instanceId, description, 0, 0, 0, moduleId, 0, null, null, referencedActionIds, false, DateTime.Now, out actionId, out sessionId);
                return actionId;
            });
        }

        /// <summary>Another module adds an unbound action for the current user.</summary>
        public static int AddUnboundAction(int moduleId, string description, params int[] referencedActionIds)
        {
            return AsOtherModule((client, instanceId) =>
            {
                int actionId;
                client.AddUnBoundAction(instanceId, description, 0, 0, 0, moduleId, 0, null, null, referencedActionIds, false, DateTime.Now, out actionId);
                return actionId;
            });
        }

        /// <summary>Another module changes an action's description.</summary>
        public static void DescribeAction(int actionId, string description)
        {
            AsOtherModule((client, instanceId) =>
            {
                new ActionIF(actionId, false).Update(instanceId, description, null, null, null, null, null, null, null, null, null, null);
                return 0;
            });
        }

        /// <summary>Another module removes an action (unbound: an unbound action).</summary>
        public static void RemoveAction(int actionId, bool unbound)
        {
            AsOtherModule((client, instanceId) =>
            {
                new ActionIF(actionId, unbound).Remove(instanceId);
                return 0;
            });
        }

        /// <summary>Runs the work through a client connection of its own, as another module's.</summary>
        private static int AsOtherModule(Func<INoahClient, int, int> work)
        {
            int instanceId;
            var connect = new NoahClientConnect();
            INoahClient client = connect.Connect(null, NoahAppType.NOAH_MODULE, out instanceId);
            try
            {
                return work(client, instanceId);
            }
            finally
            {
                connect.Disconnect(instanceId);
            }
        }
    }
}

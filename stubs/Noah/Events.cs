// Stand-in for the Noah client service: the events it raises to connected clients when its data
// changes. The numbers of the kinds are those that EventPublisher's switch maps to module
// notifications. Clients connected in this process hear the event at once, on the thread of the
// change; clients of other processes are not reached.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privevex.Noah.ClientIF
{
    public enum NCEventType
    {
        ActionAdded = 2,
        ActionsAdded = 3,
        ActionUpdated = 4,
        ActionDeleted = 5,
        ActionMovedIn = 8,
        ActionMovedOut = 9,
        NewSession = 10,
        RemoveSession = 11,
        NCSubmitOrderRequest = 12,
        OnlineRequestOrderStatusRequest = 13,
        OnlineOrderStatus = 14,
        NCRequestOrderReceiptRequest = 15,
        NCRequestOrderStatusRequest = 16,
        OrderStatus = 17,
        NCOrderStatus = 18,
        UserChanged = 22,
        PatientChanged = 26,
        ActionClicked = 28,
        ActionEditStarted = 29,
        ActionEditEnded = 30,
        SocketConnection = 60,
        ManufacturerSetupChanged = 61
    }

    internal class NCEventArgs : INCEventArgs
    {
        public NCEventType EventType { get; set; }
        public int SessionId { get; set; }
        public int ActionId { get; set; }
        public int[] ActionIds { get; set; }
        public int ManufacturerID { get; set; }
    }

    public static partial class NoahService
    {
        /// <summary>Noah raises an event to each connected client but the one whose call made the
        /// change (0: Noah's own screens). Called after the change is stored. A client that fails
        /// on the event does not stop the others; its error is printed.</summary>
        public static void Raise(int fromInstanceId, NCEventType eventType, int sessionId, int manufacturerId, params int[] actionIds)
        {
            var args = new NCEventArgs { EventType = eventType, SessionId = sessionId, ManufacturerID = manufacturerId, ActionIds = actionIds, ActionId = actionIds.FirstOrDefault() };
            List<KeyValuePair<int, NoahClient>> clients;
            lock (Clients)
            {
                clients = Clients.Where(c => c.Key != fromInstanceId && c.Value.eventDelegate != null).ToList();
            }
            foreach (KeyValuePair<int, NoahClient> client in clients)
            {
                try
                {
                    client.Value.eventDelegate(args);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Noah: client {0} failed on event {1}: {2}", client.Key, eventType, ex);
                }
            }
        }
    }
}

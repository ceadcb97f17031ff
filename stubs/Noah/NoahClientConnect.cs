// Stand-in for the Noah client service's connection point: a client connects while the service
// is up and gets an instance id that every later call passes back.
using System;

namespace Privevex.Noah.ClientIF
{
    public enum NoahAppType
    {
        NOAH_MODULE = 0x01,
        NOAH_MANAGEMENT = 0x40
    }

    public enum NoahVersionType
    {
        WindowsClient = 0,
        Web = 1,
        WebSocket = 2,
        NOAH_EXTERN = 3
    }

    public delegate void NCEventDelegate(INCEventArgs args);

    public interface INCEventArgs
    {
        NCEventType EventType { get; }
        int SessionId { get; }
        int ActionId { get; }
        int[] ActionIds { get; }
        int ManufacturerID { get; }
    }

    /// <summary>A module's answers to Noah before it switches patient or closes the module.</summary>
    public interface IMSCallBack
    {
        bool CanSwitchPatient();
        bool AcceptToDisconnect();
    }

    public class NoahClientConnect
    {
        public INoahClient Connect(NCEventDelegate eventDelegate, NoahAppType appType, out int instanceId)
        {
            return this.Connect(eventDelegate, appType, null, out instanceId);
        }

        public INoahClient Connect(NCEventDelegate eventDelegate, NoahAppType appType, IMSCallBack callBack, out int instanceId)
        {
            if (!NoahService.IsRunning)
            {
                throw new InvalidOperationException("The Noah client service is not running.");
            }
            int id = NoahService.Change(db => db.NextId());
            var client = new NoahClient(id, eventDelegate, callBack);
            lock (NoahService.Clients)
            {
                NoahService.Clients[id] = client;
            }
            instanceId = id;
            return client;
        }

        public void Disconnect(int instanceId)
        {
            lock (NoahService.Clients)
            {
                NoahService.Clients.Remove(instanceId);
            }
        }
    }
}

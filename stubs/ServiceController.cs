// Stand-in for the Windows service manager's System.ServiceProcess.ServiceController (Mono's
// throws NotImplementedException for Status). It knows one service, "NoahClient", which is
// Running while the Noah client service stand-in is up and Stopped while it is down.
using System;
using Privevex.Noah.ClientIF;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController : IDisposable
    {
        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!string.Equals(this.name, "NoahClient", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Service " + this.name + " was not found on computer '.'.");
                }
                return NoahService.IsRunning ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Dispose()
        {
        }
    }
}

// Stand-in for the Noah client service's companion libraries: its database error
// (NoahDataInterfaces), its error numbers (NOAHErrorLib), its data objects (NoahDataObjects) and
// the IMC launcher (IMCLauncher).
using System;
using System.Diagnostics;

namespace NOAHErrorLib
{
    public enum NOAHErrorType
    {
        PATIENT_NO_SETUP = unchecked((int)0x80040226),
        USER_NO_SETUP = unchecked((int)0x80040227)
    }
}

namespace NoahDataInterfaces
{
    public class NoahDatabaseException : Exception
    {
        public NoahDatabaseException(NOAHErrorLib.NOAHErrorType error)
            : base("Noah database error " + error)
        {
            this.Error = error;
        }

        public NOAHErrorLib.NOAHErrorType Error { get; private set; }
    }
}

namespace NoahDataObjects
{
    public class BasicObject
    {
        public int ID { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class PatientSetup : BasicObject
    {
        public int PatientId { get; set; }
        public int ModuleId { get; set; }
        public byte[] Setup { get; set; }
    }
}

namespace IMCLauncher
{
    /// <summary>Starts a module's IMC server program and stops it again.</summary>
    public class Launch
    {
        private Process server;

        /// <summary>Starts the server program with the module's launch command line, as Noah starts
        /// a module, so that a server using ModuleAPI connects as that module.</summary>
        public bool LaunchIMC(string server, Privevex.Noah.ClientIF.NoahVersionType versionType, int moduleId)
        {
            try
            {
                this.server = Process.Start(new ProcessStartInfo(server, "/ModuleID:" + moduleId) { UseShellExecute = false });
                return this.server != null;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }

        public void ReleaseIMCServer()
        {
            if (this.server != null && !this.server.HasExited)
            {
                this.server.Kill();
            }
            this.server = null;
        }
    }
}

// Stand-in for the Noah client service (host side). It keeps the one Noah database in a file whose
// path comes from the environment variable NOAH_DATABASE (default: noah-standin.db in the temp
// folder), so an installer, a module and a module it launches see the same data. The service is
// up or down, a state kept in that file; while it is down no client can connect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace Privevex.Noah.ClientIF
{
    public static partial class NoahService
    {
        private static readonly object fileLock = new object();

        /// <summary>Clients connected in this process, by instance id.</summary>
        internal static readonly Dictionary<int, NoahClient> Clients = new Dictionary<int, NoahClient>();

        public static string DatabasePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("NOAH_DATABASE");
                return string.IsNullOrEmpty(path) ? Path.Combine(Path.GetTempPath(), "noah-standin.db") : path;
            }
        }

        public static bool IsRunning
        {
            get { return Read(db => db.ServiceUp); }
        }

        /// <summary>Starts the service, as Noah's own service would be started.</summary>
        public static void Start()
        {
            Change(db => db.ServiceUp = true);
        }

        /// <summary>Stops the service; clients of this process lose their connection.</summary>
        public static void Stop()
        {
            Change(db => db.ServiceUp = false);
            lock (Clients)
            {
                Clients.Clear();
            }
        }

        /// <summary>Forgets every record: a fresh Noah installation, service down.</summary>
        public static void Reset()
        {
            lock (fileLock)
            {
                using (FileStream stream = OpenLocked())
                {
                    stream.SetLength(0);
                }
            }
        }

        public static T Read<T>(Func<NoahDatabase, T> query)
        {
            return Change(query);
        }

        public static void Change(Action<NoahDatabase> change)
        {
            Change<object>(db => { change(db); return null; });
        }

        /// <summary>Loads the database, runs the change and stores the result, holding a lock on the
        /// file so that no other process reads or changes it meanwhile.</summary>
        internal static T Change<T>(Func<NoahDatabase, T> change)
        {
            lock (fileLock)
            {
                using (FileStream stream = OpenLocked())
                {
                    var formatter = new BinaryFormatter();
                    NoahDatabase db = stream.Length == 0 ? new NoahDatabase() : (NoahDatabase)formatter.Deserialize(stream);
                    T result = change(db);
                    stream.SetLength(0);
                    formatter.Serialize(stream, db);
                    return result;
                }
            }
        }

        private static FileStream OpenLocked()
        {
            for (int attempt = 0; ; attempt++)
            {
                FileStream stream = null;
                try
                {
                    stream = new FileStream(DatabasePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                    // FileShare holds only inside this process under Mono; the lock holds across
                    // processes until the stream is closed, after its last write.
                    stream.Lock(0, long.MaxValue);
                    return stream;
                }
                catch (IOException) when (attempt < 200)
                {
                    stream?.Dispose();
                    Thread.Sleep(25);
                }
            }
        }
    }

    /// <summary>What the Noah stand-in keeps. Each list is one table; examples and tests read it
    /// through NoahService.Read, as Noah's own screens show it.</summary>
    [Serializable]
    public partial class NoahDatabase
    {
        public bool ServiceUp;
        public int LastId;
        public List<ModuleRegistration> Modules = new List<ModuleRegistration>();
        public List<ConverterRegistration> Converters = new List<ConverterRegistration>();
        public int CurrentPatientId;
        public int CurrentUserId;
        public int LanguageId;
        public int RegionId;
        public int GuiRequests;
        public NoahProperties Properties = new NoahProperties { DatabaseBlobs = new BlobSizes { PublicDataSize = 4 << 20, PrivateDataSize = 4 << 20, ClientSetupSize = 64 << 10, UserSetupSize = 64 << 10, ManufacturerSetupSize = 64 << 10 }, ServerVersion = new Version { FileMajorPart = 4, FileMinorPart = 3, FileBuildPart = 0, FilePrivatePart = 1936 }, ClientVersion = new Version { FileMajorPart = 4, FileMinorPart = 3, FileBuildPart = 0, FilePrivatePart = 1936 } };
        public List<PatientRecord> Patients = new List<PatientRecord>();
        public List<UserRecord> Users = new List<UserRecord>();
        public List<SessionRecord> Sessions = new List<SessionRecord>();
        public List<ActionRecord> Actions = new List<ActionRecord>();
        public List<ActionRecord> UnboundActions = new List<ActionRecord>();
        public List<SetupRecord> PatientSetups = new List<SetupRecord>();
        public List<SetupRecord> UserSetups = new List<SetupRecord>();
        public List<CatalogueEntry> Manufacturers = new List<CatalogueEntry>();
        public List<CatalogueEntry> ModuleCategories = new List<CatalogueEntry>();
        public List<CatalogueEntry> ActionCategories = new List<CatalogueEntry>();
        public List<DataTypeEntry> DataTypes = new List<DataTypeEntry>();
        public List<ManufacturerSetupRecord> ManufacturerSetups = new List<ManufacturerSetupRecord>();
        public List<PatientIdentification> PatientIdentifications = new List<PatientIdentification>();
        public Dictionary<string, object> GlobalClientSettings = new Dictionary<string, object>();
        /// <summary>Open IMC requests: the requested module's id, and the id of the module asking.</summary>
        public Dictionary<int, int> ImcRequests = new Dictionary<int, int>();

        public int NextId()
        {
            return ++this.LastId;
        }
    }

    [Serializable]
    public partial class ModuleRegistration
    {
        public int Id;
        public int ManufacturerId;
        public int ManufacturerModuleId;
        public string Name;
        public string Version;
        public int Category;
        public string ExePath;
        public string ButtonDllPath;
        public string HelpPath;
        public string PrintHandler;
        public bool Show;
        public List<DataDescr> ActionMake;
        public List<DataDescr> ActionShow;
        public List<ProtocolDescr> Protocols;
        public List<ManufacModulIds> Aliases;
        public string IMCServer;
        public string UninstallCmd;
        public NoahVersionType VerType;
    }

    [Serializable]
    public partial class ConverterRegistration
    {
        public int Id;
        public NoahVersionType VersionType;
        public string ClassPath;
        public short DataType;
        public short FromDataFmt;
        public short ToDataFmt;
        public bool ValidateFlag;
    }
}

using log4net;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Provides information about the Noah server.
    /// </summary>
    public class NoahProperties
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Privevex.Noah.ClientIF.NoahProperties np;

        /// <summary>
        /// Gets the version of the Noah server.
        /// </summary>
        public NoahVersion ServerVersion { get; private set; }
        /// <summary>
        /// Gets the version of the NoahClient module.
        /// </summary>
        public NoahVersion ClientVersion { get; private set; }
        /// <summary>
        /// Gets the maximum block size of the Noah database blobs.
        /// </summary>
        public int? MaxBigBlobSize
        {
            get
            {
                // Once a value is held it is returned without rereading the host properties, so
                // later changes to DatabaseBlobs are not seen. While DatabaseBlobs is null the
                // result stays null and the check repeats on every read.
                if (!this.maxBigBlobSize.HasValue && np.DatabaseBlobs != null)
                {
                    this.maxBigBlobSize = np.DatabaseBlobs.PublicDataSize;
                }
                return this.maxBigBlobSize;
            }
            private set { maxBigBlobSize = value; }
        }
        private int? maxBigBlobSize;
        /// <summary>
        /// Gets the maximum block size of the Noah database blobs for client specific data.
        /// </summary>
        public int? MaxSmallBlobSize
        {
            get
            {
                if (!this.maxSmallBlobSize.HasValue && np.DatabaseBlobs != null)
                {
                    this.maxSmallBlobSize = np.DatabaseBlobs.PrivateDataSize;
                }
                return this.maxSmallBlobSize;
            }
            private set { maxSmallBlobSize = value; }
        }
        private int? maxSmallBlobSize;
        /// <summary>
        /// Gets the maximum size of the client's setup ("Setup.DAT") file.
        /// </summary>
        public int? MaxSetupBlobSize
        {
            get
            {
                // Reached only when the constructor stored no value, which happens only when
                // DatabaseBlobs was null at construction time.
                if (!this.maxSetupBlobSize.HasValue && np.DatabaseBlobs != null)
                {
                    this.maxSetupBlobSize = np.DatabaseBlobs.ClientSetupSize;
                }
                return this.maxSetupBlobSize;
            }
            private set { maxSetupBlobSize = value; }
        }
        private int? maxSetupBlobSize;
        /// <summary>
        /// Gets the maximum size of the manufacturer's setup ("Setup.DAT") file.
        /// </summary>
        public int? MaxManufacturerBlobSize
        {
            get
            {
                // Unlike the other limits, this one is not cached and reflects DatabaseBlobs as it
                // is at each read.
                return np.DatabaseBlobs == null ?
                    (int?)null :
                    np.DatabaseBlobs.ManufacturerSetupSize;
            }
        }
        /// <summary>
        /// Gets whether modules can set the patient in the Noah client.
        /// </summary>
        public bool? ModulesCanSetPatient { get; private set; }

        internal NoahProperties() { }

        internal NoahProperties(Privevex.Noah.ClientIF.NoahProperties np)
        {
            // The getters read this reference lazily, so it must stay the same host object for the
            // lifetime of this instance.
            this.np = np;

            // A missing server version leaves ServerVersion null rather than failing construction.
            if (np.ServerVersion != null)
            {
                ServerVersion = new NoahVersion(np.ServerVersion.FileMajorPart, np.ServerVersion.FileMinorPart,
                                                np.ServerVersion.FileBuildPart, np.ServerVersion.FilePrivatePart,
                                                np.ServerVersion.PatchVersion);
            }

            // ClientVersion has no null guard, so the host properties must always carry a client
            // version or construction throws.
            ClientVersion = new NoahVersion(np.ClientVersion.FileMajorPart, np.ClientVersion.FileMinorPart,
                                            np.ClientVersion.FileBuildPart, np.ClientVersion.FilePrivatePart,
                                            np.ClientVersion.PatchVersion);

            // With no blob information all three cached limits stay null, and the getters retry
            // against DatabaseBlobs later.
            if (np.DatabaseBlobs != null)
            {
                MaxBigBlobSize = np.DatabaseBlobs.PublicDataSize;
                MaxSmallBlobSize = np.DatabaseBlobs.PrivateDataSize;
                MaxSetupBlobSize = np.DatabaseBlobs.ClientSetupSize;
            }
            // Copied once, so this value is fixed at construction time.
            ModulesCanSetPatient = np.ModulesCanSetPatient;
        }

        /// <summary>
        /// Provides version information about the Noah Server or NoahClient. 
        /// </summary>
        public class NoahVersion
        {
            /// <summary>
            /// Gets the major product version (among Noah Client, Noah Server).
            /// </summary>
            public int FileMajorPart { get; private set; }
            /// <summary>
            /// Gets the minor product version (among Noah Client, Noah Server).
            /// </summary>
            public int FileMinorPart { get; private set; }
            /// <summary>
            /// Gets the build product version (among Noah Client, Noah Server).
            /// </summary>
            public int FileBuildPart { get; private set; }
            /// <summary>
            /// Internal version (among Noah Client, Noah Server).
            /// </summary>
            public int FilePrivatePart { get; private set; }
            /// <summary>
            /// Gets the patch version (among Noah Client, Noah Server). May be empty.
            /// </summary>
            public string PatchVersion { get; private set; }

            /// <summary>
            /// The values are stored as given without validation, and PatchVersion may be null or
            /// empty.
            /// </summary>
            internal NoahVersion(int fileMajorPart, int fileMinorPart, int fileBuildPart, int filePrivatePart, string patchVersion)
            {
                FileMajorPart = fileMajorPart;
                FileMinorPart = fileMinorPart;
                FileBuildPart = fileBuildPart;
                FilePrivatePart = filePrivatePart;
                PatchVersion = patchVersion;
            }
        }
    }
}

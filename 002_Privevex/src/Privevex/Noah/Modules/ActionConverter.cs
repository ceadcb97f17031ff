/*
 * Wraps one action converter reported by the client. The two-argument constructor first looks up
 * the current client process's instance id. It then reads the class path, data type, source and
 * target formats, validate flag and version type through static helpers, each of which casts the
 * converter and passes that same id. Values are read once and stored in fields, and properties and
 * setters only touch this wrapper's copy. Runtime hook initialization runs before any value is
 * read, because that constructor chains to the parameterless one.
 */
#pragma warning disable
namespace Privevex.Noah.Modules {
    using Privevex.Noah.ClientIF;

    public class ActionConverter : NoahObjectBase {

        /// <summary>CLSID/PGID</summary>
        private string clsid;
        /// <summary>
        /// Data type and both formats stay zero, and clsid stays null, when the parameterless
        /// constructor is used, since only the two-argument constructor fills them.
        /// </summary>
        private short dataType;
        private short fromDataFmt;
        private short toDataFmt;
        private bool validateFlag;
        private NoahVersionType versionType;
        /// <summary>
        /// Owning collection, set by the constructor; afterwards outside code can read it but only
        /// assembly code can reassign it through the internal setter.
        /// </summary>
        private ActionConverters parent;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ActionConverter() {
            // Reached by both constructors through this(), so the runtime hook is set up before
            // the converter is queried.
            Initialize();
        }
        /// <summary>
        /// A converter registered with Noah.
        /// </summary>
        internal ActionConverter(IActionConverter converter, ActionConverters parent) : this() {
            // Fetched once and reused for all six reads below; GetInstanceId throws if GetProcess
            // yields null or an object that is not the client process.
            int instanceId = GetInstanceId(GetProcess());
            // ClassPath is typed as object, so the result is cast to string; a non-string value
            // throws InvalidCastException here, while null passes through and leaves CLSID null.
            clsid = (string)GetClassPath(converter, instanceId);
            dataType = GetDataType(converter, instanceId);
            fromDataFmt = GetFromDataFmt(converter, instanceId);
            toDataFmt = GetToDataFmt(converter, instanceId);
            validateFlag = GetValidateFlag(converter, instanceId);
            versionType = GetVersionType(converter, instanceId);
            // Stored as given, so a null parent is accepted and Parent then returns null.
            this.parent = parent;
        }
        /// <summary>
        /// CLSID/PGID
        /// </summary>
        public string CLSID {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return clsid;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                clsid = value;
            }
        }
        public short DataType {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return dataType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                dataType = value;
            }
        }
        public short FromDataFmt {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return fromDataFmt;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                fromDataFmt = value;
            }
        }
        public short ToDataFmt {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return toDataFmt;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                toDataFmt = value;
            }
        }
        public bool ValidateFlag {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return validateFlag;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                validateFlag = value;
            }
        }
        public ActionConverters Parent {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return parent;
            }
            // Only code in this assembly can move the converter to another collection.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set {
                parent = value;
            }
        }
        /// <summary>
        /// The version type has no public property; assembly code reads it here and writes it with
        /// SetVersionType.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal NoahVersionType GetVersionType() { return versionType; }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetVersionType(NoahVersionType value) { versionType = value; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize() {
            global::ModuleAPI.Runtime.RuntimeHook.Initialize();
        }
        /// <summary>
        /// Fixed-value helpers that use no instance state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnTrue() {
            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ReturnFalse() {
            return false;
        }
        /// <summary>
        /// Returns whatever ModuleProcessHolder.GetInstance gives, typed as object; GetInstanceId
        /// casts it back to the client process type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcess() {
            return ModuleProcessHolder.GetInstance();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetInstanceId(object process) {
            // The cast throws InvalidCastException if the argument is not the client process, and
            // a null argument throws NullReferenceException.
            return ((ModuleNoahClientProcess)process).InstanceId;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetClassPath(object converter, int instanceId) {
            // The instance id is passed straight to the converter; this helper does not check the
            // converter for null.
            return ((IActionConverter)converter).ClassPath(instanceId);
        }
        /// <summary>
        /// Each getter below reads one field of the converter through the same instance id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static short GetDataType(object converter, int instanceId) {
            return ((IActionConverter)converter).DataType(instanceId);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static short GetFromDataFmt(object converter, int instanceId) {
            return ((IActionConverter)converter).FromDataFmt(instanceId);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static short GetToDataFmt(object converter, int instanceId) {
            return ((IActionConverter)converter).ToDataFmt(instanceId);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetValidateFlag(object converter, int instanceId) {
            // A wrong object type throws InvalidCastException from the cast before the instance id
            // is used.
            return ((IActionConverter)converter).ValidateFlag(instanceId);
        }
        /// <summary>
        /// Its result fills versionType, which is then reachable only through the internal
        /// GetVersionType and SetVersionType accessors.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NoahVersionType GetVersionType(object converter, int instanceId) {
            return ((IActionConverter)converter).VersionType(instanceId);
        }

    }
}

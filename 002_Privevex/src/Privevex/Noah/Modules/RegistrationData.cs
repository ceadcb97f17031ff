/*
 * Holds a module's registration details as settable properties and releases its four lists when
 * disposed. Most properties are plain pass-throughs to backing fields. Version is the only one
 * that validates, rejecting strings longer than 20 characters. Dispose() logs how many protocols
 * are held, runs Dispose(true) to clear and drop the lists, then suppresses finalization, and it
 * logs and rethrows any exception. After disposal, lists that held items read back as null.
 */
using log4net;
using LinqUtilities;
using System;
using System.Collections.Generic;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Provides interface for Modules to communicate with Noah components.
    /// </summary>
    public class RegistrationData : IDisposable
    {
        /// <summary>
        /// Logger utility...
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        int _ManufacturerId;
        int _ManufacturerModuleId;
        string _Version;

        public string Version
        {
            get { return _Version; }
            set
            {
                // Null and strings of up to 20 characters pass. A 21-character version throws
                // ArgumentException before the assignment, so the previous value is kept.
                if (value != null && value.Length > 20)
                    throw new ArgumentException("MAX of 20 Characters allowed for version..");

                _Version = value;
            }
        }
        string _ModuleName;
        int _ModuleCategory;
        string _ExePath;
        string _ButtonDLLPath;
        string _HelpPath;
        string _PrintHandler;
        
        bool _Show;

        /// <summary>
        /// Nothing in this class creates these lists. They stay null until a caller assigns them,
        /// and Dispose relies on IsNullOrEmpty accepting null.
        /// </summary>
        List<Registration.DataType> _ActionMake;
        List<Registration.DataType> _ActionShow;
        List<Registration.Protocol> _Protocols;

        public List<Registration.DataType> ActionMake
        {
            get { return _ActionMake; }
            set { _ActionMake = value; }
        }
        public List<Registration.DataType> ActionShow
        {
            get { return _ActionShow; }
            set { _ActionShow = value; }
        }

        public List<Registration.Protocol> Protocols
        {
            get { return _Protocols; }
            set { _Protocols = value; }
        }

        List<Registration.ModuleAlias> _ModuleAlias;

        public List<Registration.ModuleAlias> ModuleAlias
        {
            get { return _ModuleAlias; }
            set { _ModuleAlias = value; }
        }
       
        string _IMCServer;

        public string IMCServer
        {
            get { return _IMCServer; }
            set { _IMCServer = value; }
        }

        string _UninstallCmd;

        public string UninstallCmd
        {
            get { return _UninstallCmd; }
            set { _UninstallCmd = value; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {

                // The guard skips the reflection lookup and formatting when debug logging is off.
                // Protocols may already be null, so the count falls back to 0.
                if (log.IsDebugEnabled)
                    log.DebugFormat("[{0}] - With [{1}] Protocols..", System.Reflection.MethodBase.GetCurrentMethod().Name, Protocols != null ? Protocols.Count : 0);

                Dispose(true);
                // Reached only when Dispose(true) returns without throwing, so a failed cleanup
                // leaves finalization unsuppressed.
                GC.SuppressFinalize(this);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Rethrows the same exception with its original stack after logging it, and the
                // finally block still writes the exit message.
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("[{0}] - Exit..", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        // Implementing Dispose in accordance with Guidelines for CA1001: Types that own disposable fields should be disposable
        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconimplementingdisposemethod.asp
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup runs only for true, which Dispose() passes. A call with false clears
            // nothing.
            if (disposing)
            {
                // IsNullOrEmpty casts to ICollection, which List<T> implements. A null list is
                // skipped, and so is an empty one, which therefore stays assigned rather than
                // being set to null. A second Dispose() finds emptied lists already null and does
                // nothing.
                if (!ActionMake.IsNullOrEmpty())
                {
                    // Clear empties the list object itself, so any other holder of the same
                    // reference also sees it empty, before the property drops this object's
                    // reference.
                    ActionMake.Clear();
                    ActionMake = null;
                }

                if (!ActionShow.IsNullOrEmpty())
                {
                    ActionShow.Clear();
                    ActionShow = null;
                }

                if (!Protocols.IsNullOrEmpty())
                {
                    Protocols.Clear();
                    Protocols = null;
                }

                if (!ModuleAlias.IsNullOrEmpty())
                {
                    ModuleAlias.Clear();
                    ModuleAlias = null;
                }
            }
        }

        #endregion

        public int ManufacturerId
        {
            get { return _ManufacturerId; }
            set { _ManufacturerId = value; }
        }
        public int ManufacturerModuleId
        {
            get { return _ManufacturerModuleId; }
            set { _ManufacturerModuleId = value; }
        }
        public string ModuleName
        {
            get { return _ModuleName; }
            set { _ModuleName = value; }
        }
        public int ModuleCategory
        {
            get { return _ModuleCategory; }
            set { _ModuleCategory = value; }
        }
        public string ExePath
        {
            get { return _ExePath; }
            set { _ExePath = value; }
        }
        public string ButtonDLLPath
        {
            get { return _ButtonDLLPath; }
            set { _ButtonDLLPath = value; }
        }
        public string HelpPath
        {
            get { return _HelpPath; }
            set { _HelpPath = value; }
        }
       

        /// <summary>
        /// Stored exactly as given with no length or format check; only Version validates its
        /// input.
        /// </summary>
        public string PrintHandler
        {
            get { return _PrintHandler; }
            set { _PrintHandler = value; }
        }

        public bool Show
        {
            get { return _Show; }
            set { _Show = value; }
        }
    }
}

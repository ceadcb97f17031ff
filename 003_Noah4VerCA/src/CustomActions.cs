/*
 * Windows Installer custom actions that gate installation on a host application, and that register
 * or remove this module with that application. NOAH4VersionCheck reads the installed version from
 * the registry through GetNOAHVersion and compares it with NoahMinVersion. NoahIsRunning checks
 * that the "NoahClient" Windows service is running. RegisterModule reads its inputs from deferred
 * CustomActionData, while UnRegisterModule needs only the manufacturer and module IDs. The checks,
 * and a registration failure, report through DisplayMSIError and return UserExit or Failure to
 * stop the install.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using Noah4VerCA.My.Resources;
using Microsoft.Win32;
using System.ServiceProcess;
using Privevex.Noah.Modules;
using Session = Microsoft.Deployment.WindowsInstaller.Session;
namespace Noah4VerCA
{
    public class CustomActions
    {

        /// <summary>
        /// Minimum accepted version, parsed with System.Version, so each of the four dotted parts
        /// is compared as a number.
        /// </summary>
        private const string NoahMinVersion = "4.3.0.1936";
        /// <summary>
        /// Fallback when no version can be read; it compares lower than NoahMinVersion, so a
        /// missing install fails the version check.
        /// </summary>
        private const string UnknownVersion = "0.0.0.0";

        // module settings
        private const int DalvarelManIDNoah = 48;

        /// <summary>
        /// Registration and unregistration both use this pair with DalvarelManIDNoah, so changing
        /// either value makes uninstall look for a different entry.
        /// </summary>
        private const int VoiceProNoah4_ModuleID = 25;
        private const int VoiceProNoah3_ModuleID = 0;

        private const int _VP4ModuleID = 3145753;
        private const int _VP3ModuleID = 0;

        /// <summary>
        /// Format passed as DataFmtStd for the selection and fitting data types in RegisterModule.
        /// </summary>
        private const short csNoahFittingDataFormat = 100;
        private const short csNoahFittingDataFormatExt = 0;

        /// <summary>
        /// Format passed as DataFmtStd for the OtherFitting data types in RegisterModule.
        /// </summary>
        private const short csNoahOtherFitDataFormat = 0;
        private const short csNoahOtherFitDataFormatExt = 0;


        /// <summary>
        /// Data type codes, mostly in left/right pairs; RegisterModule casts six of them to short
        /// for its ActionMake list.
        /// </summary>
        private enum NOAHDataTypeCodes : short
        {
            dtcAudiogram = 1,
            dtcREM_L = 3,
            dtcREM_R = 4,
            dtcHITest_L = 5,
            dtcHITest_R = 6,
            dtcERA_L = 7,
            dtcERA_R = 8,
            dtcSOE_L = 9,
            dtcSOE_R = 10,
            dtcTEOE_L = 11,
            dtcTEOE_R = 12,
            dtcDPOE_L = 13,
            dtcDPOE_R = 14,
            dtcImpedance_L = 15,
            dtcImpedance_R = 16,
            dtcLoudnessScaling_L = 17,
            dtcLoudnessScaling_R = 18,
            dtcMCR_L = 19,
            dtcMCR_R = 20,
            dtcNYS_L = 21,
            dtcNYS_R = 22,
            dtcVideoOtoscopy_L = 23,
            dtcVideoOtoscopy_R = 24,
            dtcDPIOC_L = 25,
            dtcDPIOC_R = 26,
            dtcOAEProbeFitting_L = 27,
            dtcOAEProbeFitting_R = 28,
            dtcOAEScreening_L = 29,
            dtcOAEScreening_R = 30,
            dtcOtherMeasurement_L = 125,
            dtcOtherMeasurement_R = 126,
            dtcHISelection_L = 129,
            dtcHISelection_R = 130,
            dtcHIFitting_L = 131,
            dtcHIFitting_R = 132,
            dtcRCSelection = 133,
            dtcHIInfo = 135,
            dtcOtherFitting_L = 136,
            dtcOtherFitting_R = 137,
            dtcJournalEntry = 256,
            dtcOtherInfo = 257,
            dtcOrderForm = 258,
            dtcQuestionaireInfo = 259,
            dtcFileAttachment = 260,
            dtcEarscan_L = 261,
            dtcEarscan_R = 262,
            dtceTONAProductOrder = 300,
            dtceTONAStatusUpdate = 301,
            dtceTONATransactionProductOrder = 302,
            dtcReserved = 512
        };


        /// <summary>
        /// Check the version of Noah against the minimum version
        /// </summary>
        /// <returns>ActionResult indicating status of install</returns>
        [CustomAction]
        public static ActionResult NOAH4VersionCheck(Session session)
        {
            session.Log("Begin NOAHVersionCheck");

            // We check for the minimum version, bail if install may fail later on from not having required Noah 4 stuff
            var installedVersion = GetNOAHVersion(session);
            session.Log($"Found Noah version {installedVersion}");
            if (installedVersion.CompareTo(new Version(NoahMinVersion)) < 0)
            {
                string displayMsg = string.Format(Resources.MAG_NOAH4_OLD, NoahMinVersion);
                DisplayMSIError(session, displayMsg);
                // UserExit ends the install as a user cancel after the error has been shown.
                return ActionResult.UserExit;
            }
            else
            {
                return ActionResult.Success;
            }
        }

        /// <summary>
        /// Check if the Noah client service is running
        /// </summary>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult NoahIsRunning(Session session)
        {
            session.Log("Checking if NoahIsRunning");
            bool ServiceIsRunning = false;
            try
            {
                // Reading Status on a service that does not exist throws
                // InvalidOperationException, which the first catch handles.
                using (var sc = new ServiceController("NoahClient"))
                {
                    // Only the Running state passes; Stopped, Paused or any pending state leaves
                    // the flag false.
                    ServiceIsRunning = sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch (InvalidOperationException)
            {
                // usually triggered when the service is not installed
                session.Log("Noah Client service apparently not installed");
            }
            catch (Exception ex)
            {
                session.Log("Exception in NoahIsRunning: " + ex.Message);
            }

            // A missing service, an exception and a service that is not running all take the same
            // error path.
            if (ServiceIsRunning)
            {
                //no errors
                return ActionResult.Success;
            }
            else
            {
                DisplayMSIError(session, Resources.NOAH_Not_Running);
                return ActionResult.UserExit;
            }
        }

        /// <summary>
        /// Try to register this module with Noah
        /// </summary>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult RegisterModule(Session session)
        {
            session.Log("RegisterModule entered.  Attempting to register module with Noah4");

            // Declared outside the try so that the finally block can dispose it even when an
            // exception is thrown partway through.
            RegistrationData RegData = null;
            var rv = ActionResult.Success;

            try
            {
                // These keys come from CustomActionData, which only holds values in a deferred
                // action whose data was set by the package.
                var VPN4RES = session.CustomActionData["VPN4RES"]; // path to the button module dll
                var MODNAME = session.CustomActionData["MODNAME"]; // display name of the module
                var VERSION = session.CustomActionData["VERSION"]; // display version of the module
                var EXE = session.CustomActionData["EXE"]; // path to the module executable

                session.Log($"Got custom action data: VPN4RES={VPN4RES},MODNAME={MODNAME},VERSION={VERSION},EXE={EXE}");

                RegData = new RegistrationData
                {
                    ModuleName = MODNAME,
                    ModuleCategory = 0,
                    Version = VERSION,
                    ExePath = EXE,
                    ManufacturerId = DalvarelManIDNoah,
                    ManufacturerModuleId = VoiceProNoah4_ModuleID,
                    ButtonDLLPath = VPN4RES,
                    HelpPath = string.Empty,
                    PrintHandler = string.Empty,
                    Show = true
                };

                // Data types this module declares it can create: hearing instrument selection and
                // fitting for each ear use the fitting format, and other fitting uses the
                // other-fit format.
                List<Privevex.Noah.Modules.Registration.DataType> actionMake = new List<Privevex.Noah.Modules.Registration.DataType>
            {

                new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcHISelection_L, DataFmtStd = csNoahFittingDataFormat},
                    new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcHISelection_R, DataFmtStd = csNoahFittingDataFormat},
                    new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcHIFitting_L, DataFmtStd = csNoahFittingDataFormat},
                    new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcHIFitting_R, DataFmtStd = csNoahFittingDataFormat},
                    new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcOtherFitting_L, DataFmtStd = csNoahOtherFitDataFormat},
                    new Privevex.Noah.Modules.Registration.DataType {DataTypeCode = (short)NOAHDataTypeCodes.dtcOtherFitting_R, DataFmtStd = csNoahOtherFitDataFormat}
            };
                RegData.ActionMake = actionMake;

                // A separate list holding the same entries, so the show list starts equal to the
                // make list but adding to or removing from one list does not change the other.
                List<Privevex.Noah.Modules.Registration.DataType> actionShow = new List<Privevex.Noah.Modules.Registration.DataType>(actionMake);
                RegData.ActionShow = actionShow;

                RegData.Protocols = null;
                RegData.UninstallCmd = string.Empty;
                RegData.ModuleAlias = null;
                RegData.IMCServer = string.Empty;

                // The Registration object is disposed as soon as the call returns, even if
                // RegisterModule throws.
                using (var reg = new Privevex.Noah.Modules.Registration())
                {
                    reg.RegisterModule(RegData);
                }

                session.Log("Successfully registered module with Noah!");
            }
            catch (Exception ex)
            {
                var msg = "Exception in RegisterModule: " + ex.Message;
                // Any exception in the block turns the action into Failure after the error is shown.
                rv = ActionResult.Failure;
                // The error is shown before Failure is returned, so the user sees the exception
                // message.
                DisplayMSIError(session, msg);
            }
            finally
            {
                // Null-conditional because the exception may occur before RegData was assigned.
                RegData?.Dispose();
                RegData = null;
            }

            return rv;
        }

        /// <summary>
        /// Remove this module's registration from Noah
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        [CustomAction]
        public static ActionResult UnRegisterModule(Session session)
        {
            // Every exception is only logged and Success is always returned, so a registration
            // problem does not block uninstall.
            try
            {
                //unregister the module when uninstalling the module
                using (var reg = new Privevex.Noah.Modules.Registration())
                {
                    // Identifies the entry by the same manufacturer ID and module ID that
                    // RegisterModule stores.
                    reg.UnRegisterModule(DalvarelManIDNoah, VoiceProNoah4_ModuleID);
                }
            }
            catch (Exception ex)
            {
                var msg = "Exception in UnRegisterModule: " + ex.Message;
                session.Log(msg);
            }

            return ActionResult.Success;
        }

        #region HELPER FUNCTIONS
        /// <summary>
        /// Obtain NOAH version by querying the registry
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        private static Version GetNOAHVersion(Session session)
        {

            string registryKeyPath;

            // do we have a 64 bit OS?
            if (Environment.Is64BitOperatingSystem)
            {
                registryKeyPath = @"SOFTWARE\WOW6432Node\PRIVEVEX\Installationinfo\Noah\v4";
            }
            else
            {
                // Registry key names are not case-sensitive, so the different casing of
                // InstallationInfo in the two paths does not matter.
                registryKeyPath = @"SOFTWARE\PRIVEVEX\InstallationInfo\Noah\v4";
            }

            string noahVersion = null;
            // Read registry for Noah 4 information
            using (var reg = Registry.LocalMachine.OpenSubKey(registryKeyPath))
            {
                // A missing key leaves noahVersion null, which leads to the unknown version.
                if (reg != null)
                {
                    var key = reg.GetValue("Installed");
                    // Only a DWORD-style value boxed as int and not zero counts as installed; a
                    // string value or 0 leaves the version unread.
                    if (key != null && key is int && (int)key != 0)
                    {   // Noah 4 is installed
                        // The null-conditional ToString yields null when the Version value is
                        // absent, which also leads to the unknown version.
                        noahVersion = reg.GetValue("Version")?.ToString();
                    }
                }
            }

            // some version string
            if (string.IsNullOrEmpty(noahVersion))
                return new Version(UnknownVersion);
            else
                return new Version(noahVersion);
        }

        /// <summary>
        /// Show an error in the MSI
        /// </summary>
        /// <param name="session"></param>
        /// <param name="msg"></param>
        private static void DisplayMSIError(Session session, string msg)
        {
            // A record with field 0 only; Windows Installer uses field 0 as the message text.
            var fieldValues = new Record(0);
            fieldValues.SetString(0, msg);
            // The Error message type shows an error dialog when the install has a user interface
            // and is logged in every case.
            session.Message(InstallMessage.Error, fieldValues);
        }

        /// <summary>
        /// Show a warning in the MSI
        /// </summary>
        /// <param name="session"></param>
        /// <param name="msg"></param>
        private static void DisplayMSIWarning(Session session, string msg)
        {
            // Same as DisplayMSIError, but it sends the Warning message type.
            var fieldValues = new Record(0);
            fieldValues.SetString(0, msg);
            session.Message(InstallMessage.Warning, fieldValues);
        }

        #endregion
    }
}

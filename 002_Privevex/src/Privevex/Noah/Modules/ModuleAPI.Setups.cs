using System;
using System.Reflection;

using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// Reponsible for Accessing APIs
    /// </summary>
    public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
    {
        #region Public API


        /// <summary>
        /// Returns PatientID(s) by Patient Info
        /// Can be used to search all Patients with the specified First and Last Name
        /// Example GetPatientIDsByInfo(@"LastName|Patient*|FirstName|New*")
        /// will return all Patients that have a First Name starting in "New" and a Last name starting in Patient
        /// </summary>
        /// <param name="patientInfo">Patient Info</param>
        /// <param name="patientIds">Patient ID(s)</param>
        public void GetPatientIDsByInfo(string patientInfo, out int[] patientIds)
        {
            if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientIDsByInfo() => patientInfo: {0}", MethodBase.GetCurrentMethod().Name);

            try
            {
                // Every public call checks initialisation first, so an uninitialised API fails
                // here before any host call.
                this.ThrowIfNotInitialized();
                // The manufacturer is passed as its integer value. The search text goes to the
                // host unchanged, so its pattern format is whatever the host accepts.
                ClientCore.GetPatientFromIdentification(this.InstanceId, patientInfo, this.Manufacturer.ModuleTypeId, out patientIds);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // A bare throw keeps the original stack trace for the caller after the error is
                // logged.
                throw;
            }
            finally
            {
                // The exit message is written from finally, so it is logged on both normal return
                // and exception.
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientIDsByInfo() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Copies each field into a new object, one for one and in the same order. A null input
        /// gives null and an empty input gives an empty array.
        /// </summary>
        private NoahDataObjects.PatientSetup[] Convert(Privevex.Noah.ClientIF.PatientSetup[] patientSetups)
        {
            if (patientSetups == null) return null;

            NoahDataObjects.PatientSetup[] patientSetupNoah = new NoahDataObjects.PatientSetup[patientSetups.Length];

            for (int i = 0; i < patientSetups.Length; i++)
            {
                NoahDataObjects.PatientSetup patientSetup = new NoahDataObjects.PatientSetup();
                patientSetup.ID = patientSetups[i].ID;
                patientSetup.CreateDate = patientSetups[i].CreateDate;
                patientSetup.PatientId = patientSetups[i].PatientId;
                patientSetup.ModuleId = patientSetups[i].ModuleId;
                patientSetup.Setup = patientSetups[i].Setup;
                patientSetupNoah[i] = patientSetup;
            }
            return patientSetupNoah;
        }

        /// <summary>
        /// Returns setup data for the current Patient
        /// <see cref="NoahDataObjects.PatientSetup"/>
        /// </summary>
        /// <returns>setup Data <see cref="System.Array"/></returns>
        [Obsolete]
        public NoahDataObjects.PatientSetup[] GetPatientsSetup()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetup()", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();
                // This obsolete variant differs from GetPatientsSetupEx only in passing true as
                // the last argument and in the result type it converts to.
                Privevex.Noah.ClientIF.PatientSetup[] setupData = (Privevex.Noah.ClientIF.PatientSetup[])ClientCore.GetPatientsSetup(this.InstanceId, this.CurrentPatient.Id, connectedModuleId, true);
                return Convert(setupData);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetup() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns setup data according to current manufacturer ID
        /// <see cref="NoahDataObjects.PatientSetup"/>
        /// </summary>
        /// <returns>setup Data <see cref="System.Array"/></returns>
        [Obsolete]
        public NoahDataObjects.PatientSetup[] GetPatientSetupForCompanyModules()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetupForCompanyModules()", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();
                // No patient is passed here; Noah answers for its current patient.
                // The last argument is true, as in the other obsolete variant.
                Privevex.Noah.ClientIF.PatientSetup[] setupData = (Privevex.Noah.ClientIF.PatientSetup[])ClientCore.GetPatientSetupForCompanyModules(this.InstanceId, connectedModuleId, true);
                return Convert(setupData);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetupForCompanyModules() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Same field copy as Convert, but into the newer PatientSetup type. Null stays null.
        /// </summary>
        private PatientSetup[] ConvertEx(Privevex.Noah.ClientIF.PatientSetup[] patientSetups)
        {
            if (patientSetups == null) return null;

            PatientSetup[] patientSetupNoah = new PatientSetup[patientSetups.Length];

            for (int i = 0; i < patientSetups.Length; i++)
            {
                PatientSetup patientSetup = new PatientSetup();
                patientSetup.ID = patientSetups[i].ID;
                patientSetup.CreateDate = patientSetups[i].CreateDate;
                patientSetup.PatientId = patientSetups[i].PatientId;
                patientSetup.ModuleId = patientSetups[i].ModuleId;
                patientSetup.Setup = patientSetups[i].Setup;
                patientSetupNoah[i] = patientSetup;
            }
            return patientSetupNoah;
        }


        /// <summary>
        /// Returns setup data for the current Patient
        /// <see cref="PatientSetup"/>
        /// </summary>
        /// <returns>setup Data <see cref="System.Array"/></returns>
        public PatientSetup[] GetPatientsSetupEx()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetup()", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();
                // Same call as GetPatientsSetup but with false as the last argument. The result is
                // converted to the newer PatientSetup type.
                Privevex.Noah.ClientIF.PatientSetup[] patientSetups = (Privevex.Noah.ClientIF.PatientSetup[])ClientCore.GetPatientsSetup(this.InstanceId, this.CurrentPatient.Id, connectedModuleId, false);
                return ConvertEx(patientSetups);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetup() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns setup data according to current manufacturer ID
        /// <see cref="PatientSetup"/>
        /// </summary>
        /// <returns>setup Data <see cref="System.Array"/></returns>
        public PatientSetup[] GetPatientSetupForCompanyModulesEx()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetupForCompanyModules()", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();
                // Same call as GetPatientSetupForCompanyModules but with false as the last
                // argument.
                Privevex.Noah.ClientIF.PatientSetup[] patientSetups = (Privevex.Noah.ClientIF.PatientSetup[])ClientCore.GetPatientSetupForCompanyModules(this.InstanceId, connectedModuleId, false);
                return ConvertEx(patientSetups);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetPatientSetupForCompanyModules() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// IsNoahAlive
        /// <para>Get Information if noah Client is alive</para>
        /// </summary>
        /// <returns>true in case noah is running</returns>
        public bool IsNoahAlive()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("IsNoahAlive()", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();

                // Initialisation is checked before asking the host, so this call throws rather
                // than returning false when the API is not initialised.
                return ClientCore.IsNoahAlive(this.InstanceId);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("IsNoahAlive() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Get the setup keys of the specified Manufacturer ID
        /// </summary>
        /// <param name="ManufacturerID">Manufacturer ID</param>
        /// <returns>string[] </returns>
        public string[] GetManufacturerSetupKeys(int ManufacturerID)
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetManufacturerSetupKeys({0})", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();

                // The host result is cast to a string array, so a result of another type throws
                // InvalidCastException.
                return (string[])ClientCore.GetManufacturerSetupKeys(this.InstanceId, ManufacturerID);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                logger.Error("GetManufacturerSetupKeys() : error => ", ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetManufacturerSetupKeys() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Converts host setups to module-side objects, one for one and in the same order. A null
        /// input gives null rather than an empty array.
        /// </summary>
        private ManufacturerSetup[] Convert(IManufacturerSetup[] manufacturerSetups)
        {
            if (manufacturerSetups == null) return null;

            ManufacturerSetup[] manufacturerSetupNoah = new ManufacturerSetup[manufacturerSetups.Length];
            
            for (int i = 0; i < manufacturerSetups.Length; i++)
            {
                // Key and Setup are cast from the host values, so an element whose Key is not a
                // string or whose Setup is not a byte array throws InvalidCastException.
                manufacturerSetupNoah[i] =new ManufacturerSetup(manufacturerSetups[i].ManufacturerID, (string) manufacturerSetups[i].Key, (Byte[]) manufacturerSetups[i].Setup);
            }
            return manufacturerSetupNoah;
        }

        /// <summary>
        /// Returns Setup according to Keys for the Specified Manufacturer ID
        /// </summary>
        /// <param name="ManufacturerID">Manufacturer ID</param>
        /// <param name="Keys">Keys of the specified Setup</param>
        /// <returns></returns>
        public ManufacturerSetup[] GetManufacturerSetup(int ManufacturerID, string[] Keys)
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetManufacturerSetup({0})", MethodBase.GetCurrentMethod().Name);
                this.ThrowIfNotInitialized();
                
                // The host result is cast to the interface array, so a result of another array
                // type throws here and is logged below.
                IManufacturerSetup[] manufacturerSetups = (IManufacturerSetup[])ClientCore.GetManufacturerSetup(this.InstanceId, ManufacturerID, Keys);

                return Convert(manufacturerSetups);
            }
            catch (Exception ex)
            {
                logger.Error("GetManufacturerSetup() : error => ", ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("GetManufacturerSetup() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Converts module-side setups into host objects, one for one and in the same order. A null
        /// input gives null.
        /// </summary>
        private IManufacturerSetup[] Convert(ManufacturerSetup[] manufacturerSetups)
        {
            if (manufacturerSetups == null) return null;

            IManufacturerSetup[] manufacturerSetupNoah = new IManufacturerSetup[manufacturerSetups.Length];

            // Each item is created by the host through ClientCore rather than constructed here, so
            // this conversion needs an initialised ClientCore and InstanceId.
            for (int i = 0; i < manufacturerSetupNoah.Length; i++)
            {
                manufacturerSetupNoah[i] = (IManufacturerSetup) ClientCore.CreateManufacturerSetup(this.InstanceId, manufacturerSetups[i].ManufacturerID, manufacturerSetups[i].Key, manufacturerSetups[i].Data);
            }

            return manufacturerSetupNoah;
        }

        /// <summary>
        /// Stores the specified Manufacturer Specific Settings e.g. FTP Settings for PACS
        /// <param name="SetupData"> is an Array of <see cref="ManufacturerSetup"/> to be sored.
        /// Use GetManufacturerSetup() method as reference</param>
        /// </summary>
        public void PutManufacturerSetup(ManufacturerSetup[] SetupData)
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("PutManufacturerSetup()", MethodBase.GetCurrentMethod().Name);

                // A null array returns before ThrowIfNotInitialized, so it does nothing even when the API is
                // not initialised. An empty array still goes through the checks and is passed on
                // to the host.
                if (SetupData == null) return;

                this.ThrowIfNotInitialized();
                // The limit must be known before the loop below. A lifted comparison against a
                // null limit evaluates to false, so without this check every record would pass the
                // size test.
                if (noahProperties.MaxManufacturerBlobSize == null)
                {
                    logger.DebugFormat("PutManufacturerSetup() => MaxManufacturerBlobSize is null");
                    throw new Exception("MaxManufacturerBlobSize parameter is not defined");
                }

                for (int i = 0; i < SetupData.Length; i++)
                {
                    // Every record is checked before anything is sent, so one oversized record
                    // means none of the array is stored. Example: with a limit of 1024, a Setup of
                    // 1025 bytes throws ArgumentException, while one of exactly 1024 bytes passes.
                    if (SetupData[i].Data.Length > noahProperties.MaxManufacturerBlobSize)
                    {
                        logger.DebugFormat("PutManufacturerSetup() : data records length {0} exceeding 'MaxManufacturerBlobSize' {1} for Index {2}", SetupData[i].Data.Length, noahProperties.MaxManufacturerBlobSize, i);
                        throw new System.ArgumentException("data records length exceeding 'MaxManufacturerBlobSize'");
                    }
                }

                // Convert builds the host-side objects through ClientCore, so it must run after
                // ThrowIfNotInitialized and after the size checks.
                ClientCore.PutManufacturerSetup(this.InstanceId, Convert(SetupData));
            }
            catch (Exception ex)
            {
                logger.Error("PutManufacturerSetup : ", ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("PutManufacturerSetup() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("Dispose()", MethodBase.GetCurrentMethod().Name);

                // The COM server is ended before this object is disconnected. Errors are logged
                // and rethrown, so Dispose itself can throw.
                this.Dispose(true);
                System.Runtime.Remoting.RemotingServices.Disconnect(this);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled) logger.DebugFormat("Dispose() => Exit", MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion
    }
}

/*
 * Wraps one lazily opened Noah client connection in a disposable object that registers and
 * unregisters modules and action converters. Each public operation first calls EnsureConnected,
 * which connects on first use and stores the client and the user id that every later client call
 * is made with. RegisterModule turns the nested DataType, Protocol and ModuleAlias objects into
 * client-side descriptor objects and then makes a single RegisterModule4 call. The registration,
 * unregistration and connection methods and Dispose() log entry and exit at debug level, and log
 * then rethrow any exception. Dispose disconnects only while a client exists and clears the
 * connection fields, so a later operation would connect again.
 */
namespace Privevex.Noah.Modules
{
    using LinqUtilities;
    using Privevex.Noah.ClientIF;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Reflection;

    /// <summary>
    /// A non-null client marks the instance as connected. EnsureConnected sets client,
    /// clientConnect and userId together, and DisconnectClient clears client and clientConnect
    /// together.
    /// </summary>
    public class Registration : IDisposable
    {
        /// <summary>
        /// Assigned once in the static constructor, so it is ready before any instance method logs.
        /// </summary>
        private static readonly ILog Log;
        /// <summary>
        /// Null until the first EnsureConnected succeeds, and null again after DisconnectClient.
        /// EnsureConnected and Dispose(bool) both test it to decide whether to connect or
        /// disconnect.
        /// </summary>
        private INoahClient client;
        /// <summary>
        /// Kept alongside client because disconnecting goes through this object, not through
        /// client.
        /// </summary>
        private NoahClientConnect clientConnect;
        /// <summary>
        /// Filled by the out argument of Connect. It is the first argument of every client call and
        /// of Disconnect.
        /// </summary>
        private int userId;

        /// <summary>
        /// Registers a converter for dataType from fromDataFmt to toDataFmt at the given path,
        /// always tagged NOAH_EXTERN, and returns the client's boolean result unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterActionConverter(string path, short dataType, short fromDataFmt, short toDataFmt, bool validateFlag)
        {
            // Assigned only on the normal path. Because the catch always rethrows, the return
            // below is reached only after the client call has succeeded.
            bool result;
            try
            {
                // The IsDebugEnabled checks skip building the format arguments, including the
                // reflection lookup of the method name, when debug logging is off.
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                // Must come before the client call, since client and userId are unset until this
                // has connected.
                this.EnsureConnected();
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Registering Converter for {0} - path {1}, datatype {2}, in Fmt {3}, out Fmt {4}, validate {5}", new object[] { this.userId, path, dataType, fromDataFmt, toDataFmt, validateFlag });
                }

                result = this.client.RegisterActionConverter(this.userId, NoahVersionType.NOAH_EXTERN, path, dataType, fromDataFmt, toDataFmt, validateFlag);
                if (Log.IsDebugEnabled)
                {
                    // A false result is only logged at debug level and returned; it is not turned
                    // into an exception.
                    Log.DebugFormat("RegisterActionConverter resulted in [{0}]", result);
                }
            }
            catch (Exception exception)
            {
                // A bare throw keeps the original stack trace for the caller. An exception raised
                // inside EnsureConnected is logged twice, once there and once here.
                Log.Error(exception);
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the done message also appears after an
                // exception.
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the client descriptor lists from regData and registers the module with one
        /// RegisterModule4 call, returning its result. A null regData fails at the first property
        /// read and is logged and rethrown like any other exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterModule(RegistrationData regData)
        {
            bool registered;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                this.EnsureConnected();
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Registering Module for {0} - Manu {1}, Module {2}, Name {3}, Version {4}, Category {5}, Path {6}, DLL {7}, Help {8}, Print {9}, Show {10}, IMCServer {11}, UninstallCmd {12}",
                        new object[] { 
                            this.userId, regData.ManufacturerId, regData.ManufacturerModuleId, regData.ModuleName, regData.Version, regData.ModuleCategory, regData.ExePath, regData.ButtonDLLPath, regData.HelpPath, regData.PrintHandler, regData.Show, regData.IMCServer, regData.UninstallCmd
                         });
                }
                // Each list stays null when IsNullOrEmpty is true for its source. In that case
                // RegisterModule4 receives null, not an empty list, for that section.
                List<IDataDescr> actionMake = null;
                List<IDataDescr> actionShow = null;
                List<IManufacModulIds> moduleAlias = null;
                List<IProtocol> protocols = null;
                if (!EnumerableExtensions.IsNullOrEmpty(regData.ActionMake))
                {
                    actionMake = new List<IDataDescr>();
                    foreach (DataType makeType in regData.ActionMake)
                    {
                        // Descriptors are created through the connected client with this userId,
                        // which is why EnsureConnected must run before this loop.
                        actionMake.Add(this.client.IDataDescrCreate(this.userId, makeType.DataTypeCode, makeType.DataFmtStd));
                    }
                }

                if (!EnumerableExtensions.IsNullOrEmpty(regData.ActionShow))
                {
                    actionShow = new List<IDataDescr>();
                    foreach (DataType showType in regData.ActionShow)
                    {
                        actionShow.Add(this.client.IDataDescrCreate(this.userId, showType.DataTypeCode, showType.DataFmtStd));
                    }
                }

                if (!EnumerableExtensions.IsNullOrEmpty(regData.ModuleAlias))
                {
                    moduleAlias = new List<IManufacModulIds>();
                    foreach (ModuleAlias alias in regData.ModuleAlias)
                    {
                        // Alias ids are short here, while UnRegisterModule takes int ids.
                        moduleAlias.Add(this.client.IManufacModulIdsCreate(this.userId, alias.ManufacturerId, alias.ModuleId));
                    }
                }

                if (!EnumerableExtensions.IsNullOrEmpty(regData.Protocols))
                {
                    protocols = new List<IProtocol>();
                    foreach (Protocol protocol in regData.Protocols)
                    {
                        // A protocol whose DataTypes is null or empty is skipped entirely rather
                        // than registered without types. For example, two protocols where only the
                        // second has data types yield a list holding one IProtocol. If every
                        // protocol is skipped, protocols is an empty list, not null.
                        if (!EnumerableExtensions.IsNullOrEmpty(protocol.DataTypes))
                        {
                            List<DataType> dataTypes = protocol.DataTypes;
                            List<IDataDescr> protocolDataDescrs = new List<IDataDescr>();
                            foreach (DataType protocolType in dataTypes)
                            {
                                protocolDataDescrs.Add(this.client.IDataDescrCreate(this.userId, protocolType.DataTypeCode, protocolType.DataFmtStd));
                            }

                            // Each protocol gets its own descriptor list, in the order of its
                            // DataTypes.
                            protocols.Add(this.client.IProtocolCreate(this.userId, protocol.Code, protocolDataDescrs));
                        }
                    }
                }

                // The list arguments go actionMake, actionShow, protocols, then moduleAlias, which
                // is not the order they were built in. Keep them matched to the client's parameter
                // order when editing.
                registered = this.client.RegisterModule4(this.userId, regData.ManufacturerId, regData.ManufacturerModuleId, regData.ModuleName, regData.Version, regData.ModuleCategory, regData.ExePath, regData.ButtonDLLPath, regData.HelpPath, regData.PrintHandler, regData.Show, actionMake, actionShow, protocols, moduleAlias, regData.IMCServer, regData.UninstallCmd);
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("RegisterModule resulted in [{0}]", registered);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }

            return registered;
        }

        /// <summary>
        /// Connects on first use and does nothing while client is set. Repeated calls from the
        /// public methods therefore share one connection and one user id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnsureConnected()
        {
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                if (this.client == null)
                {
                    // If Connect throws, clientConnect keeps this new object but client stays
                    // null, so the next call creates another NoahClientConnect and tries again.
                    this.clientConnect = new NoahClientConnect();
                    // Connects as a management application, writing userId directly into the field
                    // through the out parameter.
                    this.client = this.clientConnect.Connect(null, NoahAppType.NOAH_MANAGEMENT, out this.userId);
                    if (Log.IsDebugEnabled)
                    {
                        Log.DebugFormat("Connected User {0}", this.userId);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Disconnects the stored user id and clears both connection fields, so Dispose(bool) and
        /// EnsureConnected then see the instance as disconnected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisconnectClient()
        {
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Disconnecting User {0}", this.userId);
                }

                // Relies on clientConnect being set. That holds whenever client is non-null, which
                // is the condition Dispose(bool) checks before calling this.
                this.clientConnect.Disconnect(this.userId);
                // Cleared only after Disconnect returns. If Disconnect throws, both fields keep
                // their values and a later Dispose tries again.
                this.client = null;
                this.clientConnect = null;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Removes a converter registration matched by data type, both formats and validateFlag.
        /// Unlike registration, it takes no path and passes no version type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnRegisterActionConverter(short dataType, short fromDataFmt, short toDataFmt, bool validateFlag)
        {
            bool result;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                this.EnsureConnected();
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Unregistering Converter for {0} - datatype {1}, in Fmt {2}, out Fmt {3}, validate {4}", new object[] { this.userId, dataType, fromDataFmt, toDataFmt, validateFlag });
                }

                result = this.client.UnregisterActionConverter(this.userId, dataType, fromDataFmt, toDataFmt, validateFlag);
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("UnregisterActionConverter resulted in [{0}]", result);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the module identified by manufacturer id and module id for the connected user,
        /// returning the client's result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnRegisterModule(int manufacturerId, int manufacturerModuleId)
        {
            bool unregistered;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                this.EnsureConnected();
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Unregistering Module for User {0}, Manufacturer {1}, ManufacturerModuleId {2}", this.userId, manufacturerId, manufacturerModuleId);
                }

                unregistered = this.client.UnregisterModule(this.userId, manufacturerId, manufacturerModuleId);
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("UnregisterModule resulted in [{0}]", unregistered);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }

            return unregistered;
        }

        /// <summary>
        /// Disconnects through Dispose(true) and then suppresses finalization.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Version 2.0.0 Method {0} called ...", MethodBase.GetCurrentMethod().Name);
                }

                this.Dispose(true);
                // Not reached if disconnecting throws, since the exception is logged and rethrown
                // first.
                GC.SuppressFinalize(this);
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.DebugFormat("Noah Management API Method {0} done.", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Disconnects only when disposing is true and a client exists. A second Dispose, or a
        /// Dispose before any operation connected, makes no client call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (this.client != null))
            {
                this.DisconnectClient();
            }
        }

        /// <summary>
        /// Names the logger after the type that declares this constructor, Registration, found by
        /// reflection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Registration()
        {
            Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Pairs a data type code with a standard data format. RegisterModule turns each instance
        /// into an IDataDescr through IDataDescrCreate, for ActionMake, ActionShow and protocol
        /// entries alike.
        /// </summary>
        public class DataType
        {
            private short dataTypeCode;
            private short dataFmtStd;

            /// <summary>
            /// A plain stored value with no validation, so any short, including zero or a negative
            /// number, reaches the client unchanged.
            /// </summary>
            public short DataTypeCode
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.dataTypeCode;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.dataTypeCode = value;
                }
            }

            public short DataFmtStd
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.dataFmtStd;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.dataFmtStd = value;
                }
            }
        }

        /// <summary>
        /// Groups a protocol code with its data types. RegisterModule registers it only when
        /// DataTypes is non-empty.
        /// </summary>
        public class Protocol
        {
            /// <summary>
            /// May be null; RegisterModule treats null the same as an empty list and skips the
            /// protocol.
            /// </summary>
            private List<Registration.DataType> dataTypes;
            private short code;

            public List<Registration.DataType> DataTypes
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.dataTypes;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.dataTypes = value;
                }
            }

            /// <summary>
            /// Passed unchanged as the code argument of IProtocolCreate.
            /// </summary>
            public short Code
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.code;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.code = value;
                }
            }
        }

        /// <summary>
        /// A manufacturer id and module id pair that RegisterModule converts through
        /// IManufacModulIdsCreate into the moduleAlias list.
        /// </summary>
        public class ModuleAlias
        {
            private short manufacturerId;
            private short moduleId;

            public short ManufacturerId
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.manufacturerId;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.manufacturerId = value;
                }
            }

            public short ModuleId
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.moduleId;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.moduleId = value;
                }
            }
        }
    }
}

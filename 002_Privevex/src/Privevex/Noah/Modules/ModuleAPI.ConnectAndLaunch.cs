/*
 * Connects this module to the NOAH client under a shared lock, then fills the launch information
 * with the returned launch data and with the action and unbound action that match stored ids. The
 * initialized flag is set only after a successful connect, and once set it makes any further
 * connect attempt throw. The close-and-launch methods call Disconnect on this instance and then
 * start another module through the static LaunchModule. LaunchModule either hands the launch to
 * LaunchWebModule or runs the module's ClassId as a process with a built command line. Most public
 * members log start and end at debug level and log any exception as fatal before rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading;
using Privevex.Noah.ClientIF;
using System.Diagnostics;

namespace Privevex.Noah.Modules
{
    public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Returns the launch data that NoahClient.ConnectModule fills by reference, or throws if
        /// the client returns any code other than OK.
        /// </summary>
        private object ConnectModule(int moduleId, ICallbackHandler callback, bool connectAsPrintHandler)
        {
            object launchData = null;

            // Once a connect has succeeded, every later call throws here, before the lock is
            // taken.
            if (initialized)
                throw new InvalidOperationException("NOAH client-mode API can not perform this action because NOAH is running in embedded mode for modules.");

            // lockTaken lets the finally block exit the monitor only when Monitor.Enter really
            // acquired it, even if an exception is thrown during Enter.
            bool lockTaken = false;
            object syncRoot = null;

            try
            {
                // The lock object is kept in a local so the finally block exits the same object
                // that was entered.
                syncRoot = Connection.ModuleSyncRoot;
                Monitor.Enter(syncRoot, ref lockTaken);

                // The callback is registered before the client call, so it is already in place
                // when the connection is made.
                RegisterCallback(moduleId, callback);

                // Passes this connection's own ModuleId together with the target moduleId;
                // launchData and the moduleHandle field are both filled by reference.
                NCRCode result = Connection.NoahClient.ConnectModule(Connection.ModuleId, moduleId, connectAsPrintHandler, ref launchData, ref moduleHandle);

                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[ConnectModule] result = {0}", result);

                // On any non-OK code the error event is raised and the method throws before
                // initialized is set, so the flag stays false and a later connect is not blocked
                // by the check above.
                if (result != NCRCode.OK)
                {
                    Connection.RaiseErrorEvent(null, null);
                    throw new InvalidOperationException("An error occurred while connecting to the module: " + result);
                }

                // The tracker reload and SetModuleId run only after a successful connect, still
                // inside the lock.
                initialized = true;
                unboundActionTracker.Reload();
                SetModuleId(moduleId);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncRoot);
            }

            return launchData;
        }

        #region 通過型ヘルパー

        /// <summary>
        /// Static, so it reads the shared ModuleProcessHolder instance and does not depend on this
        /// object being connected.
        /// </summary>
        public static NoahProperties GetNoahProperties()
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                return ModuleProcessHolder.GetInstance().NoahProperties;
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                // A bare throw rethrows the same exception with its original stack trace after the
                // fatal log.
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Linear search over every action of every session of the current patient; returns null
        /// when there is no patient, the Sessions collection is null or no id matches.
        /// </summary>
        private Action FindActionById(int actionId)
        {

            if (CurrentPatient != null)
            {
                Sessions sessions = CurrentPatient.Sessions;

                if (sessions == null)
                    return null;

                // Sessions are scanned in collection order and the first action whose Id matches
                // is returned, so a duplicate id later on is never reached.
                foreach (Session session in sessions)
                {

                    Actions actions = session.Actions;
                    // A session with a null Actions collection is skipped rather than ending the
                    // search.
                    if (actions != null)
                    {
                        foreach (Action action in actions)
                        {
                            if (action.Id == actionId)
                            {
                                return action;
                            }
                        }
                    }
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null id, or no current patient, gives null without walking the sessions.
        /// </summary>
        private Action FindAction(int? actionId)
        {
            return actionId != null && CurrentPatient != null
                   ? this.FindActionById(actionId.Value)
                   : null;
        }

        private UnboundAction FindUnboundAction(int? actionId)
        {

            // A null id, or no current patient, gives null without reading
            // UnboundActionCollection; so does an id the collection does not hold.
            return actionId != null && CurrentPatient != null
                   ? UnboundActionCollection.FirstOrDefault(unboundAction => unboundAction.Id == actionId)
                   : null;
        }



        #endregion

        #region ModuleAPIメソッド

        /// <summary>
        /// [指定した記録アプリケーションと接続を確立します。]
        /// </summary>
        /// <param name="moduleId">モジュールID</param>
        /// <param name="callback">コールバックハンドラー</param>
        public void Connect(int moduleId, ICallbackHandler callback)
        {
            // Connects as an ordinary module, not as a print handler.
            Connect(moduleId, callback, false);
        }

        /// <summary>
        /// [指定した記録アプリケーションと接続を確立します。]
        /// </summary>
        /// <param name="moduleId">モジュールID</param>
        /// <param name="callback">コールバックハンドラー</param>
        /// <param name="ConnectAsPrintHandler">印刷ハンドルとして接続するか</param>
        public void Connect(int moduleId, ICallbackHandler callback, bool ConnectAsPrintHandler)
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                // The null check runs before ConnectModule, so a null callback takes no lock and
                // registers nothing.
                if (callback == null) throw new ArgumentNullException("callback", "Callback handler can not be null.");

                object launchData = ConnectModule(moduleId, callback, ConnectAsPrintHandler);

                // Stores the connected module's id and class id in the AppDomain under fixed keys,
                // where other code in the same domain can read them with GetData.
                AppDomain.CurrentDomain.SetData("CurrentWorkingModuleId", Connection.ModuleId);
                AppDomain.CurrentDomain.SetData("CurrentWorkingModuleName", Connection.ClassId);
                launchInfo.Data = launchData;
                // The stored actionId and unboundActionId are resolved independently; either one
                // can give null while the other finds a match.
                launchInfo.Action = FindAction(actionId);
                launchInfo.UnboundAction = FindUnboundAction(unboundActionId);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// [アプリケーション起動情報を取得します。]
        /// </summary>
        /// <returns>アプリケーション起動情報</returns>
        public LaunchInfo GetLaunchInfo()
        {
            // Returns the same launchInfo object each time; its fields are filled only by Connect.
            return launchInfo;
        }

        /// <summary>
        /// [記録アプリケーションとの接続を切断します。アプリケーションの終了時に必ずコールします。]
        /// </summary>
        public void Disconnect()
        {
            Dispose();
        }


        /// <summary>
        /// [現在接続している記録アプリケーションとの接続を切断し、指定した特定のアクションを実行中状態にする他のアプリケーションを起動します。]
        /// </summary>
        /// <param name="module">起動するモジュール</param>
        /// <param name="action">実行中状態にするアクション</param>
        public void CloseAndLaunchWithAction(Module module,  Action action)
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                // ThrowIfNotInitialized runs before Disconnect, so if it throws, Disconnect and
                // the launch are not reached.
                ThrowIfNotInitialized();
                Disconnect();
                // An id of 0 is treated like a null action; for example an action with Id 0
                // launches the module with no action id on its command line.
                LaunchModule(action == null || action.Id == 0
                      ? (int?)null
                      : action.Id, "action", module);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// [期間を指定し、ユーザーが実施した可能性のある全ての単独行為を返却します。]
        /// </summary>
        /// <param name="startDate">検索開始日</param>
        /// <param name="endDate">検索終了日</param>
        /// <returns>単独行為結果情報</returns>
        public ReadOnlyCollection<UnboundAction> UnboundActions(DateTime startDate, DateTime endDate)
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                ThrowIfNotInitialized();
                // Both bounds are inclusive and compare the full DateTime, so an endDate at
                // midnight leaves out actions created later that same day; a startDate after
                // endDate gives an empty result.
                IEnumerable<UnboundAction> inRange = unboundActionTracker.Actions
                                         .Where(unboundAction => unboundAction.CreateDate >= startDate && unboundAction.CreateDate <= endDate);

                // The matches are copied into a new list, so the returned read-only collection
                // holds only the actions that were in range when the filter ran.
                List<UnboundAction> result = new List<UnboundAction>();
                foreach (UnboundAction unboundAction in inRange)
                    result.Add(unboundAction);
                return result.AsReadOnly();
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// [ユーザーが実施した可能性のある全ての単独行為を返却します。UnboundActionsメソッドと違い、期間の指定はありません。]
        /// </summary>
        public UnboundActions UnboundActionCollection
            {
                get
                {
                    try
                    {
                        if (logger.IsDebugEnabled)
                            logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                        ThrowIfNotInitialized();
                        // Returns the tracker's whole collection without any date filter.
                        return unboundActionTracker.Actions;
                    }
                    catch (Exception ex)
                    {
                        logger.Fatal(ex);
                        throw;
                    }
                    finally
                    {
                        if (logger.IsDebugEnabled)
                            logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
                    }

                }
            }

        /// <summary>
        /// [現在接続している記録アプリケーションとの接続を切断し、指定した単独行為を実施した記録アプリケーションを起動します。]
        /// </summary>
        /// <param name="module">起動する記録アプリケーション</param>
        /// <param name="unboundAction">実施する単独行為</param>
        public void CloseAndLaunchWithUnboundAction(Module module, UnboundAction unboundAction)
        {
            try
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] start.", MethodBase.GetCurrentMethod().Name);

                ThrowIfNotInitialized();
                Disconnect();
                // As with actions, a null unbound action or one with Id 0 launches the module
                // without an unbound action id.
                LaunchModule(unboundAction == null || unboundAction.Id == 0
                      ? (int?)null
                      : unboundAction.Id, "unboundAction", module);
            }
            catch (Exception ex)
            {
                logger.Fatal(ex);
                throw;
            }
            finally
            {
                if (logger.IsDebugEnabled)
                    logger.DebugFormat("[{0}()] end.", MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        /// <summary>
        /// [指定したモジュールを、アクションまたは単独行為を指定して起動します。]
        /// </summary>
        /// <param name="actionId">アクションID、または単独行為ID</param>
        /// <param name="actionKind">"action" または "unboundAction"</param>
        /// <param name="target">起動するモジュール</param>
        private static void LaunchModule(int? actionId, object actionKind, object target)
        {
            // target must be a Module; any other object makes this cast throw
            // InvalidCastException.
            switch (((Module)target).VerType)
            {
                // Web and WebSocket modules take the same path through LaunchWebModule.
                case NoahVersionType.Web:
                    LaunchWebModule(actionId, actionKind, target);
                    break;
                case NoahVersionType.WebSocket:
                    LaunchWebModule(actionId, actionKind, target);
                    break;
                case NoahVersionType.WindowsClient:
                    Module module = (Module)target;
                    PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI commandLine;
                    // The action id goes in the second constructor argument and the unbound action
                    // id in the third; a null id leaves every argument after the module id null.
                    if ("action" == (string)actionKind)
                        commandLine = actionId != null
                                ? new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, actionId, null, null, null, null)
                                : new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, null, null, null, null, null);
                    else if ("unboundAction" == (string)actionKind)
                        commandLine = actionId != null
                                ? new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, null, actionId, null, null, null)
                                : new PRIVEVEX.Noah.CommonUtil.CmdLineModuleAPI(module.ModuleId, null, null, null, null, null);
                    else
                        commandLine = null;

                    // Reached only when actionKind is neither "action" nor "unboundAction".
                    if (commandLine == null)
                        throw new InvalidOperationException("Invalid operation by branching.");

                    var process = new Process();

                    // With UseShellExecute false, FileName (the module's ClassId) is started
                    // directly as an executable rather than through a shell file association.
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = module.ClassId;
                    process.StartInfo.Arguments = PRIVEVEX.Noah.CommonUtil.Util.MakeCmdLineModuleAPI(commandLine);
                    if (logger.IsDebugEnabled)
                        logger.DebugFormat("[Execute:\"{0}\"].", process.StartInfo.Arguments);

                    // Start returns false when no new process is started; the result is only
                    // logged, and the launch is not checked further. Disposing only releases the
                    // process handle; the started module runs on.
                    var started = process.Start();
                    if (logger.IsDebugEnabled)
                        logger.DebugFormat("[Executed] {0}", started);
                    process.Dispose();
                    break;
                default:
                    // Any VerType other than Web, WebSocket and WindowsClient ends here and
                    // throws.
                    throw new InvalidOperationException("NOAH kernel has abitmread from the branching.");
            }
        }
    }
}

/*
 * Manages one connection to the NOAH client interface for a module. Load records the module id and
 * callbacks and, while not connected, Initialize connects through NoahClientConnect and binds the
 * nested NoahEventReceiver's OnNoahEvent as the event delegate. Each incoming event is handed to
 * the ModuleProcessHolder instance, serialised on a static lock and forwarded to its
 * EventCallback. Feature switch and property values are read lazily from the connected client and
 * cached until the next connection or shutdown. Dispose runs Shutdown, which drops the client and
 * cached properties, disconnects, and resets the connected and loaded flags so a later Load
 * reconnects.
 */
using System;
using System.Reflection;
using System.Timers;

using log4net;

using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    /// <summary>
    ///    初期化、終了処理で使用するプロセスを実装する
    /// </summary>
    internal partial class ModuleNoahClientProcess : IDisposable
    {
        /// <summary>
        /// Mediator wrapping the handler passed to Load; Initialize hands it to Connect, so Load
        /// must set it before Initialize runs.
        /// </summary>
        private IMSCallBack _msCallBack;
        /// <summary>
        /// Filled by the out parameter of Connect in Initialize.
        /// </summary>
        private int _instanceId;
        /// <summary>
        /// Null means the switch has not been read or set since the last connection; Initialize
        /// resets it to null.
        /// </summary>
        private bool? _editOldActions;
        private Privevex.Noah.Modules.NoahProperties _noahProperties;
        /// <summary>
        /// Receives every event that NoahEventReceiver does not drop; Load replaces it only while
        /// disconnected.
        /// </summary>
        internal INCEventArgsCallBack EventCallback;
        /// <summary>
        /// Static, so every instance of this class in the application domain shares the same lock,
        /// and event handling on different threads runs one event at a time.
        /// </summary>
        private static readonly object _eventSyncRoot = new object();
        private static readonly object _moduleSyncRoot = new object();
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// False until Initialize succeeds; Load connects only while it is false, and a disconnect
        /// sets it back to false.
        /// </summary>
        private bool _connected;
        private NoahClientConnect _clientConnect;
        private NoahEventReceiver _eventReceiver;
        private INoahClient _noahClient;
        private int _moduleId;
        private bool _isLoaded;

        public ModuleNoahClientProcess()
        {
            RegisterInstance(this);
        }

        /// <summary>
        /// Set only by Initialize and cleared by Shutdown; EditOldActions treats null as not yet
        /// connected.
        /// </summary>
        internal INoahClient NoahClient
        {
            get
            {
                return _noahClient;
            }
            private set
            {
                _noahClient = value;
            }
        }

        internal int ModuleId
        {
            get
            {
                return _moduleId;
            }
            set
            {
                _moduleId = value;
            }
        }

        internal bool IsLoaded
        {
            get
            {
                return _isLoaded;
            }
            private set
            {
                _isLoaded = value;
            }
        }

        /// <summary>
        /// Returns a value set earlier, or reads the client's global setting once and caches it.
        /// When the client returns null, nothing is cached and true is returned, so the next read
        /// asks the client again. Reading with no client and nothing cached throws.
        /// </summary>
        internal bool EditOldActions
        {
            get
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                    }

                    if (_editOldActions.HasValue)
                    {
                        return _editOldActions.Value;
                    }

                    if (NoahClient == null)
                    {
                        throw new InvalidOperationException("Values of feature switches must be set after the INoahClient interface Connect is called, and before calling the CommonLoadReference function which is the first call into the INoahClient interface.");
                    }

                    // The lookup uses the holder instance's id, and a non-null result must be a
                    // boxed bool or the cast throws InvalidCastException.
                    object setting = NoahClient.GetGlobalClientSettings(ModuleProcessHolder.GetInstance().InstanceId, "ModuleCallbackHandler.EditOldMethod");
                    if (setting != null)
                    {
                        _editOldActions = (bool)setting;
                    }

                    return _editOldActions.HasValue ? _editOldActions.Value : true;
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
            set
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                    }
                    _editOldActions = value;
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Built on first read by wrapping the server's properties in the module-side
        /// NoahProperties type, then kept until it is set, reconnected, shut down or disposed; a
        /// server result of another type makes the cast throw.
        /// </summary>
        internal Privevex.Noah.Modules.NoahProperties NoahProperties
        {
            get
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                    }

                    if (_noahProperties == null)
                    {
                        _noahProperties = new Privevex.Noah.Modules.NoahProperties((Privevex.Noah.ClientIF.NoahProperties)ServerProperties.GetNoahProperties());
                    }
                    return _noahProperties;
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
            set
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                    }
                    _noahProperties = value;
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Id from the last Connect; the disconnect and setting lookups in this class read the
        /// holder instance's id instead.
        /// </summary>
        internal int InstanceId
        {
            get
            {
                return _instanceId;
            }
        }

        /// <summary>
        /// Exposes the static lock so the nested receiver can reach it through the holder instance.
        /// </summary>
        internal object EventSyncRoot
        {
            get
            {
                return _eventSyncRoot;
            }
        }

        /// <summary>
        /// Static like the event lock, so it is shared by all instances.
        /// </summary>
        internal object ModuleSyncRoot
        {
            get
            {
                return _moduleSyncRoot;
            }
        }

        /// <summary>
        /// Clears the client and cached properties only when a client exists, then disconnects in
        /// every case. Any exception is logged as fatal and not rethrown, so Dispose goes on to its
        /// own cleanup.
        /// </summary>
        private void Shutdown()
        {
            try
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} -----Start-----", MethodBase.GetCurrentMethod().Name);
                    }

                    if (NoahClient != null)
                    {
                        _noahProperties = null;
                        NoahClient = null;
                    }

                    // Reuses the timer handler directly; it never reads its two arguments, so
                    // passing nulls is harmless.
                    OnDisconnectTimerElapsed(null, null);
                }
                catch (Exception e)
                {
                    Logger.Fatal(e);
                }
            }
            finally
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} -----End-----", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Its signature fits ElapsedEventHandler, so it can be attached to a System.Timers.Timer
        /// as well as called directly. It disconnects with the holder instance's id and clears the
        /// connected and loaded flags so the next Load connects again.
        /// </summary>
        internal void OnDisconnectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                }

                _clientConnect.Disconnect(ModuleProcessHolder.GetInstance().InstanceId);
                _connected = false;
                IsLoaded = false;
            }
            finally
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Needs _eventReceiver and _msCallBack already set, as Load does before calling it; a new
        /// NoahClientConnect is created for each connection. Failures, including a null client, are
        /// logged as fatal and rethrown, leaving _connected false.
        /// </summary>
        private void Initialize()
        {
            try
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} -----Start-----", MethodBase.GetCurrentMethod().Name);
                    }

                    _clientConnect = new NoahClientConnect();
                    // The receiver's OnNoahEvent becomes the event delegate, and the id of this
                    // connection is written to _instanceId.
                    NoahClient = _clientConnect.Connect(new NCEventDelegate(_eventReceiver.OnNoahEvent), (NoahAppType)0x80, _msCallBack, out _instanceId);
                    if (NoahClient == null)
                    {
                        throw new InvalidOperationException("Client Connect Error");
                    }

                    // Properties, settings and catalogues cached from an earlier connection are
                    // discarded so the next read fetches them from the new one.
                    _noahProperties = null;
                    _editOldActions = null;
                    _data.Clear();
                    // Set last, so a failure at any step above leaves Load free to try the
                    // connection again.
                    _connected = true;
                }
                catch (Exception ex)
                {
                    Logger.Fatal(ex);
                    throw;
                }
            }
            finally
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} -----End-----", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Always records the module id and builds a new event receiver and callback mediator. When
        /// already connected, the callback argument is ignored and the open connection keeps the
        /// receiver and mediator it was made with; the new ones are used only by a later
        /// Initialize. IsLoaded becomes true only if nothing throws.
        /// </summary>
        internal void Load(INCEventArgsCallBack callback, int moduleId, ICallbackHandler callBackProcedure)
        {
            try
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                }

                if (Logger.IsInfoEnabled)
                {
                    Logger.InfoFormat("ModuleId = {0}", moduleId);
                }

                ModuleId = moduleId;
                _eventReceiver = new NoahEventReceiver();
                _msCallBack = new IMCAPIMediator(callBackProcedure);

                if (!_connected)
                {
                    // Assigned before connecting, so any event delivered once Connect binds the
                    // receiver already finds a callback.
                    EventCallback = callback;
                    Initialize();
                }

                IsLoaded = true;
            }
            finally
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// NOAHClientを開放する
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                }

                // Shutdown clears the cached properties only while a client exists, so they are
                // cleared again here for the case where there was none.
                Shutdown();
                _noahProperties = null;
            }
            finally
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        #endregion

        /// <summary>
        /// Entry point for client events; as a MarshalByRefObject it is passed by reference, so
        /// calls on it can cross application domain boundaries.
        /// </summary>
        internal class NoahEventReceiver : MarshalByRefObject
        {
            public NoahEventReceiver()
            {
                RegisterInstance(this);

                try
                {
                    try
                    {
                        if (Logger.IsDebugEnabled)
                        {
                            Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        throw;
                    }
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }

            /// <summary>
            /// Returning null gives the object no remoting lease, so it is not disconnected after a
            /// lease timeout and lives as long as its application domain.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                try
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} start", MethodBase.GetCurrentMethod().Name);
                    }
                    return null;
                }
                finally
                {
                    if (Logger.IsDebugEnabled)
                    {
                        Logger.DebugFormat("{0} end", MethodBase.GetCurrentMethod().Name);
                    }
                }
            }

            public void OnNoahEvent(INCEventArgs args)
            {
                // Socket connection events are dropped before any logging, locking or callback,
                // and they also skip the end log in the finally block.
                if (args.EventType == NCEventType.SocketConnection)
                {
                    return;
                }

                try
                {
                    try
                    {
                        if (Logger.IsDebugEnabled)
                        {
                            Logger.Debug("INCEventDelegate override");
                        }

                        // The nested class holds no reference to its outer object, so the owning
                        // instance is fetched from the holder on each event.
                        ModuleNoahClientProcess owner = ModuleProcessHolder.GetInstance();

                        //スレッド間相互排他を生成
                        lock (owner.EventSyncRoot)
                        {
                            // Pushes "event" onto log4net's nested diagnostic context for log
                            // lines written inside this block; disposing pops it again even when
                            // the callback throws.
                            using (ThreadContext.Stacks["NDC"].Push("event"))
                            {
                                if (Logger.IsInfoEnabled)
                                {
                                    Logger.InfoFormat("これは新型です。{0}", args.EventType);
                                }

                                //新NOAHのイベントリスナー
                                if (!owner.EventCallback(args))
                                {
                                    // A false return from EventCallback means the event was not
                                    // handled; this is only logged as a warning and is not treated
                                    // as an error.
                                    string message = string.Format("呼ばれなかったものがあります:[新型]{0}", args.EventType);
                                    if (Logger.IsWarnEnabled)
                                    {
                                        Logger.Warn(message);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions, including the NullReferenceException raised when
                        // EventCallback is null, are logged as fatal and rethrown to the client
                        // that raised the event.
                        Logger.Fatal(e);
                        throw;
                    }
                }
                finally
                {
                    if (Logger.IsInfoEnabled)
                    {
                        Logger.InfoFormat("INCEventDelegate end. {0}", args.EventType);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the event was handled; a false result makes OnNoahEvent log a warning
        /// naming the event type.
        /// </summary>
        internal delegate bool INCEventArgsCallBack(INCEventArgs args);
    } // class ModuleNoahClientProcess
} // namespace

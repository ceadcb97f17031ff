using System;
using Privevex.Noah.ClientIF;
using IMCLauncher;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// モジュールのクラスです。
    /// </summary>
    public sealed class Module : NoahObjectBase
    {
        // キャンメイクデータ値
        DataTypes _canMake = new DataTypes();

        // キャンショウデータ値
        DataTypes _canShow = new DataTypes();

        // モジュールカテゴリ
        ModuleCategory _category;

        // クラスID
        string _classId;

        #region IMCサーバー呼び出し
        /// <summary>
        /// IMCクライアント起動クラス。
        /// </summary>
        private Launch _launcher;

        /// <summary>
        /// The version type Noah registered the module with; the launcher is passed the VerType
        /// property below, which starts with this value.
        /// </summary>
        private readonly Privevex.Noah.ClientIF.NoahVersionType _verType;
        internal Privevex.Noah.ClientIF.NoahVersionType VerType { get; set; }
        #endregion

        /// <summary>
        /// ログ出力使用クラス。
        /// </summary>
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        internal Module()
        {
        }

        /// <summary>
        /// A copy of the module, with copies of its data types and category.
        /// </summary>
        internal Module(Module other)
        {
            foreach (DataType dataType in other._canMake)
                this._canMake.Add(dataType.Copy());
            foreach (DataType dataType in other._canShow)
                this._canShow.Add(dataType.Copy());
            this._category = other._category == null ? null : new ModuleCategory(other._category);
            this._classId = other._classId;
            this._verType = other._verType;
            this.VerType = other.VerType;
            this.IMCServer = other.IMCServer;
            this.ModuleId = other.ModuleId;
            this._parent = other._parent;
            this._name = other._name;
            this._path = other._path;
            this._progId = other._progId;
            this._protocols = other._protocols;
            this._isLoadedBusinessLogicModule = other._isLoadedBusinessLogicModule;
            this._commandCode = other._commandCode;
            this._buttonDllPath = other._buttonDllPath;
        }

        /// <summary>
        /// A module registered with Noah: the program it runs is its class id and path.
        /// </summary>
        internal Module(IModule module, Modules parent)
        {
            int instanceId = ModuleProcessHolder.GetInstance().InstanceId;
            this.ModuleId = module.ModuleID(instanceId);
            this._name = module.Name(instanceId);
            this._classId = module.ExePath(instanceId);
            this._path = module.ExePath(instanceId);
            this.IMCServer = module.IMCServer(instanceId);
            this._verType = module.VersionType(instanceId);
            this.VerType = this._verType;
            foreach (ModuleCategory category in ModuleProcessHolder.GetInstance().Data.GetModuleCategories())
            {
                if (category.Code == module.Category(instanceId))
                    this._category = category;
            }
            AddDataTypes(this._canMake, module.ActionMake(instanceId), instanceId);
            AddDataTypes(this._canShow, module.ActionShow(instanceId), instanceId);
            this._protocols = new Protocols();
            this._protocols.Parent = this;
            if (module.Protocols(instanceId) != null)
            {
                foreach (IProtocol protocol in module.Protocols(instanceId))
                {
                    ProtocolFactories.CurrentFactory.Protocol = protocol;
                    Protocol item = new Protocol();
                    item.Parent = this._protocols;
                    this._protocols.Add(item);
                }
            }
            this._parent = parent;
        }

        private static void AddDataTypes(DataTypes dataTypes, System.Collections.Generic.List<IDataDescr> descriptions, int instanceId)
        {
            if (descriptions == null)
                return;
            foreach (IDataDescr description in descriptions)
                dataTypes.Add(new DataType(description.DataTypeCode(instanceId), description.DataFmtStd(instanceId), 0));
        }

        /// <summary>
        /// The manufacturer's part of the module id (its bits 16-31).
        /// </summary>
        internal short ModuleTypeId
        {
            get { return (short)(this.ModuleId >> 16 & 0xFFFF); }
        }

        /// <summary>
        /// A hidden string of the module, read from the hidden string table.
        /// </summary>
        internal static string GetString(int id)
        {
            return global::ModuleAPI.Runtime.HiddenStringTable.Get(id);
        }

        /// <summary>
        /// 当データで出来る処理を取得する
        /// </summary>
        public DataTypes CanMake
        {
            get { return this._canMake; }
            set { this._canMake = value; }
        }

        /// <summary>
        /// 当データのデータ値を取得する
        /// </summary>
        public DataTypes CanShow
        {
            get { return this._canShow; }
            set { this._canShow = value; }
        }

        /// <summary>
        /// モジュールカテゴリを取得する
        /// </summary>
        public ModuleCategory Category
        {
            get { return this._category; }
            set { this._category = value; }
        }

        /// <summary>
        /// モジュールのクラスIDを取得する
        /// </summary>
        public string ClassId
        {
            get { return this._classId; }
            set { this._classId = value; }
        }

        /// <summary>
        /// IMCサーバー
        /// </summary>
        public string IMCServer { get; set; }

        /// <summary>
        /// モジュールID
        /// </summary>
        public int ModuleId { get; set; }

        private Modules _parent;
        /// <summary>
        /// 親コレクション
        /// </summary>
        public Modules Parent
        {
            get { return this._parent; }
            internal set { this._parent = value; }
        }

        private string _name;
        /// <summary>
        /// モジュール名
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        private string _path;
        /// <summary>
        /// モジュールフルパス
        /// </summary>
        public string Path { get { return _path; } set { _path = value; } }

        private string _progId;
        /// <summary>
        /// プログラムID
        /// </summary>
        public string ProgId { get { return _progId; } set { _progId = value; } }

        private Protocols _protocols;
        /// <summary>
        /// プロトコル情報
        /// </summary>
        public Protocols Protocols { get { return _protocols; } set { _protocols = value; } }

        /// <summary>
        /// モジュールのビジネスロジック実行モジュールを
        /// ロードしたかどうかを取得または設定します。
        /// </summary>
        private bool _isLoadedBusinessLogicModule = false;
        /// <summary>
        /// Plain flag with no side effects in this class; it records state for other code and
        /// nothing here reads it.
        /// </summary>
        internal bool IsLoadedBusinessLogicModule { get { return _isLoadedBusinessLogicModule; } set { _isLoadedBusinessLogicModule = value; } }

        /// <summary>
        /// モジュールに送られるコード。
        /// </summary>
        private short _commandCode;
        internal short CommandCode { get { return _commandCode; } set { _commandCode = value; } }

        /// <summary>
        /// ボタンDLLのファイルパス。
        /// </summary>
        private string _buttonDllPath;
        internal string ButtonDllPath { get { return _buttonDllPath; } set { _buttonDllPath = value; } }

        /// <summary>
        /// このメソッドはモジュールを起動します。
        /// </summary>
        /// <param name="imcClient">IMCクライアント</param>
        public void LaunchIMCModule(object imcClient)
        {
            if (Log.IsDebugEnabled) Log.DebugFormat("{0} Start", System.Reflection.MethodBase.GetCurrentMethod().Name);
            // True while the IMC request below is registered and not yet withdrawn.
            bool requested = false;
            try
            {
                if (imcClient == null)
                {
                    throw new ArgumentNullException("imcClient", "引数に設定された値が null 参照です。");
                }

                // An empty or null server is rejected before any launcher is created or request
                // registered, so nothing needs undoing on this path.
                if (string.IsNullOrEmpty(this.IMCServer))
                {
                    throw new InvalidOperationException("IMCサーバーが設定されていません。");
                }

                // An existing launcher is reused across calls; a new one is created only when none
                // is held, which is also the state after a failure or after CloseIMC.
                if (this._launcher == null)
                {
                    // IMCﾓｼﾞｭｰﾙの起動
                    this._launcher = new Launch();
                }
                // IMCクライアントのRequest時に使用した識別子,Instance
                IClientCore client = ModuleProcessHolder.GetInstance().NoahClient;
                // The request is registered with the client core before the launcher runs, so it
                // already exists by the time the launched module could connect back.
                client.IMCRequest(ModuleProcessHolder.GetInstance().InstanceId, this.ModuleId, ModuleProcessHolder.GetInstance().ModuleId, imcClient);
                requested = true;

                // Only the launcher's return value signals failure here; on false the request
                // registered just above is withdrawn before throwing, so the client core is not
                // left holding a request for a module that never started.
                if (!this._launcher.LaunchIMC(this.IMCServer, this.VerType, this.ModuleId))
                {
                    client.RevokeIMCRequest(ModuleProcessHolder.GetInstance().InstanceId, this.ModuleId);
                    requested = false;
                    throw new InvalidOperationException("モジュールの起動に失敗しました。");
                }
            }
            catch (Exception ex)
            {
                // Every failure path, including the argument and server checks, releases and drops
                // the launcher, so the next call builds a new one. The exception is logged and
                // rethrown unchanged. If the launcher threw after the request was registered, that
                // request is withdrawn here.
                if (requested)
                {
                    ModuleProcessHolder.GetInstance().NoahClient.RevokeIMCRequest(ModuleProcessHolder.GetInstance().InstanceId, this.ModuleId);
                }
                if (this._launcher != null)
                {
                    _launcher.ReleaseIMCServer();
                    _launcher = null;
                }

                Log.Fatal(ex);
                throw;
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.DebugFormat("{0} End", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// モジュールを閉じる際に呼び出されるメソッド。
        /// </summary>
        public void CloseIMC()
        {
            if (Log.IsDebugEnabled) Log.DebugFormat("{0} Start", System.Reflection.MethodBase.GetCurrentMethod().Name);

            try
            {
                // Calling this more than once, or when no module was launched, does nothing. A
                // failure while releasing is logged and swallowed, so closing never throws; the
                // field is cleared only if the release succeeds.
                if (this._launcher != null)
                {
                    _launcher.ReleaseIMCServer();
                    _launcher = null;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.DebugFormat("{0} End", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
    }
}

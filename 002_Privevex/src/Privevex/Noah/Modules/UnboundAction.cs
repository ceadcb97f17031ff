/*
 * Wraps a server-side unbound action handle and keeps a local copy of its fields, fetching each
 * field on first read and recording in loadedProperties which fields are already held. Property
 * setters first pass ValidateUnboundAction. When Parent is set, they then send only the changed
 * field to the server through the internal Update, and after that they store it locally.
 * Update(UnboundAction) merges another instance's loaded, differing fields. It keeps the per-field
 * setters from reaching the server, sends one combined call, and restores the old local values if
 * anything throws. Archived versions obtained from GetArchivedActions refuse every edit, and
 * CompareTo orders actions by CreateDate and then Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using log4net;

namespace Privevex.Noah.Modules
{
	public sealed partial class UnboundAction : NoahObjectBase, IComparable<UnboundAction>
	{
		private readonly static ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// While true, the internal Update returns at once, so setters called during a merge only
		/// change local state and the server sees one combined call at the end.
		/// </summary>
		bool _editInProgress;
		/// <summary>
		/// Set only on instances built by GetArchivedActions; ValidateUnboundAction throws for
		/// them, so no setter can change an archived version.
		/// </summary>
		bool _isArchived;
		DateTime _createDate;
		DateTime _actionGroup;
		DateTime _lastModifiedDateTime;
		string _description;
		short _deviceType;
		bool _bIsHidden;
		int _moduleId;
		DataType _dataType;
		Module _module;
		/// <summary>
		/// Getters fall back to defaults (DateTime.MinValue, 0, null, false) when this is null,
		/// while the internal Update throws.
		/// </summary>
		internal readonly Privevex.Noah.ClientIF.IUnBoundAction _unboundAction;
		/// <summary>
		/// With no parent, setters change only local fields and the DataType getter returns the
		/// field as is; with a parent, setters write to the server before storing.
		/// </summary>
		UnboundActions _parent;
		/// <summary>
		/// These arrays are cloned on the way in and out so callers never hold a reference to the
		/// cached data.
		/// </summary>
		byte[] _privateData;
		byte[] _publicData;
		int[] _referencedUnboundActions;
		string _userInitials;
		/// <summary>
		/// A key's presence means its field needs no server fetch; only ContainsKey and TryGetValue
		/// are used, and the stored bool is never read. Key names must match those the getters
		/// check, for example "LastModifiedDateTime", not "LastModifiedDate".
		/// </summary>
		readonly Dictionary<string, bool> loadedProperties = new Dictionary<string, bool>();

		/// <summary>
		/// Fills most fields in one server call through ref arguments and marks them loaded.
		/// PublicData, PrivateData and ReferencedActions are not fetched here and stay lazy. The
		/// reserved outputs are discarded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void RetrieveProperties()
		{
			int id = 0;
			int reserved = 0;
			bool reservedFlag = false;
			short dataTypeCode = 0, dataFmtStd = 0, dataFmtExt = 0;
			_unboundAction.Retrieve(ModuleContext.GetSettings().InstanceId, ref id, ref _createDate, ref _lastModifiedDateTime, ref reserved, ref _userInitials, ref _moduleId, ref _description, ref _deviceType, ref dataTypeCode, ref dataFmtStd, ref dataFmtExt, ref reservedFlag, ref _bIsHidden, ref _actionGroup);
			// An existing _dataType is kept unchanged; the fetched codes are used only when none
			// is set, though "DataType" is marked loaded either way.
			if (_dataType == null)
			{
				DataType dataType = new DataType();
				dataType.Code = dataTypeCode;
				dataType.Format = dataFmtStd;
				dataType.FormatExt = dataFmtExt;
				_dataType = dataType;
			}
			Id = id;
			loadedProperties["CreateDate"] = true;
			loadedProperties["LastModifiedDateTime"] = true;
			loadedProperties["UserInitials"] = true;
			loadedProperties["ModuleId"] = true;
			loadedProperties["Description"] = true;
			loadedProperties["DeviceType"] = true;
			loadedProperties["DataType"] = true;
			loadedProperties["Hidden"] = true;
			loadedProperties["ActionGroup"] = true;
		}

		// IEnumerable does not implement structural equatable. so using a generic function for comparing the enumerables
		[MethodImpl(MethodImplOptions.NoInlining)]
		static bool EnumerableChanged<T>(object enum1, object enum2)
		{
			// Both null counts as equal, one null as changed, then the lengths and each element
			// are compared. Example: {1,2} against {1,3} returns true at i = 1.
			if (enum1 == null && enum2 == null)
				return false;
			if (enum1 == null || enum2 == null)
				return true;
			if (((Array)enum1).Length != ((Array)enum2).Length)
				return true;
			for (int i = 0; i < ((Array)enum1).Length; i++)
			{
				if (!EqualityComparer<T>.Default.Equals(((T[])enum1)[i], ((T[])enum2)[i]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Copies into this action each field of item that differs from the current value and that
		/// item has loaded or set (its key is in item.loadedProperties). A differing field that
		/// item never loaded is ignored. All changes then go to the server in one call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update(UnboundAction item)
		{
			if (item.loadedProperties == null)
				return;

			List<string> updatedProperties = new List<string>();
			// Snapshots taken before any change (arrays cloned, DataType copied) let the catch
			// block restore the exact prior state.
			string oldDescription = _description;
			byte[] oldPublicData = _publicData != null ? (byte[])_publicData.Clone() : null;
			byte[] oldPrivateData = _privateData != null ? (byte[])_privateData.Clone() : null;
			int[] oldReferencedUnboundActions = _referencedUnboundActions != null ? (int[])_referencedUnboundActions.Clone() : null;
			DateTime oldActionGroup = _actionGroup;
			short oldDeviceType = _deviceType;
			DataType oldDataType = _dataType != null ? _dataType.Copy() : null;
			bool oldHidden = _bIsHidden;
			string description = null;
			byte[] publicData = null;
			byte[] privateData = null;
			int[] referencedUnboundActions = null;
			DateTime? actionGroup = null;
			short? deviceType = null;
			short? dataTypeCode = null;
			short? dataFmtStd = null;
			short? dataFmtExt = null;
			bool? hidden = null;

			try
			{
				// The setters called below still run ValidateUnboundAction, so an edit that is not
				// allowed throws here and takes the rollback path.
				_editInProgress = true;
				bool loaded;
				if (_description != item._description && item.loadedProperties.TryGetValue("Description", out loaded))
				{
					Description = item._description;
					// These locals carry the values for the final server call; any left null means
					// that field is unchanged.
					description = _description;
					updatedProperties.Add("Description");
				}
				if (EnumerableChanged<byte>(_publicData, item._publicData) && item.loadedProperties.TryGetValue("PublicData", out loaded))
				{
					SetPublicData(item._publicData);
					publicData = _publicData;
					updatedProperties.Add("PublicData");
				}
				if (EnumerableChanged<byte>(_privateData, item._privateData) && item.loadedProperties.TryGetValue("PrivateData", out loaded))
				{
					SetPrivateData(item._privateData);
					privateData = _privateData;
					updatedProperties.Add("PrivateData");
				}
				if (EnumerableChanged<int>(_referencedUnboundActions, item._referencedUnboundActions) && item.loadedProperties.TryGetValue("ReferencedActions", out loaded))
				{
					ReferencedActions = item._referencedUnboundActions;
					referencedUnboundActions = _referencedUnboundActions;
					updatedProperties.Add("ReferencedActions");
				}
				if (_actionGroup != item._actionGroup && item.loadedProperties.TryGetValue("ActionGroup", out loaded))
				{
					ActionGroup = item._actionGroup;
					actionGroup = item._actionGroup;
					updatedProperties.Add("ActionGroup");
				}
				if (_deviceType != item._deviceType && item.loadedProperties.TryGetValue("DeviceType", out loaded))
				{
					DeviceType = item._deviceType;
					deviceType = item._deviceType;
					updatedProperties.Add("DeviceType");
				}
				// The DataType parts are written into the existing _dataType object one by one, so
				// the DataType setter and its Exists check are bypassed. Example: current Code 3,
				// Format 1 against item Code 3, Format 2 adds only "DataFmtStd".
				if (_dataType != item._dataType && item.loadedProperties.TryGetValue("DataType", out loaded) && item._dataType != null)
				{
					DataType itemDataType = item._dataType;
					if (_dataType.Code != itemDataType.Code)
					{
						dataTypeCode = itemDataType.Code;
						_dataType.Code = dataTypeCode.Value;
						updatedProperties.Add("DataTypeCode");
					}
					if (_dataType.Format != itemDataType.Format)
					{
						dataFmtStd = itemDataType.Format;
						_dataType.Format = dataFmtStd.Value;
						updatedProperties.Add("DataFmtStd");
					}
					if (_dataType.FormatExt != itemDataType.FormatExt)
					{
						dataFmtExt = itemDataType.FormatExt;
						_dataType.FormatExt = dataFmtExt.Value;
						updatedProperties.Add("DataFmtExt");
					}
				}
				if (_bIsHidden != item._bIsHidden && item.loadedProperties.TryGetValue("Hidden", out loaded))
				{
					Hidden = item._bIsHidden;
					hidden = _bIsHidden;
					updatedProperties.Add("Hidden");
				}

				// Nothing differing or loaded counts as an error; it goes through the catch block,
				// so it is logged and rethrown to the caller.
				if (updatedProperties.Count == 0)
					throw new InvalidOperationException("No property to update");

				// The flag must be cleared first, or the internal Update would return without
				// reaching the server.
				_editInProgress = false;
				Update(description, deviceType, _moduleId, publicData, privateData, referencedUnboundActions, dataTypeCode, dataFmtStd, dataFmtExt, hidden, actionGroup);
			}
			catch (Exception ex)
			{
				// Only fields recorded as changed are restored. Any changed DataType part restores
				// the whole snapshot, because the parts were written into the shared object in
				// place.
				_logger.Error(ex);
				if (updatedProperties.Contains("Description"))
					_description = oldDescription;
				if (updatedProperties.Contains("PublicData"))
					_publicData = oldPublicData;
				if (updatedProperties.Contains("PrivateData"))
					_privateData = oldPrivateData;
				if (updatedProperties.Contains("ReferencedActions"))
					_referencedUnboundActions = oldReferencedUnboundActions;
				if (updatedProperties.Contains("ActionGroup"))
					_actionGroup = oldActionGroup;
				if (updatedProperties.Contains("DeviceType"))
					_deviceType = oldDeviceType;
				if (updatedProperties.Contains("DataTypeCode") || updatedProperties.Contains("DataFmtStd") || updatedProperties.Contains("DataFmtExt"))
					_dataType = oldDataType;
				if (updatedProperties.Contains("Hidden"))
					_bIsHidden = oldHidden;
				throw;
			}
			finally
			{
				_editInProgress = false;
			}
		}

		/// <summary>
		/// An unsaved action (Id 0) or one with no handle reports 0 without asking the server.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetArchivedActionsCount()
		{
			// Connect to NOAH Server for this property.
			if (Id == 0)
				return 0;
			if (_unboundAction == null)
				return 0;
			return ((Privevex.Noah.ClientIF.IClientCore)ModuleContext.GetSettings().NoahClient).GetArchivedActionsCount(ModuleContext.GetSettings().InstanceId, Id, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ReadOnlyCollection<UnboundAction> GetArchivedActions()
		{
			// Connect to NOAH Server for this property.
			if (Id == 0)
				return null;
			// A null list from the server gives null rather than an empty collection. Each entry
			// is wrapped without a parent and flagged archived, so the results are read-only.
			List<Privevex.Noah.ClientIF.IUnBoundAction> archivedUnboundActions = ((Privevex.Noah.ClientIF.IClientCore)ModuleContext.GetSettings().NoahClient).GetArchivedUnBoundActions(ModuleContext.GetSettings().InstanceId, Id);

			if (archivedUnboundActions != null)
			{
				List<UnboundAction> result = new List<UnboundAction>();
				foreach (Privevex.Noah.ClientIF.IUnBoundAction action in archivedUnboundActions)
					result.Add(new UnboundAction(action, null) { _isArchived = true });
				return result.AsReadOnly();
			}
			return null;
		}

		/// <summary>
		/// A null argument means "leave unchanged" on the server. The property setters call this
		/// only when Parent is set. On success it reads back the server's modification time and
		/// caches it as loaded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Update(string description, short? deviceType, int? moduleId, byte[] publicData, byte[] privateData, int[] referencedUnboundActions, short? dataTypeCode, short? dataFmtStd, short? dataFmtExt, bool? hidden, DateTime? actionGroup)
		{
			if (_editInProgress)
				return;

			if (_unboundAction == null)
			{
				_logger.Error("_unboundAction is null");
				throw new InvalidOperationException("Cannot Update Action");
			}
			_unboundAction.Update(ModuleContext.GetSettings().InstanceId, description, deviceType, moduleId, publicData, privateData, referencedUnboundActions, dataTypeCode, dataFmtStd, dataFmtExt, hidden, actionGroup);
			LastModifiedDate = _unboundAction.LastModifiedDate(ModuleContext.GetSettings().InstanceId);
		}

		/// <summary>
		/// Hides the base Id so that only this assembly can set it.
		/// </summary>
		public new int Id
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Id;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				base.Id = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UnboundAction Copy()
		{
			return new UnboundAction(this);
		}

		/// <summary>
		/// The setters below follow one order: validate (which throws on refusal), then send to the
		/// server if there is a parent, then store and mark as loaded. A server failure therefore
		/// leaves the local value unchanged.
		/// </summary>
		public DateTime ActionGroup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("ActionGroup"))
				{
					_actionGroup = (_unboundAction == null) ? DateTime.MinValue : _unboundAction.ActionGroup(ModuleContext.GetSettings().InstanceId);
					loadedProperties["ActionGroup"] = true;
				}
				return _actionGroup;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!ValidateUnboundAction())
					return;

				if (Parent != null)
					Update(null, null, _moduleId, null, null, null, null, null, null, null, value);

				_actionGroup = value;
				loadedProperties["ActionGroup"] = true;
			}
		}

		public DateTime CreateDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("CreateDate"))
				{
					_createDate = (_unboundAction == null) ? DateTime.MinValue : _unboundAction.CreateDate(ModuleContext.GetSettings().InstanceId);
					loadedProperties["CreateDate"] = true;
				}
				return _createDate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_createDate = value;
				loadedProperties["CreateDate"] = true;
			}
		}

		public DataType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Without a parent the field itself is returned, not a copy, and it may be null.
				if (_parent == null)
					return _dataType;

				if (!loadedProperties.ContainsKey("DataType"))
				{
					if (_unboundAction != null)
					{
						// Three separate server calls build the cached value. Without a handle a
						// default DataType is created but not marked loaded, so a later call tries
						// again.
						_dataType = new DataType(_unboundAction.DataTypeCode(ModuleContext.GetSettings().InstanceId), _unboundAction.DataFmtStd(ModuleContext.GetSettings().InstanceId), _unboundAction.DataFmtExt(ModuleContext.GetSettings().InstanceId));
						loadedProperties["DataType"] = true;
					}
					else if (_dataType == null)
					{
						_dataType = new DataType();
					}
				}
				// Returning a copy keeps callers from changing the cached parts in place.
				return _dataType.Copy();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				short? dataTypeCode = null, dataFmtStd = null, dataFmtExt = null;

				if (!ValidateUnboundAction())
					return;

				// With a parent, only the parts that differ are sent; unchanged parts go as null.
				// Without a parent the value must pass Exists instead.
				if (Parent != null)
				{
					if (_dataType.Code != value.Code)
						dataTypeCode = value.Code;
					if (_dataType.Format != value.Format)
						dataFmtStd = value.Format;
					if (_dataType.FormatExt != value.FormatExt)
						dataFmtExt = value.FormatExt;
					Update(null, null, _moduleId, null, null, null, dataTypeCode, dataFmtStd, dataFmtExt, null, null);
				}
				else if (!value.Exists())
				{
					throw new InvalidOperationException("Data type of the action is not valid");
				}

				// The caller's object is stored as is, not copied.
				_dataType = value;
				loadedProperties["DataType"] = true;
			}
		}

		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("Description"))
				{
					_description = (string)((_unboundAction == null) ? null : _unboundAction.Description(ModuleContext.GetSettings().InstanceId));
					loadedProperties["Description"] = true;
				}
				return _description;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!ValidateUnboundAction())
					return;

				// Accepts 1 to 64 characters. An empty string and a 65-character string both throw
				// ArgumentException.
				if (value == null)
				{
					_logger.Error("Action Description is Null");
					throw new ArgumentException("Description Not Vaild");
				}
				if (value.Length < 1 || value.Length > 64)
				{
					_logger.Error("Action Description is more than 64 characters");
					throw new ArgumentException("Description Not Vaild");
				}
				if (Parent != null)
					Update(value, null, _moduleId, null, null, null, null, null, null, null, null);

				_description = value;
				loadedProperties["Description"] = true;
			}
		}

		public short DeviceType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("DeviceType"))
				{
					_deviceType = (_unboundAction == null) ? (short)0 : _unboundAction.DeviceType(ModuleContext.GetSettings().InstanceId);
					loadedProperties["DeviceType"] = true;
				}
				return _deviceType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!ValidateUnboundAction())
					return;

				if (Parent != null)
					Update(null, value, _moduleId, null, null, null, null, null, null, null, null);

				_deviceType = value;
				loadedProperties["DeviceType"] = true;
			}
		}

		public bool Hidden
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("Hidden"))
				{
					_bIsHidden = (_unboundAction == null) ? false : _unboundAction.Hidden(ModuleContext.GetSettings().InstanceId);
					loadedProperties["Hidden"] = true;
				}
				return _bIsHidden;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!ValidateUnboundAction())
					return;

				if (Parent != null)
					Update(null, null, _moduleId, null, null, null, null, null, null, value, null);

				_bIsHidden = value;
				loadedProperties["Hidden"] = true;
			}
		}

		public DateTime LastModifiedDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("LastModifiedDateTime"))
				{
					_lastModifiedDateTime = (_unboundAction == null) ? DateTime.MinValue : _unboundAction.LastModifiedDate(ModuleContext.GetSettings().InstanceId);
					loadedProperties["LastModifiedDateTime"] = true;
				}
				return _lastModifiedDateTime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_lastModifiedDateTime = value;
				loadedProperties["LastModifiedDateTime"] = true;
			}
		}

		public Module Module
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Matches on the _moduleId field, not the ModuleId property, so no server fetch
				// happens here. While nothing matches or settings are not loaded, the result stays
				// null and every call searches again.
				if (_module == null && ModuleContext.GetSettings().IsLoaded && ModuleContext.GetSettings().Data != null)
				{
					var modules = ModuleContext.GetSettings().Data.GetModules();
					foreach (Module module in modules)
					{
						if (_moduleId == module.ModuleId)
						{
							_module = new Module(module);
							break;
						}
					}
				}
				return _module;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_module = value;
			}
		}

		public int ModuleId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("ModuleId"))
				{
					_moduleId = (_unboundAction == null) ? 0 : _unboundAction.ModuleID(ModuleContext.GetSettings().InstanceId);
					loadedProperties["ModuleId"] = true;
				}
				return _moduleId;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_moduleId = value;
				loadedProperties["ModuleId"] = true;
			}
		}

		public UnboundActions Parent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _parent;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_parent = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] GetPrivateData()
		{
			if (!loadedProperties.ContainsKey("PrivateData"))
			{
				_privateData = (byte[])((_unboundAction == null) ? null : _unboundAction.PrivateData(ModuleContext.GetSettings().InstanceId));
				loadedProperties["PrivateData"] = true;
			}

			if (_privateData == null)
				return null;

			return (byte[])_privateData.Clone();
		}

		/// <summary>
		/// With a parent, null is sent and stored as an empty array, since a null argument to
		/// Update would mean no change. Without a parent, null is kept as null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPrivateData(byte[] data)
		{
			if (!ValidateUnboundAction())
				return;

			if (Parent == null)
			{
				// Copy the array
				_privateData = data != null ? (byte[])data.Clone() : null;
			}
			else if (data == null)
			{
				Update(null, null, _moduleId, null, new byte[0], null, null, null, null, null, null);
				_privateData = new byte[0];
			}
			else
			{
				// Copy the array
				byte[] privateData = (byte[])data.Clone();
				Update(null, null, _moduleId, null, privateData, null, null, null, null, null, null);
				_privateData = privateData;
			}
			loadedProperties["PrivateData"] = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[] GetPublicData()
		{
			if (!loadedProperties.ContainsKey("PublicData"))
			{
				_publicData = (byte[])((_unboundAction == null) ? null : _unboundAction.PublicData(ModuleContext.GetSettings().InstanceId));
				loadedProperties["PublicData"] = true;
			}

			if (_publicData == null)
				return null;

			return (byte[])_publicData.Clone();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static int GetUniqueModuleId(object ids)
		{
			// Puts the manufacturer id in the high 16 bits and the module id in the low bits.
			// Example: manufacturer 2 and module 5 give 131072 + 5 = 131077. Only the addition is
			// checked and throws OverflowException; the shift is not.
			int manufacturerId = ((Privevex.Noah.ClientIF.IManufacModulIds)ids).ManufactureID(ModuleContext.GetSettings().InstanceId) << 16;
			int manufacturerModuleId = ((Privevex.Noah.ClientIF.IManufacModulIds)ids).ManufactureModuleID(ModuleContext.GetSettings().InstanceId);
			return checked(manufacturerId + manufacturerModuleId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool BelongsToCurrentModule()
		{
			bool validActions = false;
			int id = ModuleContext.GetSettings().ModuleId;

			// ModuleId may fetch from the server on first use.
			if (ModuleId == id || IsAliasOfCurrentModule())
				validActions = true;
			return validActions;
		}

		//Returns true if the Module Action to be updated is part of Manufactured Module specified by the Manufacturer IDs
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsAliasOfCurrentModule()
		{
			int localModuleId = ModuleContext.GetSettings().ModuleId;
			// Returns true only when the current module's combined id equals an alias's id and
			// this action's ModuleId equals one of that alias's replaceable combined ids. Aliases
			// with no replaceable list are skipped.
			List<Privevex.Noah.ClientIF.IModuleAlias> aliases = ((Privevex.Noah.ClientIF.ISettings)ModuleContext.GetSettings().NoahClient).GetModuleAliases(ModuleContext.GetSettings().InstanceId);
			if (aliases == null)
				return false;

			foreach (Privevex.Noah.ClientIF.IModuleAlias alias in aliases)
			{
				int clientAliasId = GetUniqueModuleId(alias.ManModIds(ModuleContext.GetSettings().InstanceId));
				if (alias.CanReplaceManModIds(ModuleContext.GetSettings().InstanceId) == null)
					continue;
				foreach (Privevex.Noah.ClientIF.IManufacModulIds replaceId in alias.CanReplaceManModIds(ModuleContext.GetSettings().InstanceId))
				{
					int replaceableModuleId = GetUniqueModuleId(replaceId);
					if (localModuleId == clientAliasId && ModuleId == replaceableModuleId)
					{
						return true;
					}
				}
			}
			// Actions part of a manufacturedModule, but not for this module
			return false;
		}

		/// <summary>
		/// Treats this action as superseded when any action in Parent lists its Id among
		/// ReferencedActions. Reading each sibling's ReferencedActions may fetch it from the
		/// server.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsArchivedAction()
		{
			if (Parent == null)
				throw new InvalidOperationException("Can't check if this is the latest or the archived version of the object.");
			List<int> referencedIds = new List<int>();
			foreach (UnboundAction sibling in Parent)
			{
				if (sibling.ReferencedActions == null)
					continue;
				int[] references = sibling.ReferencedActions;
				for (int i = 0; i < references.Length; i++)
				{
					int currentId = references[i];
					referencedIds.Add(currentId);
				}
			}
			return referencedIds.Contains(Id);
		}

		/// <summary>
		/// Either returns true or throws InvalidOperationException. The checks run in this order:
		/// archived flag, no parent (allowed), creation day, newer version, owning module or alias.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateUnboundAction()
		{
			if (_isArchived)
			{
				_logger.InfoFormat("Trying to edit an archived unbound action");
				throw new InvalidOperationException("An archived unbound action cannot be edited");
			}

			if (_parent == null)
				return true;

			DateTime createDate = CreateDate;
			// Compares calendar days only, against the server's clock. Example: created yesterday
			// at 23:00 and checked today at 00:10 throws unless EditOldActions is set.
			if (createDate.Date != ((Privevex.Noah.ClientIF.IClientCore)ModuleContext.GetSettings().NoahClient).NoahServerTime(ModuleContext.GetSettings().InstanceId).Date && !ModuleContext.GetSettings().EditOldActions)
			{
				_logger.InfoFormat("Trying to edit an unbound action that was not created today");
				throw new InvalidOperationException("An unbound action created before today cannot be edited");
			}

			if (IsArchivedAction())
			{
				_logger.InfoFormat("Trying to edit an unbound action that has a newer version");
				throw new InvalidOperationException("Only the latest version of an unbound action can be edited");
			}

			if (ModuleId == ModuleContext.GetSettings().ModuleId)
				return true;

			if (IsAliasOfCurrentModule())
				return true;

			if (_logger.IsInfoEnabled)
				_logger.InfoFormat("Trying to Edit an Unbound action Id={0}", Id);
			throw new InvalidOperationException("cannot edit Unbound action");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPublicData(byte[] data)
		{
			if (!ValidateUnboundAction())
				return;

			if (Parent == null)
			{
				// Copy the array
				_publicData = data != null ? (byte[])data.Clone() : null;
			}
			else if (data == null)
			{
				// A null value is sent and kept as an empty array, because null passed to Update
				// means "no change".
				Update(null, null, _moduleId, new byte[0], null, null, null, null, null, null, null);
				_publicData = new byte[0];
			}
			else
			{
				// Copy the array
				byte[] publicData = (byte[])data.Clone();
				Update(null, null, _moduleId, publicData, null, null, null, null, null, null, null);
				_publicData = publicData;
			}
			loadedProperties["PublicData"] = true;
		}

		public int[] ReferencedActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("ReferencedActions"))
				{
					// The getter returns a clone, so changing the returned array does not alter
					// the cache.
					_referencedUnboundActions = (int[])((_unboundAction == null) ? null : _unboundAction.ReferencedActionIDs(ModuleContext.GetSettings().InstanceId));
					loadedProperties["ReferencedActions"] = true;
				}
				if (_referencedUnboundActions == null)
					return null;
				return (int[])_referencedUnboundActions.Clone();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (!ValidateUnboundAction())
					return;

				if (Parent != null)
				{
					// Null becomes an empty array for the server for the same reason as in
					// SetPublicData; without a parent, null is stored as null.
					if (value == null)
					{
						Update(null, null, _moduleId, null, null, new int[0], null, null, null, null, null);
						_referencedUnboundActions = new int[0];
					}
					else
					{
						// Copy the array
						int[] referencedActions = (int[])value.Clone();
						Update(null, null, _moduleId, null, null, referencedActions, null, null, null, null, null);
						_referencedUnboundActions = referencedActions;
					}
				}
				else
				{
					// Copy the array
					_referencedUnboundActions = value != null ? (int[])value.Clone() : null;
				}
				loadedProperties["ReferencedActions"] = true;
			}
		}

		public string UserInitials
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (!loadedProperties.ContainsKey("UserInitials"))
				{
					_userInitials = (string)((_unboundAction == null) ? null : _unboundAction.UserInitials(ModuleContext.GetSettings().InstanceId));
					loadedProperties["UserInitials"] = true;
				}
				return _userInitials;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
				_userInitials = value;
				loadedProperties["UserInitials"] = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetLoadedProperty(string name)
		{
			// The next read of that property fetches it from the server again.
			if (loadedProperties.ContainsKey(name))
				loadedProperties.Remove(name);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearLoadedProperties()
		{
			// Drops every cached flag, so each property getter will read from the server again.
			loadedProperties.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int CompareTo(UnboundAction other)
		{
			// Same creation time orders by Id difference; for example, Ids 7 and 3 give 4, which
			// sorts 7 after 3. Reading CreateDate may fetch from the server.
			if (CreateDate == other.CreateDate)
				return Id - other.Id;
			if (CreateDate < other.CreateDate)
				return -1;
			else return 1;
		}
	}
}

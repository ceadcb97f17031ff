using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Modules;
using log4net;

namespace ModuleAPI.Settings
{
	/// <summary>
	/// Holds six settings collections that are each built on first request from the settings
	/// interface of the current module process, and reused until Clear resets them; each getter
	/// logs its entry and exit at debug level.
	/// </summary>
	internal class SettingsCache
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Clear()
		{
			// Setting each field to null makes the next call to the matching getter rebuild it
			// from the client; collections already handed out stay with their callers and are no
			// longer reachable from here.
			this.actionCategories = null;
			this.manufacturers = null;
			this.moduleCategories = null;
			this.modules = null;
			this.actionConverters = null;
			this.dataTypes = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ActionCategories GetActionCategories()
		{
			try
			{
				// The method name comes from GetCurrentMethod, which reads the caller's stack
				// frame, so the entry and exit messages name this getter.
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20368), GetName(GetCurrentMethod()));
				}
				// The field is assigned before the loop runs, so if the client call throws
				// partway, the partly filled collection stays cached and later calls return it
				// without reloading.
				if (this.actionCategories == null)
				{
					this.actionCategories = new ActionCategories();
					// Each wrapper is given the collection itself as its second argument, so every
					// item is tied to the collection that holds it.
					foreach (IActionCategory actionCategory in ((ISettings)GetSettings(GetSession())).GetActionCategories(GetInstanceId(GetSession())))
					{
						((NoahObjectCollection<ActionCategory>)this.actionCategories).Add(new ActionCategory(actionCategory, (ActionCategories)this.actionCategories));
					}
				}
				return (ActionCategories)this.actionCategories;
			}
			catch (Exception ex)
			{
				// The exception is logged as fatal and then rethrown with its stack intact; the
				// finally block still writes the exit message.
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20392), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal DataTypes GetDataTypes()
		{
			try
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20416), GetName(GetCurrentMethod()));
				}
				// Unlike the other getters, this one stores plain DataType objects filled through
				// setters rather than wrappers around the interface items.
				if (this.dataTypes == null)
				{
					this.dataTypes = new DataTypes();
					foreach (IDataType idataType in ((ISettings)GetSettings(GetSession())).GetDataTypes(GetInstanceId(GetSession())))
					{
						// The code and formats are read per data type with the instance id of the
						// current session.
						short code = GetDataTypeCode(idataType, GetInstanceId(GetSession()));
						short[] formats = (short[])GetDataFormats(idataType, GetInstanceId(GetSession()));
						// A data type with a null formats array adds nothing, and so does one with
						// an empty array.
						if (formats != null)
						{
							// One entry is added per format, so a type with code 5 and formats {1,
							// 2} yields two entries, (5, 1) and (5, 2), both with the same code.
							for (int i = 0; i < formats.Length; i++)
							{
								short format = formats[i];
								DataType item = new DataType();
								SetCode(item, code);
								SetFormat(item, format);
								AddDataType(this.dataTypes, item);
							}
						}
					}
				}
				return (DataTypes)this.dataTypes;
			}
			catch (Exception ex)
			{
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20440), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Manufacturers GetManufacturers()
		{
			try
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20464), GetName(GetCurrentMethod()));
				}
				if (this.manufacturers == null)
				{
					this.manufacturers = new Manufacturers();
					foreach (IManufacture imanufacture in ((ISettings)GetSettings(GetSession())).GetManufatures(GetInstanceId(GetSession())))
					{
						((NoahObjectCollection<Manufacturer>)this.manufacturers).Add(new Manufacturer(imanufacture, (Manufacturers)this.manufacturers));
					}
				}
				return (Manufacturers)this.manufacturers;
			}
			catch (Exception ex)
			{
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20488), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ModuleCategories GetModuleCategories()
		{
			try
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20512), GetName(GetCurrentMethod()));
				}
				if (this.moduleCategories == null)
				{
					this.moduleCategories = new ModuleCategories();
					foreach (IModuleCategory imoduleCategory in ((ISettings)GetSettings(GetSession())).GetModuleCategories(GetInstanceId(GetSession())))
					{
						((NoahObjectCollection<ModuleCategory>)this.moduleCategories).Add(new ModuleCategory(imoduleCategory, (ModuleCategories)this.moduleCategories));
					}
				}
				return (ModuleCategories)this.moduleCategories;
			}
			catch (Exception ex)
			{
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20536), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Modules GetModules()
		{
			try
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20560), GetName(GetCurrentMethod()));
				}
				if (this.modules == null)
				{
					this.modules = new Modules();
					foreach (IModule imodule in ((ISettings)GetSettings(GetSession())).GetModules(GetInstanceId(GetSession())))
					{
						((NoahObjectCollection<Privevex.Noah.Modules.Module>)this.modules).Add(new Privevex.Noah.Modules.Module(imodule, (Modules)this.modules));
					}
				}
				return (Modules)this.modules;
			}
			catch (Exception ex)
			{
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20584), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ActionConverters GetActionConverters()
		{
			try
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20608), GetName(GetCurrentMethod()));
				}
				if (this.actionConverters == null)
				{
					this.actionConverters = new ActionConverters();
					foreach (IActionConverter iactionConverter in ((ISettings)GetSettings(GetSession())).GetActionConverters(GetInstanceId(GetSession())))
					{
						((NoahObjectCollection<ActionConverter>)this.actionConverters).Add(new ActionConverter(iactionConverter, (ActionConverters)this.actionConverters));
					}
				}
				return (ActionConverters)this.actionConverters;
			}
			catch (Exception ex)
			{
				Fatal(SettingsCache.Log, ex);
				throw;
			}
			finally
			{
				if (IsDebugEnabled(SettingsCache.Log))
				{
					DebugFormat(SettingsCache.Log, ModuleAPI.Runtime.HiddenStringTable.Get(20632), GetName(GetCurrentMethod()));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SettingsCache()
		{
			ModuleAPI.Runtime.RuntimeHook.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SettingsCache()
		{
			ModuleAPI.Runtime.RuntimeHook.Initialize();
			// GetCurrentMethod here returns the static constructor, whose declaring type is
			// SettingsCache, so the logger is named after this class.
			SettingsCache.Log = GetLogger(GetDeclaringType(GetCurrentMethod()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDebugEnabled(object log)
		{
			// The log argument is cast to ILog, so passing anything else throws
			// InvalidCastException.
			return ((ILog)log).IsDebugEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentMethod()
		{
			// Frame 1 is the method that called this one; NoInlining keeps this helper as its own
			// frame, so that frame is the caller and not the caller's caller.
			return new System.Diagnostics.StackFrame(1).GetMethod();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DebugFormat(object log, object format, object arg)
		{
			((ILog)log).DebugFormat((string)format, arg);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSession()
		{
			// Every getter asks the holder afresh on each call, both for the client and for the
			// instance id, and does not keep the process.
			return ModuleProcessHolder.GetInstance();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSettings(object session)
		{
			// The returned client is cast to ISettings by the getters, which then enumerate its
			// collections for the current instance id.
			return ((ModuleNoahClientProcess)session).NoahClient;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetInstanceId(object session)
		{
			// This id is passed into every settings query, so results are scoped to the running
			// process's instance.
			return ((ModuleNoahClientProcess)session).InstanceId;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Fatal(object log, object message)
		{
			((ILog)log).Fatal(message);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetDataTypeCode(object dataType, int instanceId)
		{
			// The data type is asked for its code with the same instance id used to enumerate it.
			return ((IDataType)dataType).DataTypeCode(instanceId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDataFormats(object dataType, int instanceId)
		{
			// The result is cast to a short array by GetDataTypes, which treats null as having no
			// formats.
			return ((IDataType)dataType).DataFormatTypeStd(instanceId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCode(object dataType, short value)
		{
			((DataType)dataType).Code = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormat(object dataType, short value)
		{
			((DataType)dataType).Format = value;
		}

		/// <summary>
		/// Both arguments are cast to their concrete types, so the collection must be a DataTypes
		/// and the item a DataType.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddDataType(object dataTypes, object dataType)
		{
			((DataTypes)dataTypes).Add((DataType)dataType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetDeclaringType(object member)
		{
			return ((MemberInfo)member).DeclaringType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetLogger(Type type)
		{
			// log4net returns a logger keyed by the type's full name.
			return LogManager.GetLogger(type);
		}

		/// <summary>
		/// The six cache fields are typed as object and cast back by their getters; null means not
		/// yet loaded or cleared.
		/// </summary>
		private object actionCategories;

		private object manufacturers;

		private object moduleCategories;

		private object modules;

		private object actionConverters;

		private object dataTypes;

		/// <summary>
		/// Assigned once in the static constructor and shared by all instances for the entry, exit
		/// and fatal messages.
		/// </summary>
		private static readonly object Log;
	}
}

/*
 * Part of ModuleAPI that serves catalogue lists (manufacturers, module categories, modules, action
 * converters) from Data, and passes region, GUI and patient requests to Connection.NoahClient,
 * keyed by Connection.InstanceId. SetModuleId stores the connected module, and the ModuleAlias
 * setter may replace it with an alias of the same module type. GetEffectiveModuleId picks between
 * the two, and Manufacturer derives its module type from the upper 16 bits of that id. Patient
 * identification writes depend on both CurrentPatient and Manufacturer. A successful
 * SetPatientByInfo resets CurrentPatient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Privevex.Noah.ClientIF;
using System.Reflection;

namespace Privevex.Noah.Modules
{
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
		/// <summary>
		/// Asked from the client on every read; nothing is cached here.
		/// </summary>
		public int RegionId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30242), MethodBase.GetCurrentMethod().Name);
					}
					// Every public member calls ThrowIfNotInitialized before using Connection, and any
					// exception is logged and rethrown unchanged.
					this.ThrowIfNotInitialized();
					return this.Connection.NoahClient.GetRegionId(this.Connection.InstanceId);
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30266), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first manufacturer whose ModuleTypeId matches the effective module's type,
		/// or null when none does.
		/// </summary>
		public Manufacturer Manufacturer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30290), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					// Shift binds tighter than the mask, so this is (id >> 16) & 0xFFFF: for
					// 0x00030007 the shift gives 3 and the mask keeps 3. The mask also keeps the
					// result in 0..65535 when a negative id sign-extends during the shift.
					int moduleTypeId = this.GetEffectiveModuleId() >> 16 & 0xFFFF;
					foreach (Manufacturer manufacturer in this.Data.GetManufacturers())
					{
						if (manufacturer.ModuleTypeId == moduleTypeId)
						{
							return manufacturer;
						}
					}
					// PutInfoByPatientID and DeleteInfoByPatientID read ModuleTypeId straight from
					// this result.
					return null;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30314), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		public Manufacturers Manufacturers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30338), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					return this.Data.GetManufacturers();
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30362), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		/// <summary>
		/// Returns false when the client returns no alias list, or when no alias yields a non-null
		/// id list. Otherwise only the first alias with a non-null list is consulted, and the
		/// result is whether that list holds an entry with AlId equal to aliasId. Later aliases are
		/// never checked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool CanUseAlias(int aliasId)
		{
			int instanceId = this.Connection.InstanceId;
			List<IModuleAlias> moduleAliases = this.Connection.NoahClient.GetModuleAliases(instanceId);
			if (moduleAliases == null)
			{
				return false;
			}
			IModuleAlias moduleAlias = moduleAliases.Find(delegate(IModuleAlias ma)
			{
				return ma.CanReplaceManModIds(instanceId) != null;
			});
			if (moduleAlias == null)
			{
				return false;
			}
			if (moduleAlias.CanReplaceManModIds(instanceId) == null)
			{
				return false;
			}
			return moduleAlias.CanReplaceManModIds(instanceId).Any(delegate(IManufacModulIds manMod)
			{
				return manMod.AlId == aliasId;
			});
		}

		/// <summary>
		/// Reads the stored alias; 0 means no alias is set.
		/// </summary>
		public int ModuleAlias
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30386), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					return moduleAlias;
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30410), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
			// A nonzero alias must pass three checks in order: it exists in Modules, it has the
			// connected module's ModuleTypeId, and CanUseAlias allows it. A failed check throws
			// InvalidOperationException before the field changes, so the previous alias stays.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				bool found = default(bool);
				bool sameModuleType = default(bool);
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30434), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					// Zero clears the alias, and the client is told the connected module id
					// instead. GetEffectiveModuleId then falls back to connectedModuleId.
					if (0 == value)
					{
						moduleAlias = value;
						this.Connection.NoahClient.SetModuleAlias(this.Connection.InstanceId, connectedModuleId);
					}
					else
					{
						found = false;
						sameModuleType = false;
						// Stops at the first module with this id, so sameModuleType reflects only
						// that module.
						foreach (Module module in this.Modules)
						{
							if (value == module.ModuleId)
							{
								found = true;
								if (module.ModuleTypeId == connectedModule.ModuleTypeId)
								{
									sameModuleType = true;
								}
								break;
							}
						}
						if (!found)
						{
							throw new InvalidOperationException(Strings.Get(30458));
						}
						if (!sameModuleType)
						{
							throw new InvalidOperationException(Strings.Get(30516));
						}
						if (!this.CanUseAlias(value))
						{
							throw new InvalidOperationException(Strings.Get(30566));
						}
						// The field is set before the client call, so if SetModuleAlias throws,
						// the new alias stays set locally.
						moduleAlias = value;
						this.Connection.NoahClient.SetModuleAlias(this.Connection.InstanceId, moduleAlias);
					}
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30632), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		/// <summary>
		/// Keeps the id and its Module together. connectedModule is null when the id is not in
		/// Modules. The lookup goes through the Modules getter, which requires initialization.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetModuleId(int moduleId)
		{
			connectedModuleId = moduleId;
			connectedModule = this.FindModule(moduleId);
		}

		/// <summary>
		/// A nonzero alias wins. With connected 0x00030007 and alias 0x00030009 this returns
		/// 0x00030009; with alias 0 it returns 0x00030007. Manufacturer, and through it the patient
		/// identification calls, use this value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetEffectiveModuleId()
		{
			if (moduleAlias != 0)
			{
				return moduleAlias;
			}
			return connectedModuleId;
		}

		/// <summary>
		/// Linear scan that returns the first module with a matching ModuleId, or null if there is
		/// none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Module FindModule(int moduleId)
		{
			Module result = null;
			foreach (Module module in this.Modules)
			{
				if (moduleId == module.ModuleId)
				{
					result = module;
					break;
				}
			}
			return result;
		}

		public ModuleCategories ModuleCategories
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30656), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					return this.Data.GetModuleCategories();
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30680), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		public Modules Modules
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30704), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					return this.Data.GetModules();
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30728), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		public ActionConverters ActionConverters
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30752), MethodBase.GetCurrentMethod().Name);
					}
					this.ThrowIfNotInitialized();
					return this.Data.GetActionConverters();
				}
				catch (Exception ex)
				{
					logger.Error(ex);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(Strings.Get(30776), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}

		/// <summary>
		/// The record is keyed by the current patient's id and by the module type of the
		/// manufacturer matched through the effective module id, so setting an alias changes that
		/// key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PutInfoByPatientID(string identification)
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30800), MethodBase.GetCurrentMethod().Name);
				}
				this.ThrowIfNotInitialized();
				PutPatientIdentification(this.Connection.NoahClient, this.Connection.InstanceId, this.CurrentPatient.Id, this.Manufacturer.ModuleTypeId, identification);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30824), MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Uses the same patient and module type key as PutInfoByPatientID, so a delete reaches the
		/// record a put made under the same alias state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteInfoByPatientID(string identification)
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30848), MethodBase.GetCurrentMethod().Name);
				}
				this.ThrowIfNotInitialized();
				DeletePatientIdentification(this.Connection.NoahClient, this.Connection.InstanceId, this.CurrentPatient.Id, this.Manufacturer.ModuleTypeId, identification);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30872), MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Returns the client's result unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool StartNoahGUI()
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30896), MethodBase.GetCurrentMethod().Name);
				}
				this.ThrowIfNotInitialized();
				return this.Connection.NoahClient.StartGUI(this.Connection.InstanceId);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30920), MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// patientId comes straight from the client. When the client reports a switch,
		/// CurrentPatient is set to null, so code reading it afterwards does not get the patient
		/// from before the switch. On false, CurrentPatient is left as it was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPatientByInfo(int[] patientInfo, out int patientId)
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30944), MethodBase.GetCurrentMethod().Name);
				}
				this.ThrowIfNotInitialized();
				bool switched = this.Connection.NoahClient.SetPatientIDByInfo(this.Connection.InstanceId, patientInfo, out patientId);
				if (switched)
				{
					this.CurrentPatient = null;
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30968), MethodBase.GetCurrentMethod().Name);
				}
			}
		}

		/// <summary>
		/// Pure lookup: patientInfo goes through as an untyped object, the ids come back through
		/// the out parameter, and no state here changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetPatientIDsByInfo(object patientInfo, out int[] patientIds)
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(30992), MethodBase.GetCurrentMethod().Name);
				}
				this.ThrowIfNotInitialized();
				return this.Connection.NoahClient.GetPatientIDsByInfo(this.Connection.InstanceId, patientInfo, out patientIds);
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(Strings.Get(31016), MethodBase.GetCurrentMethod().Name);
				}
			}
		}
	}
}

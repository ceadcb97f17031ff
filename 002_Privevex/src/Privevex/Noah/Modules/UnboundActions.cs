using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules {
	/// <summary>
	/// <para>Provides strongly typed sorted collection of UnboundActions with thread-safe access.</para>
	/// <para>Developers can access collections of unbound actions and read into object properties via defined getters.</para>
	/// </summary>
	public sealed class UnboundActions : NoahSortedObjectCollection<UnboundAction> {
		private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Creates an empty collection of unbound actions for current user.
		/// </summary>
		public UnboundActions()
			: base() {
		}

		/// <summary>
		/// Copy constructor required for Clone and Filter. Unlike other variables, unbound actions references are the same between copies.
		/// </summary>
		/// <param name="clone">The <see cref="UnboundActions"/> object to copy.</param>
		internal UnboundActions(UnboundActions clone)
			: base() {
			// Only the lists are copied; both collections share the same UnboundAction instances,
			// so a change to an element is seen through either copy.
			if(clone.items != null)
				items = new List<UnboundAction>(clone.items);
			if(clone.filteredItems != null)
				filteredItems = new List<UnboundAction>(clone.filteredItems);
		}

		/// <summary>
		/// Indexer allows using square brackets to access the collection.
		/// </summary>
		/// <param name="index">Index.</param>
		/// <returns>UnboundAction object at index in collection.</returns>
		public new UnboundAction this[ int index ] {
			get {
				return base[ index ];
			}
		}

		private static void ValidateObject(UnboundAction item) {
			// Description must have 1 to 64 characters, e.g. 64 passes and 65 throws; a null
			// DataType would otherwise fail later when its Format and Code are read.
			if(string.IsNullOrEmpty(item.Description))
				throw new InvalidOperationException("Unbound action description is missing.");
			if(item.Description.Length > 64)
				throw new InvalidOperationException("Unbound action description must not exceed 64 characters.");
			if(item.DataType == null)
				throw new InvalidOperationException("Unbound action data type is missing.");
		}

		/// <summary>
		/// Add new unbound action to collection. Object's properties are sent to server and returned updated by unique action id. If object is invalid or action cannot be created, relevant exception is thrown.
		/// </summary>
		/// <param name="item">Reference to new collection member.</param>
		/// <exception cref="ArgumentNullException">Thrown when <b>item</b> is null.</exception>
		/// <exception cref="InvalidOperationException">Thrown when <b>item</b> has invalid properties or new unbound action cannot be created.</exception>
		public void Add(UnboundAction item) {
			try {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAIAGTBWTLeICGj, MethodInfo.GetCurrentMethod().Name);
				
				if(item == null) {
					_log.Error(Defines.S_BSkCECAHBSAXKIUEXkORM);
					throw new ArgumentNullException(Defines.S_BSkCECAHBSAXKIUEXkORa, Defines.S_BSkCECAHBSAXKIUEXkORO);
				}
				// Validation runs before any client access, so an invalid item never reaches the
				// server.
				ValidateObject(item);

				// Creation needs a client and a current user for this instance; either missing
				// raises InvalidOperationException before any remote call.
				Privevex.Noah.ClientIF.INoahClient client = ModuleProcessHolder.GetInstance().NoahClient;
				if(client == null) {
					_log.Error(Defines.S_BSkCECAHBSAXKIUEXkORe);
					throw new InvalidOperationException(Defines.S_BSkCECAHBSAXKIUEXkOSA);
				}
				if(client.CurrentUser(ModuleProcessHolder.GetInstance().InstanceId) == null) {
					_log.Error(Defines.S_BSkCECAHBSAXKIUEXkOSS);
					throw new InvalidOperationException(Defines.S_BSkCECAHBSAXKIUEXkOTW);
				}

				// call noah client to add new unbound action
				int addedUnboundActionId;
				// ModuleId comes from the running module, not from the item, so the new action is
				// always owned by the caller; that owner is what BelongsToCurrentModule is later checked
				// against.
				client.AddUnBoundAction(ModuleProcessHolder.GetInstance().InstanceId, item.Description, item.DeviceType, item.DataType.Format, item.DataType.FormatExt, ModuleProcessHolder.GetInstance().ModuleId, item.DataType.Code, item.GetPublicData(),
				                        item.GetPrivateData(), item.ReferencedActions, item.Hidden, item.ActionGroup, out addedUnboundActionId);
				if(_log.IsInfoEnabled)
					_log.InfoFormat(Defines.S_BSkCECAHBSAXKIUUYZM, addedUnboundActionId);

				// The list is re-read from the client and searched from the end for the returned
				// id, so the local object wraps the client's stored action rather than the
				// caller's item. If no match is found, FindLast yields null and the next line
				// throws, which the catch below logs and rethrows.
				IUnBoundAction addedIUnboundAction = client.GetUnBoundActions(ModuleProcessHolder.GetInstance().InstanceId).FindLast(noahObject => addedUnboundActionId == noahObject.ID(ModuleProcessHolder.GetInstance().InstanceId));
				int id = addedIUnboundAction.ID(ModuleProcessHolder.GetInstance().InstanceId);
				// The wrapper is appended only when the found id equals the one the client
				// reported; any mismatch is logged with both ids and raised as an error.
				if(addedUnboundActionId == id) {
					UnboundAction unboundAction = new UnboundAction(addedIUnboundAction, this);
					base.Add(unboundAction);
				}
				else {
					_log.ErrorFormat(Defines.S_BSkCECAHBSAXKIVAcM, addedUnboundActionId, id);
					throw new InvalidOperationException(Defines.S_BSkCECAHBSAXKIVBEW);
				}
			}
			catch(Exception ex) {
				_log.Error(ex);
				throw;
			}
			finally {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAHGJCIHXTSDQMJH, MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Add new unbound action to collection. No remote call to Noah server is made.
		/// </summary>
		/// <param name="unboundAction">Reference to new collection member</param>
		internal void AddLocal(UnboundAction unboundAction) {
			try {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAIJJMHfIF, MethodInfo.GetCurrentMethod().Name);

				// AddLocal takes the lock itself, while Add relies on base.Add for thread safety.
				lock(syncRoot) {
					if(_log.IsDebugEnabled)
						_log.DebugFormat(Defines.S_BSkCECAHBSAXKIVCN, unboundAction.Id);

					base.Add(unboundAction);
				}
			}
			catch(Exception ex) {
				// Failures here are logged as fatal and rethrown, unlike Add, which logs them as
				// errors.
				_log.Fatal(ex);
				throw;
			}
			finally {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAHGJCIHXTSDQMJH, MethodInfo.GetCurrentMethod().Name);
			}
		}

		private UnboundActions GetDependents(UnboundAction unboundAction) {
			// Dependents are gathered into a new collection through AddLocal, so the client is
			// never contacted.
			UnboundActions result = new UnboundActions();
			List<UnboundAction> actions = GetDependents(unboundAction, false);
			foreach(UnboundAction action in actions) {
				result.AddLocal(action);
			}
			return result;
		}

		/// <summary>
		/// With count true the scan returns as soon as one referrer is found, so the result holds
		/// at most one entry. An action that lists its own id is skipped and never counts as its
		/// own dependent. Actions with a null or empty ReferencedActions array are ignored.
		/// </summary>
		private List<UnboundAction> GetDependents(UnboundAction unboundAction, bool returnAtFirst) {
			List<UnboundAction> result = new List<UnboundAction>();
			int itemCount = Count;
			// Iterates over items, the unfiltered backing list, so dependents hidden by a filter
			// still block removal.
			for(int i = 0; i < itemCount; i++) {
				UnboundAction otherAction = items[i];
				if(otherAction.ReferencedActions != null && otherAction.ReferencedActions.Length > 0 && unboundAction.Id != otherAction.Id) {
					foreach(int id in otherAction.ReferencedActions) {
						if(unboundAction.Id == id) {
							result.Add(otherAction);
							if(returnAtFirst) {
								return result;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Remove an unbound action from collection by the specified index.
		/// </summary>
		/// <param name="index">The index in the collection.</param>
		/// <exception cref="InvalidOperationException">Thrown when unbound action is not owned by the current module, or is referenced by other unbound actions and cannot be removed.</exception>
		public void RemoveAt(int index) {
			try {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAIQLHhbRIK, MethodInfo.GetCurrentMethod().Name);

				lock(syncRoot) {
					int moduleId = ModuleProcessHolder.GetInstance().ModuleId;
					int ownerModuleId = base[ index ].ModuleId;

					// remove unboundaction
					if(base[ index ].BelongsToCurrentModule()) {
						// Passing true stops at the first referring action, so only zero versus
						// non-zero is meaningful here. The remote removal below is never attempted
						// while another action in this collection still lists this id.
						if(GetDependents(base[ index ], true).Count > 0) {
							throw new InvalidOperationException("Unbound action is referenced by other unbound actions and cannot be removed.");
						}
						else {
							UnboundAction unboundAction = base[ index ];
							// The client object is removed before the local entry; if the remote
							// call throws, the collection keeps the action and still matches the
							// client.
							unboundAction._unboundAction.Remove(ModuleProcessHolder.GetInstance().InstanceId);
							// Index is unchanged between the lookup and here because the whole
							// sequence runs under syncRoot.
							base.RemoveAt(index);
							if(_log.IsInfoEnabled)
								_log.InfoFormat(Defines.S_BSkCECAHBSAXKIWxg, unboundAction.Id);
						}
					}
					else {
						throw new InvalidOperationException(string.Format(Defines.S_BSkCECAHBSAXKIWo, moduleId, ownerModuleId));
					}
				}
			}
			catch(Exception ex) {
				_log.Fatal(ex);
				throw;
			}
			finally {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAHGJCIHXTSDQMJH, MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Remove an unbound action from collection by its Id.
		/// </summary>
		/// <param name="actionId">The unique Id of <see cref="UnboundAction"/> object.</param>
		/// <exception cref="InvalidOperationException">Thrown when unbound action is not owned by the current module, or is referenced by other unbound actions and cannot be removed.</exception>
		public void Remove(int actionId) {
			UnboundAction unboundAction;
			try {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAIWQM, MethodInfo.GetCurrentMethod().Name);

				lock(syncRoot) {
					// Looks up the action and runs the owner and dependent checks under the same
					// lock, so no other thread can add a referrer in between.
					unboundAction = Get(actionId, false);
					int moduleId = ModuleProcessHolder.GetInstance().ModuleId;
					int ownerModuleId = unboundAction.ModuleId;
					if(unboundAction.BelongsToCurrentModule() == false) {
						throw new InvalidOperationException(string.Format(Defines.S_BSkCECAHBSAXKIXDADW, moduleId, ownerModuleId));
					}

					if(GetDependents(unboundAction, true).Count > 0) {
						throw new InvalidOperationException("Unbound action is referenced by other unbound actions and cannot be removed.");
					}
					else {
						int id = unboundAction.Id;
						unboundAction._unboundAction.Remove(ModuleProcessHolder.GetInstance().InstanceId);
						// Removal goes by the id read before the remote removal, in case the
						// object no longer reports it afterwards.
						base.Remove(unboundAction.Id);
						if(_log.IsInfoEnabled)
							_log.InfoFormat(Defines.S_BSkCECAHBSAXKIXEcW, id);
					}
				}
			}
			catch(Exception ex) {
				_log.Fatal(ex);
				throw;
			}
			finally {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAHGJCIHXTSDQMJH, MethodInfo.GetCurrentMethod().Name);
			}
		}

		/// <summary>
		/// Local removal only: no ownership, dependent or client checks are made; returns whether
		/// the item was present.
		/// </summary>
		internal bool Remove(UnboundAction item) {
			bool result;
			try {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAIZOGhcJLaKaE, MethodInfo.GetCurrentMethod().Name);

				lock(syncRoot) {
					result = base.Remove(item);
					if(_log.IsInfoEnabled)
						_log.InfoFormat(Defines.S_BSkCECAHBSAXKIYRN, result);
				}
			}
			catch(Exception ex) {
				_log.Fatal(ex);
				throw;
			}
			finally {
				if(_log.IsDebugEnabled)
					_log.DebugFormat(Defines.S_BSkCEbAGHDBgAHGJCIHXTSDQMJH, MethodInfo.GetCurrentMethod().Name);
			}
			return result;
		}
	}
}

/*
 * Exposes the module's view of the current client context: launching a module with an optional
 * action, and reading the current patient, session, user, action list, action categories, language
 * id and edit setting. Each public member runs ThrowIfNotInitialized first and then hands off to
 * helpers that reach the client core, either through the service instance or through
 * ModuleProcessHolder.GetInstance(). Patient and user are cached in fields after the first
 * non-null read, and the session is derived from the cached patient. The action list, categories,
 * language id and edit flag are fetched again on every read. A static helper picks a launcher path
 * from either a file check or a registry value.
 */
namespace Privevex.Noah.Modules
{
	using System;
	using Privevex.Noah.ClientIF;
	using Microsoft.Win32;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	public sealed partial class ModuleAPI : MarshalByRefObject, IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		static string GetLauncherPath()
		{
			// When the file at the first encoded path exists, a fixed encoded path is returned
			// without touching the registry; otherwise the path comes from a value under
			// HKEY_LOCAL_MACHINE.
			string launcherPath;
			if (!FileExists(EncodedStrings.Default.Get(29004)))
			{
				// The as cast yields null when the value read is null or not a string, so the
				// method can return null.
				launcherPath = ReadRegistryValue(RegistryHive.LocalMachine, EncodedStrings.Default.Get(29104), EncodedStrings.Default.Get(29166)) as string;
			}
			else
			{
				launcherPath = EncodedStrings.Default.Get(29054);
			}
			return launcherPath;
		}
		/// <summary>
		/// NoInlining on each member keeps MethodBase.GetCurrentMethod() reporting that member
		/// itself, so the entry and exit log lines carry its own name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LaunchWithAction(Module module, Action action)
		{
			// Every public entry follows the same pattern: debug logging of entry and exit,
			// ThrowIfNotInitialized before any work, and any exception logged as Fatal and then
			// rethrown unchanged to the caller.
			try
			{
				// The IsDebugEnabled guard skips decoding the format string and the reflection
				// call when debug logging is off.
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29410), MethodBase.GetCurrentMethod().Name);
				}
				ThrowIfNotInitialized();
				// A null action launches the module with a null action id; otherwise GetActionId
				// turns the action into its id, which goes with the module to LaunchModule.
				int? actionId = action == null ? (int?)null : GetActionId(action);
				LaunchModule(actionId, EncodedStrings.Default.Get(29434), module);
			}
			catch (Exception exception)
			{
				logger.Fatal(exception);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29440), MethodBase.GetCurrentMethod().Name);
				}
			}
		}
		/// <summary>
		/// Same flow as LaunchWithAction, but the id comes from GetUnboundActionId and a different
		/// encoded string is passed to LaunchModule.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LaunchWithUnboundAction(Module module, UnboundAction action)
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29464), MethodBase.GetCurrentMethod().Name);
				}
				ThrowIfNotInitialized();
				int? actionId = action == null ? (int?)null : GetUnboundActionId(action);
				LaunchModule(actionId, EncodedStrings.Default.Get(29488), module);
			}
			catch (Exception exception)
			{
				logger.Fatal(exception);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29494), MethodBase.GetCurrentMethod().Name);
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void EnableeTONA()
		{
			try
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29518), MethodBase.GetCurrentMethod().Name);
				}
				// Apart from the logging, the only work this method does is the
				// ThrowIfNotInitialized call.
				ThrowIfNotInitialized();
			}
			catch (Exception exception)
			{
				logger.Fatal(exception);
				throw;
			}
			finally
			{
				if (logger.IsDebugEnabled)
				{
					logger.DebugFormat(EncodedStrings.Default.Get(29542), MethodBase.GetCurrentMethod().Name);
				}
			}
		}
		public ActionCategories ActionCategories
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29566), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// GetActionCategoriesSource supplies the input, GetActionCategories converts
					// it, and the result is cast; every read repeats the whole lookup.
					return (ActionCategories)GetActionCategories(GetActionCategoriesSource());
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29590), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}
		public ReadOnlyCollection<Action> ActionCollection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ReadOnlyCollection<Action> result;
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29614), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// The list is rebuilt on every read, with no caching; the Actions container is
					// created first because it is passed into each new Action.
					Actions actions = new Actions();
					// The client core is reached through ModuleProcessHolder.GetInstance(), and
					// its instance id and the value from GetActionCollectionFilter are passed
					// along with the request.
					IEnumerable<IAction> clientActions = ModuleProcessHolder.GetInstance().NoahClient.GetActionCollection(ModuleProcessHolder.GetInstance().InstanceId, GetActionCollectionFilter());
					foreach (IAction current in clientActions)
					{
						// Actions the client marks as removed for this instance id are skipped, so
						// they never appear in the result.
						if (!current.IsRemoved(ModuleProcessHolder.GetInstance().InstanceId))
						{
							actions.AddLocal(new Action(current, actions));
						}
					}
					// The container's contents are copied into a plain list, and a read-only
					// wrapper over that copy is returned, so callers cannot add or remove entries.
					List<Action> list = new List<Action>();
					foreach (Action item in actions)
					{
						list.Add(item);
					}
					result = list.AsReadOnly();
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29638), MethodBase.GetCurrentMethod().Name);
					}
				}
				return result;
			}
		}
		public Patient CurrentPatient
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29662), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// The patient is fetched once and cached in
					// currentPatient; later calls return the cached object
					// without asking the client core again. While the core reports no patient,
					// nothing is cached, so the next call asks again.
					if (currentPatient == null && GetCurrentPatient(GetNoahClient(GetServiceInstance()), GetInstanceId(GetServiceInstance())) != null)
					{
						// The client core is queried again here for the object to wrap, separately
						// from the query in the condition above.
						currentPatient = new Patient((IPatient)GetCurrentPatient(GetNoahClient(GetServiceInstance()), GetInstanceId(GetServiceInstance())));
						if (logger.IsDebugEnabled)
						{
							logger.DebugFormat(EncodedStrings.Default.Get(29686), GetPatientId(currentPatient));
							logger.DebugFormat(EncodedStrings.Default.Get(29720), GetPatientNumber(currentPatient));
							logger.DebugFormat(EncodedStrings.Default.Get(29762), GetPatientFirstName(currentPatient));
							logger.DebugFormat(EncodedStrings.Default.Get(29810), GetPatientLastName(currentPatient));
							logger.DebugFormat(EncodedStrings.Default.Get(29860), currentPatient.BirthDate);
						}
					}
					return currentPatient;
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29906), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				// The private setter writes the cache field directly; setting it to null makes the
				// next read query the client core again.
				currentPatient = value;
			}
		}
		public Session CurrentSession
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29930), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// Reading CurrentPatient goes through its getter, so it may fill the patient
					// cache and writes its own entry and exit log lines; with no patient the
					// session is null.
					if (CurrentPatient == null)
					{
						return null;
					}
					// The session is taken from the patient object on each read and is not cached
					// here.
					return (Session)GetPatientCurrentSession(CurrentPatient);
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29954), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}
		public User CurrentUser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(29978), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// Same caching rule as the patient: the user is read once and kept in
					// currentUser. A null user from the core leaves the
					// field null, and the next call asks again.
					if (currentUser == null && GetCurrentUser(GetNoahClient(GetServiceInstance()), GetInstanceId(GetServiceInstance())) != null)
					{
						// As with the patient, the client core is queried a second time to get the
						// object that is wrapped.
						currentUser = new User((IUser)GetCurrentUser(GetNoahClient(GetServiceInstance()), GetInstanceId(GetServiceInstance())));
						if (logger.IsDebugEnabled)
						{
							logger.DebugFormat(EncodedStrings.Default.Get(30002), GetUserInitials(currentUser));
							logger.DebugFormat(EncodedStrings.Default.Get(30042), GetUserFullName(currentUser));
						}
					}
					return currentUser;
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30074), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				// Writing null here clears the cached user, so the next read queries the client
				// core again.
				currentUser = value;
			}
		}
		public bool EditOldActionsAllowed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30098), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// The value is read from the service instance on every call, and nothing is
					// kept here.
					return GetEditOldActions(GetServiceInstance());
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30122), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}
		public bool eTONAInstalled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30146), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// After the initialization check, this getter returns false in every case.
					return false;
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30170), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}
		public int LanguageId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				try
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30194), MethodBase.GetCurrentMethod().Name);
					}
					ThrowIfNotInitialized();
					// The language id is requested from the client core with this instance id on
					// every read.
					return GetLanguageId(GetNoahClient(GetServiceInstance()), GetInstanceId(GetServiceInstance()));
				}
				catch (Exception exception)
				{
					logger.Fatal(exception);
					throw;
				}
				finally
				{
					if (logger.IsDebugEnabled)
					{
						logger.DebugFormat(EncodedStrings.Default.Get(30218), MethodBase.GetCurrentMethod().Name);
					}
				}
			}
		}
	}
}

using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// The sessions in the system.
	/// </summary>
	public sealed class Sessions : NoahSortedObjectCollectionWithChain<Session, Patient>
	{
		#region Implementation fields

		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private SessionFilter filter;
		readonly private object _lockerfilter = new object();

		#endregion

		#region Constructors

		internal Sessions()
		{
		}

		internal Sessions(Patient parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Copies the filter reference and a fresh list of the items, so adding or removing
		/// sessions in the copy leaves the original list unchanged.
		/// </summary>
		internal Sessions(Sessions clone)
		{
			this.filter = clone.filter;
			if (clone.items != null)
			{
				this.items = new List<Session>(clone.items);
			}
			this.Parent = clone.Parent;
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Go through each session and re-apply the specified filter.
		/// </summary>
		/// <param name="filter">The filter to apply to each session.</param>
		internal void ApplyFilter(SessionFilter filter)
		{
			// The setter already holds this lock when it calls here; Monitor locks are re-entrant,
			// so the nested lock does not deadlock.
			lock (_lockerfilter)
			{

				// set the filter of the sessions collection
				this.filter = filter;

				foreach (Session aSession in this)
				{
					// Sessions without an action list are skipped and keep no predicate.
					if (aSession.Actions == null)
					{
						continue;
					}

					if (filter != null)
					{
						if (Log.IsInfoEnabled)
						{
							Log.InfoFormat("Applying filter on Module {0}", filter.Module == null ? -1 : filter.Module.Id);

							if (filter.DataTypes != null)
							{
								Log.InfoFormat("Applying filter on DataTypes - count: {0}", filter.DataTypes.Count);
								foreach (DataType aDataType in filter.DataTypes)
								{
									Log.InfoFormat("DatType code:{0},format:{1}", aDataType.Code, aDataType.Format);
								}
							}
							Log.Info("Applying filter on Actions");
						}

						// Each action list gets the predicate bound to the Filter instance at this
						// moment; a later filter change reaches the lists only through another
						// call to this method.
						aSession.Actions.FilterPredicate = Filter.Invoke;
					}
					else
					{
						Log.Info("Reseting Filter on Actions");
						aSession.Actions.FilterPredicate = null;
					}
				}
			}
		}


		#endregion
				#region Properties

		/// <summary>
		/// Gets or sets the filter that determines which actions and data types are included in the Sessions object.
		/// </summary>
		/// <value>Controls what actions/data types are included in the API</value>
		public SessionFilter Filter
		{
			get
			{
				lock (_lockerfilter)
				{
					return this.filter;
				}
			}
			set
			{
				lock (_lockerfilter)
				{
					// A filter with neither a module nor data types is treated the same as null
					// and clears every predicate.
					if (value == null)
					{
						this.ApplyFilter(null);
						this.filter = null;
					}
					else if (value.Module != null)
					{
						// The filter receives this collection before any action list starts using
						// its Invoke predicate.
						value.Parent = this;
						this.filter = value;
						this.ApplyFilter(value);
					}
					else if (value.DataTypes != null)
					{
						value.Parent = this;
						this.filter = value;
						this.ApplyFilter(value);
					}
					else
					{
						this.ApplyFilter(null);
						this.filter = null;
					}
				}
			}
		}

		#endregion
	}
}

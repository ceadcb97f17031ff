using log4net;

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// Represents an action filter used for session notifications.
	/// </summary>
	public sealed class SessionFilter
	{
		#region Class Members

		private static readonly ILog logger = LogManager.GetLogger(
			System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region Member Variables

		private Sessions parent;
		private DataTypes dataTypes;
		private Module module;

		#endregion

		#region Methods

		/// <summary>
		/// Resets the filter to it default filter state which means no filter.
		/// </summary>
		public void Reset()
		{
			this.dataTypes = null;
			this.module = null;

			if (this.Parent != null && this.Parent.Parent != null)
			{
				// The sessions drop the filter, so every action shows again.
				this.Parent.ApplyFilter(null);
			}
		}

		/// <summary>
		/// Makes a deep copy of the filter.
		/// </summary>
		public SessionFilter Copy()
		{
			SessionFilter sessionFilter = new SessionFilter();
			// Module and each DataType are rebuilt through their copy constructors, so changing
			// the copy leaves this filter untouched; Parent is not carried over.
			sessionFilter.module = this.module != null ? new Module(this.module) : null;					
			if (this.dataTypes != null)
			{
				sessionFilter.dataTypes = new DataTypes();
				foreach (DataType dataType in this.dataTypes)
				{								
					sessionFilter.dataTypes.Add(new DataType(dataType));
				}
			}

			return sessionFilter;
		}
		
		#endregion	

		#region Properties

		/// <summary>
		/// Gets or sets a set of DataTypes to filter session notifications on.
		/// </summary>
		public DataTypes DataTypes 
		{
			get { return this.dataTypes; }
			
			set 
			{ 
				this.dataTypes = value; 

				if (this.Parent != null)
				{
					// Any change detaches the filter from its owning Sessions, so a filter must be
					// added again after it is edited.
					this.Parent.ApplyFilter(null);
				}
			}
		}

		/// <summary>
		/// Gets or sets a module to filter session notifications on.
		/// </summary>
		public Module Module
		{
			get { return this.module; }
			
			set 
			{ 
				this.module = value; 

				if (this.Parent != null)
				{
					this.Parent.ApplyFilter(null);
				}
			}
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Passes only when the module matches (if set) and, with data types set, some entry has
		/// the same code and a nonzero equal format; an empty set rejects everything.
		/// </summary>
		internal bool Invoke(Action action)
		{
			bool result = true;
			
			if (this.module != null)
				if (this.module.ModuleId != action.ModuleId)
					return false;

			if (this.dataTypes != null)
			{	
				result = false;

				foreach (DataType dataType in this.dataTypes)
				{
					if (action.DataType.Code != dataType.Code)
						continue;

					// An entry with format zero never matches, even when its code does.
					if (dataType.Format == 0)
						continue;

					result = (action.DataType.Format == dataType.Format);
					
					if (result == true)
						break;
				}
			}

			return result;
		}

		internal Sessions Parent
		{
			get { return this.parent; }
			set { this.parent = value; }
		}
		#endregion
	}
}

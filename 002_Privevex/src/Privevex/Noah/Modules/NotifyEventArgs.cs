namespace Privevex.Noah.Modules
{
	/// <summary>
	/// Provides data for the module's notify event.
	/// </summary>
	public class NotifyEventArgs : System.EventArgs
	{
		private NotificationType notification;
		/// <summary>
		/// All identifiers stay zero unless set from within this assembly, so a zero value means it
		/// was not supplied for this notification.
		/// </summary>
		private int actionId		= 0;
		private int sessionId		= 0;
		private int moduleId		= 0;
		private int manufacturerId	= 0;

		/// <summary>
		/// Gets the Notification type.
		/// </summary>
		public NotificationType Notification 
		{
			// Not explicitly initialised, so it holds the default enum value until set.
			get { return this.notification; }
			internal set { this.notification = value; }
		}

		/// <summary>
		/// Gets the ActionId.
		/// </summary>
		public int ActionId 
		{
			get { return this.actionId; }
			internal set { this.actionId = value; }
		}

		/// <summary>
		/// Gets the SessionId.
		/// </summary>
		public int SessionId 
		{
			get { return this.sessionId; }
			internal set { this.sessionId = value; }
		}

		/// <summary>
		/// Gets the ModuleId.
		/// </summary>
		public int ModuleId 
		{
			get { return this.moduleId; }
			internal set { this.moduleId = value; }
		}

		/// <summary>
		/// Gets the ManufacturerId.
		/// </summary>
		public int ManufacturerId 
		{
			get { return this.manufacturerId; }
			internal set { this.manufacturerId = value; }
		}
	}
}

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// The names of an action's fields, under which Action records which fields it holds. Each
	/// key is the field's own name, as Action.Update reads them.
	/// </summary>
	internal sealed class NoahProperty
	{
		internal static readonly NoahProperty UserActionCreateDate = new NoahProperty("UserActionCreateDate");
		internal static readonly NoahProperty UserActionLastModifiedDate = new NoahProperty("UserActionLastModifiedDate");
		internal static readonly NoahProperty UserActionUserInitials = new NoahProperty("UserActionUserInitials");
		internal static readonly NoahProperty UserActionModuleID = new NoahProperty("UserActionModuleID");
		internal static readonly NoahProperty UserActionDescription = new NoahProperty("UserActionDescription");
		internal static readonly NoahProperty UserActionDeviceType = new NoahProperty("UserActionDeviceType");
		internal static readonly NoahProperty UserActionDataType = new NoahProperty("UserActionDataType");
		internal static readonly NoahProperty UserActionHidden = new NoahProperty("UserActionHidden");
		internal static readonly NoahProperty UserActionActionGroup = new NoahProperty("UserActionActionGroup");
		internal static readonly NoahProperty UserActionPrivateData = new NoahProperty("UserActionPrivateData");
		internal static readonly NoahProperty UserActionRawData = new NoahProperty("UserActionRawData");
		internal static readonly NoahProperty UserActionReferencedActionIDs = new NoahProperty("UserActionReferencedActionIDs");

		/// <summary>
		/// The constructor is private, so the twelve fields above are the only instances; two
		/// NoahProperty values name the same field exactly when they are the same reference.
		/// </summary>
		private NoahProperty(string key)
		{
			Key = key;
		}

		/// <summary>
		/// The private setter is used only by the constructor, so a key never changes after
		/// creation.
		/// </summary>
		internal string Key { get; private set; }
	}
}

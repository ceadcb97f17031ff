using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	public sealed partial class UnboundAction
	{
		/// <summary>
		/// A new unbound action, not yet stored: the module fills it and adds it to the unbound
		/// actions.
		/// </summary>
		public UnboundAction()
		{
		}

		/// <summary>
		/// An unbound action stored in Noah: its fields are read in one call, its data when first
		/// asked for.
		/// </summary>
		internal UnboundAction(IUnBoundAction unboundAction, UnboundActions parent)
		{
			_unboundAction = unboundAction;
			_parent = parent;
			RetrieveProperties();
		}

		/// <summary>
		/// A copy of the unbound action, with the same stored action but in no collection, so its
		/// setters change only the copy; Update then stores the changes in one call.
		/// </summary>
		internal UnboundAction(UnboundAction other)
		{
			_unboundAction = other._unboundAction;
			Id = other.Id;
			_isArchived = other._isArchived;
			_createDate = other._createDate;
			_actionGroup = other._actionGroup;
			_lastModifiedDateTime = other._lastModifiedDateTime;
			_description = other._description;
			_deviceType = other._deviceType;
			_bIsHidden = other._bIsHidden;
			_moduleId = other._moduleId;
			_dataType = other._dataType == null ? null : other._dataType.Copy();
			_module = other._module;
			_privateData = other._privateData;
			_publicData = other._publicData;
			_referencedUnboundActions = other._referencedUnboundActions;
			_userInitials = other._userInitials;
			foreach (string property in other.loadedProperties.Keys)
			{
				loadedProperties[property] = true;
			}
		}

		/// <summary>
		/// The references as Noah left them after removing a referenced unbound action: only the
		/// local value follows, nothing is written to Noah.
		/// </summary>
		internal void SetReferencedActionsLocally(int[] referencedActions)
		{
			_referencedUnboundActions = referencedActions;
			loadedProperties["ReferencedActions"] = true;
		}
	}
}

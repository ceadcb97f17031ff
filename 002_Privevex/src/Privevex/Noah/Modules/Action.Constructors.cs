using System.Collections.Generic;
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	public sealed partial class Action
	{
		/// <summary>
		/// A new action, not yet stored: the module fills it and adds it to a session's actions.
		/// </summary>
		public Action()
		{
			_isValueAvailableMap = new Dictionary<string, bool>();
		}

		/// <summary>
		/// An action stored in Noah; its fields are read from Noah when first asked for.
		/// </summary>
		internal Action(IAction action, Actions parent)
		{
			_isValueAvailableMap = new Dictionary<string, bool>();
			_action = action;
			_parent = parent;
			Id = action.ID(ModuleContext.ClientCore.InstanceId);
		}

		/// <summary>
		/// A copy of the action, with the same stored action but in no collection: its setters
		/// change only the copy, and Update(copy) stores it.
		/// </summary>
		internal Action(Action other)
		{
			_isValueAvailableMap = new Dictionary<string, bool>(other._isValueAvailableMap);
			_action = other._action;
			Id = other.Id;
			_isFromClientArchive = other._isFromClientArchive;
			_actionGroup = other._actionGroup;
			_createDate = other._createDate;
			_lastModifiedDate = other._lastModifiedDate;
			_description = other._description;
			_deviceType = other._deviceType;
			_hidden = other._hidden;
			_moduleId = other._moduleId;
			_module = other._module;
			_privateData = other._privateData;
			_publicData = other._publicData;
			_referencedActions = other._referencedActions;
			_dataType = other._dataType == null ? null : other._dataType.Copy();
			_userInitials = other._userInitials;
		}

		/// <summary>
		/// The references as Noah left them after removing a referenced action: only the local
		/// value follows, nothing is written to Noah.
		/// </summary>
		internal void SetReferencedActionsLocally(int[] referencedActions)
		{
			_referencedActions = referencedActions;
			_isValueAvailableMap[NoahProperty.UserActionReferencedActionIDs.Key] = true;
		}
	}
}

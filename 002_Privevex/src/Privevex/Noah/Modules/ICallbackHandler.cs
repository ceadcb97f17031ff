using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// Answers the host's patient-switch and disconnect questions. A true return allows the action.
	/// </summary>
	public interface ICallbackHandler
	{
		bool CanSwitchPatient();
		bool AcceptToDisconnect();
	}
}


/*
 * Yes/no answers on switching patient and accepting a disconnect.
 */
namespace Privevex.Noah.Modules
{
	public interface ICallbackHandler
	{
		bool CanSwitchPatient();
		bool AcceptToDisconnect();
	}
}

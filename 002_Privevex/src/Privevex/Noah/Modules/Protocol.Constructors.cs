using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	public partial class Protocol
	{
		/// <summary>
		/// A copy of the protocol, with copies of its data types.
		/// </summary>
		internal Protocol(Protocol other)
		{
			this.number = other.number;
			this.dataTypes = new DataTypes();
			foreach (DataType dataType in other.dataTypes)
			{
				this.dataTypes.Add(dataType.Copy());
			}
			this.parent = other.parent;
		}
	}

	/// <summary>
	/// Hands a new Protocol the Noah protocol it is made from.
	/// </summary>
	internal static class ProtocolFactories
	{
		internal static readonly ProtocolFactory CurrentFactory = new ProtocolFactory();
	}

	internal class ProtocolFactory
	{
		internal IProtocol Protocol { get; set; }
	}
}

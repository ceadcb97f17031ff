using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
	/// <summary>
	/// Protocols contains information about a protocol with any number of
	/// DataTypes associated with it.
	/// </summary>
	public partial class Protocol : NoahObjectBase
	{
		private readonly DataTypes dataTypes;
		private readonly short number;
		private Protocols parent;

		internal Protocol()
		{
			// The protocol number is read once from the current factory at construction, so it
			// reflects whichever protocol is current at that moment.
			IProtocol protocol = ProtocolFactories.CurrentFactory.Protocol;
			this.number  = protocol.Code(protocol.InstanceId);
			this.dataTypes = new DataTypes();	
		}

		/// <summary>
		/// Makes a deep copy of the protocol.
		/// </summary>
		public Protocol Copy()
		{
			// Depends on a copy constructor of this partial class to produce the deep copy.
			return new Protocol(this);
		}

		/// <summary>
		/// Gets all the applicable DataTypes of 0 or more.
		/// </summary>
		public DataTypes DataTypes 
		{
			get { return this.dataTypes; }
		}

		/// <summary>
		/// Gets the protocol number that was made currrent.
		/// </summary>
		public short Number 
		{
			get { return this.number; }
		}

		/// <summary>
		/// Gets the parent that holds the collection.
		/// </summary>
		/// <remarks>
		/// This is constructed internally to Protocol and is used to speed up certain retrievals.
		/// </remarks>
		public Protocols Parent 
		{
			get { return this.parent; }

			// Only this assembly sets the parent, so callers cannot move a protocol between
			// collections.
			internal set { this.parent = value; }
		}
	}
}

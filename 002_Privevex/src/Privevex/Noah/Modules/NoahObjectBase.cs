namespace Privevex.Noah.Modules
{
	/// <summary>
	/// This is the base class for Noah object clases
	/// </summary>
	public abstract class NoahObjectBase
	{
		/// <summary>
		/// Zero until an identifier is assigned from within this assembly.
		/// </summary>
		private int id = 0;

		protected internal int Id 
		{
			get { return this.id; }
			internal set { this.id = value; }
		}
	
		protected NoahObjectBase()
		{
		}
	}
}

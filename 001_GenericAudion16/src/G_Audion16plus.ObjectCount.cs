namespace GenericAudion16 {
	public partial class G_Audion16plus {
		private static readonly object counterLock = new object();
		public G_Audion16plus() {
			lock( counterLock ) {
				objectCounter++;
			}
		}
		/// <summary>
		/// Checking and setting _disposed under this class's own lock means only the first release
		/// lowers the count.
		/// </summary>
		private void ReleaseUnmanaged() {
			lock( counterLock ) {
				if( this._disposed == false ) {
					this._disposed = true;
					objectCounter--;
				}
			}
		}
	}
}

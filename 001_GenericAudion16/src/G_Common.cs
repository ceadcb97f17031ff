using System;

namespace GenericCommon {
	/// <summary>
	/// Root of the device classes' cleanup chain: Dispose() leads to Dispose(true), the finalizer
	/// to Dispose(false).
	/// </summary>
	public abstract class G_Common : IDisposable {
		public void Dispose() {
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}
		protected virtual void Dispose( bool disposing ) {
		}
		~G_Common() {
			this.Dispose( false );
		}
	}
}

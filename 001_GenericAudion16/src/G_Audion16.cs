/*
 * Declares G_Audion16, a COM-visible class built on G_Audion16_Common, with its own static object
 * counter and its own disposal step; Dispose releases this level's resources and then passes the
 * same flag to the base Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using GenericCommon;

namespace GenericAudion16 {
	[ComVisible( true )]
	[ProgId( "GenericAudion16.G_Audion16.50" )]
	[ClassInterface( ClassInterfaceType.AutoDual )]
	[Guid( "ffe74553-9ef6-4ead-9d04-b1cc4fb10d4a" )]
	public partial class G_Audion16 : G_Audion16_Common {
		private bool _disposed;
		private static UInt32 objectCounter = 0;
		private void ReleaseManaged() {
			if( this._disposed == false ) {
				this.ReleaseUnmanaged();
			}
		}
		public virtual System.UInt32 GetObjectCount() {
			return objectCounter;
		}
		/// <summary>
		/// The finally blocks make the base Dispose run even when a release step throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing ) {
			if( disposing ) {
				try {
					this.ReleaseManaged();
				}
				finally {
					base.Dispose( true );
				}
			}
			else {
				try {
					this.ReleaseUnmanaged();
				}
				finally {
					base.Dispose( false );
				}
			}
		}
	}
}

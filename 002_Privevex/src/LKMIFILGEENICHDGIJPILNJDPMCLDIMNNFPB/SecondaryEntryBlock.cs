using System.IO;
using System.Runtime.CompilerServices;

namespace LKMIFILGEENICHDGIJPILNJDPMCLDIMNNFPB {
	/// <summary>
	/// Same 24-entry layout; the header is read first, so the entries start right after it.
	/// </summary>
	internal struct SecondaryEntryBlock {
		public HLDEPNJFJMEOMHEDCJCMDCFHDPHDCKJPIAHP Header;
		public EMHNGALDLJPNJFPDHFLLLIGDJCNEOJPHIPMN[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SecondaryEntryBlock(BinaryReader reader) {
			EnsureInitialized();
			Header = new HLDEPNJFJMEOMHEDCJCMDCFHDPHDCKJPIAHP(reader);
			// Array is always full length; no entry slot is left null after a complete read.
			Entries = new EMHNGALDLJPNJFPDHFLLLIGDJCNEOJPHIPMN[24];
			for (int index = 0; index < 24; index++) {
				Entries[index] = new EMHNGALDLJPNJFPDHFLLLIGDJCNEOJPHIPMN(reader);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureInitialized() {
			LKMJCALAIHLDFAKKONKPOLKMCJLNPEMAFFIC.ENHFBPMCIEDGKKINDENIMFGMOAAEPHHNOPAJ.ONGLHDOJKFGMEFMJPNHMHLEJOJDCDIAJFEMB();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue() {
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse() {
			return false;
		}
	}
}

using System.IO;
using System.Runtime.CompilerServices;

namespace ModuleAPI.Settings {
	/// <summary>
	/// Same 24-entry layout; the header is read first, so the entries start right after it.
	/// </summary>
	internal struct SecondaryEntryBlock {
		public DeviceSettings Header;
		public ChannelSettings[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SecondaryEntryBlock(BinaryReader reader) {
			EnsureInitialized();
			Header = new DeviceSettings(reader);
			// Array is always full length; no entry slot is left null after a complete read.
			Entries = new ChannelSettings[24];
			for (int index = 0; index < 24; index++) {
				Entries[index] = new ChannelSettings(reader);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureInitialized() {
			ModuleAPI.Runtime.RuntimeHook.Initialize();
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

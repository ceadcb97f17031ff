using System.IO;
using System.Runtime.CompilerServices;

namespace ModuleAPI.Settings {
	/// <summary>
	/// Same layout as the 24-entry record but with 192 entries after the header.
	/// </summary>
	internal struct LargeEntryBlock {
		public DeviceSettings Header;
		public ChannelSettings[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal LargeEntryBlock(BinaryReader reader) {
			EnsureInitialized();
			Header = new DeviceSettings(reader);
			// 192 entries are read back to back; the reader ends just past the last one.
			Entries = new ChannelSettings[192];
			for (int index = 0; index < 192; index++) {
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

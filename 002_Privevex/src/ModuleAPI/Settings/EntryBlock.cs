using System.IO;
using System.Runtime.CompilerServices;

namespace ModuleAPI.Settings {
	/// <summary>
	/// Fixed-layout record: one header then exactly 24 entries, read in that order from the same
	/// reader.
	/// </summary>
	internal struct EntryBlock {
		public DeviceSettings Header;
		public ChannelSettings[] Entries;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal EntryBlock(BinaryReader reader) {
			// Runs before any bytes are read, so the shared component is ready for every record.
			EnsureInitialized();
			Header = new DeviceSettings(reader);
			// Count is fixed by the layout, not read from the stream; a short stream throws
			// partway.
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

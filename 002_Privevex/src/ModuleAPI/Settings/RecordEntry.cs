using System.IO;
using System.Runtime.CompilerServices;
namespace ModuleAPI.Settings
{
	/// <summary>
	/// Reads one header followed by exactly one item from the stream, so each entry consumes the
	/// bytes of both parts in that order.
	/// </summary>
	internal struct RecordEntry
	{
		public DeviceSettings Header;
		public EntryItemPart[] Items;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal RecordEntry(BinaryReader reader)
		{
			CallRuntimeHook();

			Header = new DeviceSettings(reader);

			// The item count is fixed at one and never read from the data.
			Items = new EntryItemPart[1];
			for (int i = 0; i < 1; i++)
			{
				Items[i] = new EntryItemPart(reader);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CallRuntimeHook()
		{
			ModuleAPI.Runtime.RuntimeHook.Initialize();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
		}
	}
}

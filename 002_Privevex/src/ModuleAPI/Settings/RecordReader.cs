using System;

using System.IO;
using System.Runtime.CompilerServices;
namespace ModuleAPI.Settings
{
	internal partial class RecordReader
	{
		/// <summary>
		/// A non-byte-array argument throws an invalid cast, and a short block makes a sub-record
		/// read fail at the end of the stream; both are traced and rethrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static RecordSet Read(object data)
		{
			try
			{
				MemoryStream stream = new MemoryStream((byte[])data);
				try
				{
					BinaryReader reader = new BinaryReader(stream);

					// The reader is disposed before the stream, and both on success or failure,
					// because the record is fully built before returning.
					try
					{
						return new RecordSet(reader);
					}
					finally
					{
						if (reader != null)
						{
							DisposeObject(reader);
						}

					}
				}
				finally
				{
					if (stream != null)
					{
						DisposeObject(stream);
					}
				}
			}
			catch (Exception ex)
			{
				TraceWrite(ex);
				// Rethrowing keeps the original stack trace so callers see the real failure point.
				throw;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RecordReader()
		{
			CallRuntimeHook();
			RegisterInstance(this);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object target)
		{
			((IDisposable)target).Dispose();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TraceWrite(object value)
		{
			System.Diagnostics.Trace.WriteLine(value);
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CallRuntimeHook()
		{
			ModuleAPI.Runtime.RuntimeHook.Initialize();
		}
	}
}

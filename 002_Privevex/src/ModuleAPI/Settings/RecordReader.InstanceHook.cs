namespace ModuleAPI.Settings
{
	internal partial class RecordReader
	{
		/// <summary>
		/// The protection tool's per-instance hook: the same empty hook as CallRuntimeHook.
		/// </summary>
		internal static void RegisterInstance(object instance)
		{
			CallRuntimeHook();
		}
	}
}

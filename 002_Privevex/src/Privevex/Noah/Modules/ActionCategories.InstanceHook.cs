namespace Privevex.Noah.Modules
{
	public partial class ActionCategories
	{
		/// <summary>
		/// The protection tool's per-instance hook.
		/// </summary>
		internal static void InitializeRuntime(object instance)
		{
			global::ModuleAPI.Runtime.RuntimeHook.Initialize();
		}
	}
}

namespace Privevex.Noah.Modules
{
	public partial class ModuleCategories
	{
		/// <summary>
		/// The protection tool's per-instance hook.
		/// </summary>
		internal static void RegisterInstance(object instance)
		{
			global::ModuleAPI.Runtime.RuntimeHook.Initialize();
		}
	}
}

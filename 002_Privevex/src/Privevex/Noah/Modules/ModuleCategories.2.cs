namespace Privevex.Noah.Modules
{
	public partial class ModuleCategories
	{
		/// <summary>
		/// The protection tool's per-instance hook.
		/// </summary>
		internal static void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
		{
			LKMJCALAIHLDFAKKONKPOLKMCJLNPEMAFFIC.ENHFBPMCIEDGKKINDENIMFGMOAAEPHHNOPAJ.ONGLHDOJKFGMEFMJPNHMHLEJOJDCDIAJFEMB();
		}
	}
}

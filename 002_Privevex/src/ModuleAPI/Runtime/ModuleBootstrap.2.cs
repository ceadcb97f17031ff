namespace ModuleAPI.Runtime
{
    internal partial class ModuleBootstrap
    {
        /// <summary>
        /// The protection tool's per-instance hook, which carries no behaviour of the program.
        /// </summary>
        internal static void AENHFKOMDOELCJJKFJCDPBLMPIFDPLMEIOHL(object instance)
        {
            LKMJCALAIHLDFAKKONKPOLKMCJLNPEMAFFIC.ENHFBPMCIEDGKKINDENIMFGMOAAEPHHNOPAJ.ONGLHDOJKFGMEFMJPNHMHLEJOJDCDIAJFEMB();
        }
    }
}

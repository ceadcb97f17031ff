namespace LKMJCALAIHLDFAKKONKPOLKMCJLNPEMAFFIC
{
    /// <summary>
    /// The protection tool's runtime hook. It carries no behaviour of the program, so it does
    /// nothing.
    /// </summary>
    internal static class ENHFBPMCIEDGKKINDENIMFGMOAAEPHHNOPAJ
    {
        internal static void ONGLHDOJKFGMEFMJPNHMHLEJOJDCDIAJFEMB()
        {
        }
    }
}

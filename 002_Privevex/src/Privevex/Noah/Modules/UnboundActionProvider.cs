namespace Privevex.Noah.Modules
{
    internal class UnboundActionProvider : global::ModuleAPI.Contracts.IUnboundActionSource
    {
        public UnboundActionProvider()
        {
        }

        /// <summary>
        /// The unbound action with the id, read from Noah; null when Noah has none.
        /// </summary>
        public void GetUnboundAction(uint id, out UnboundAction action)
        {
            ModuleNoahClientProcess process = ModuleProcessHolder.GetInstance();
            Privevex.Noah.ClientIF.IUnBoundAction found = (Privevex.Noah.ClientIF.IUnBoundAction)process.NoahClient.GetUnBoundAction(process.InstanceId, (int)id);
            action = found == null ? null : new UnboundAction(found, null);
        }
    }
}

namespace Privevex.Noah.Modules
{
    public partial class Protocols
    {
        /// <summary>
        /// The Noah connection the collection is read through.
        /// </summary>
        internal static int GetInstanceId(object protocols)
        {
            return ModuleProcessHolder.GetInstance().InstanceId;
        }
    }
}

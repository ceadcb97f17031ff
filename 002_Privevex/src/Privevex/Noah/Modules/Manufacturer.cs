
using Privevex.Noah.ClientIF;

namespace Privevex.Noah.Modules
{
    /// <summary>
    /// 製造元クラスです。
    /// </summary>
    public class Manufacturer : NoahObjectBase
    {
        /// <summary>製造元コード</summary>
        private readonly short _code;
        /// <summary>製造元名称</summary>
        private readonly string _name;
        /// <summary>親製造元</summary>
        private readonly Manufacturers _parent;

        /// <summary>
        /// オブジェクトを初期化します。
        /// </summary>
        internal Manufacturer()
        { 
        }

        /// <summary>
        /// A manufacturer of Noah's catalogue.
        /// </summary>
        internal Manufacturer(IManufacture manufacturer, Manufacturers parent)
        {
            int instanceId = ModuleProcessHolder.GetInstance().InstanceId;
            _code = manufacturer.Code(instanceId);
            _name = manufacturer.Name(instanceId);
            _parent = parent;
        }

        /// <summary>
        /// The manufacturer's part of a module id (its bits 16-31): the manufacturer's code.
        /// </summary>
        internal short ModuleTypeId
        {
            get { return _code; }
        }

        /// <summary>製造元コード</summary>
        public short Code
        {
            // The field is readonly, so it can only be set in a constructor and the code stays
            // fixed for the object's lifetime.
            get { return _code; }
        }
        /// <summary>製造元の名称</summary>
        public string Name
        {
            // Readonly like the code: the name cannot change after construction.
            get { return _name; }
        }
        /// <summary>親製造元</summary>
        public Manufacturers Parent
        {
            // Readonly: links this entry to its owning collection for its whole lifetime.
            get { return _parent; }
        }
    }
}

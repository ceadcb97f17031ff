/*
 * Defines two collections over NoahObjectCollection: DataTypes, whose shared instance comes from
 * the module process's data object, and ActionConverters, which only code in this assembly can
 * construct.
 */
using System.Diagnostics.CodeAnalysis;

namespace Privevex.Noah.Modules
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public class DataTypes : NoahObjectCollection<DataType>
    {
        internal void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// The data types Noah knows.
        /// </summary>
        internal static DataTypes getInstance()
        {
            return ModuleProcessHolder.GetInstance().Data.GetDataTypes();
        }

        #region IList Members

        /// <summary>
        /// Makes adding public; it only forwards to the base Add.
        /// </summary>
        public void Add(DataType item)
        {
            base.Add(item);
        }

        #endregion
    }

    public class ActionConverters : NoahObjectCollection<ActionConverter>
    {
        internal ActionConverters()
        {
        }
    }
}

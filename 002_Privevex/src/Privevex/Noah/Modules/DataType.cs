/*
 * Holds a code, format and format extension as three short values, and checks that code and format
 * against the shared collection returned by DataTypes.getInstance(). Set copies another instance's
 * values in and then runs that check.
 */
namespace Privevex.Noah.Modules
{
    public partial class DataType : NoahObjectBase
    {
        private short _DataTypeCode;
        public short Code
        {
            get { return _DataTypeCode; }
            set { _DataTypeCode = value; }
        }

        private short _DataTypeFormat;
        public short Format
        {
            get { return _DataTypeFormat; }
            set { _DataTypeFormat = value; }
        }

        private short _DataTypeFormatExt;
        public short FormatExt
        {
            get { return _DataTypeFormatExt; }
            set { _DataTypeFormatExt = value; }
        }
     
        public DataType()
            : base()
        {
        }

        public DataType Copy()
        {
            return new DataType(this);
        }

        /// <summary>
        /// A null argument throws on the first property read, before any field has changed.
        /// </summary>
        public void Set(DataType dataType)
        {
            _DataTypeCode = dataType.Code;
            _DataTypeFormat = dataType.Format;
            _DataTypeFormatExt = dataType.FormatExt;
            Exists();
        }

        /// <summary>
        /// Stops at the first match and returns false when the collection is empty. FormatExt is
        /// never compared.
        /// </summary>
        internal bool Exists()
        {
            bool retVal = false;
            DataTypes dataTypes = DataTypes.getInstance();
            foreach (DataType dataType in dataTypes)
            {
                // A Format of 0 acts as a wildcard: Code 5 with Format 0 matches an entry 5/3,
                // while Format 2 would not.
                if (_DataTypeCode == dataType.Code &&
                    (_DataTypeFormat == 0 || _DataTypeFormat == dataType.Format))
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

    }

}

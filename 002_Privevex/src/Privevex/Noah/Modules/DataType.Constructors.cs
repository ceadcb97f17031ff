namespace Privevex.Noah.Modules
{
    public partial class DataType
    {
        /// <summary>
        /// The parameterless constructor runs first, so whatever it sets up is in place before the
        /// three fields are assigned.
        /// </summary>
        public DataType(short code, short format, short formatExt)
            : this()
        {
            Code = code;
            Format = format;
            FormatExt = formatExt;
        }

        /// <summary>
        /// A copy of the data type.
        /// </summary>
        public DataType(DataType other)
            : this(other.Code, other.Format, other.FormatExt)
        {
        }
    }
}

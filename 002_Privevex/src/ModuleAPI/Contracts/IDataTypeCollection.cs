using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Privevex.Noah;
using Privevex.Noah.ClientIF;
using Privevex.Noah.Common;
using Privevex.Noah.DataIF;
using Privevex.Noah.Modules;
using Privevex.Noah.Util.AdapterPairs;
using log4net;
using TRA = System.Globalization.CultureInfo;
using util = Privevex.Noah.Util;

namespace ModuleAPI.Contracts
{
    /// <summary>
    /// Indexed, counted access over DataType entries, in addition to plain enumeration.
    /// </summary>
    internal interface IDataTypeCollection : System.Collections.IEnumerable
    {
        DataType this[int index] { get; }
        int Count { get; }
    }
}

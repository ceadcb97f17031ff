namespace Privevex.Noah.Modules
{
	/// <summary>
	/// The module's hidden strings: each one is read from the hidden string table, which answers an
	/// empty string.
	/// </summary>
	internal sealed class EncodedStrings
	{
		/// <summary>
		/// Get holds no state, so this shared instance answers exactly as any other instance would.
		/// </summary>
		internal static readonly EncodedStrings Default = new EncodedStrings();

		internal string Get(int id)
		{
			return global::ModuleAPI.Runtime.HiddenStringTable.Get(id);
		}
	}

	internal static class Strings
	{
		/// <summary>
		/// This is the same lookup as EncodedStrings.Get, without needing an instance.
		/// </summary>
		internal static string Get(int id)
		{
			return global::ModuleAPI.Runtime.HiddenStringTable.Get(id);
		}
	}

	/// <summary>
	/// Hidden strings named by constant; each is an empty string.
	/// </summary>
	internal static class Defines
	{
		/// <summary>
		/// These are static readonly rather than const, so other assemblies read each value at run
		/// time instead of copying it in when they are compiled.
		/// </summary>
		internal static readonly string S_BSkCECAHBSAXKIUEXkORM = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkORO = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkORa = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkORe = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkOSA = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkOSS = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUEXkOTW = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIUUYZM = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIVAcM = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIVBEW = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIVCN = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIWo = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIWxg = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIXDADW = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIXEcW = string.Empty;
		internal static readonly string S_BSkCECAHBSAXKIYRN = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAHGJCIHXTSDQMJH = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAIAGTBWTLeICGj = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAIJJMHfIF = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAIQLHhbRIK = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAIWQM = string.Empty;
		internal static readonly string S_BSkCEbAGHDBgAIZOGhcJLaKaE = string.Empty;
	}
}

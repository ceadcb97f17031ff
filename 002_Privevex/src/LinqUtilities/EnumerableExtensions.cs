namespace LinqUtilities
{
	#region Declaration

	internal static class EnumerableExtensions
	{
		#region IsNullOrEmpty

		// Summary:
		//     Indicates whether a collection is null or holds no elements.
		//
		// Parameters:
		//   source:
		//     A collection to be tested and counted.
		//
		// Returns:
		//     true if the input is null or empty; false otherwise.
		public static bool IsNullOrEmpty(this object source)
		{
			// The source must be null or implement ICollection. Any other object makes the cast
			// throw InvalidCastException instead of returning false.
			return source == null || ((System.Collections.ICollection)source).Count == 0;
		}

		#endregion IsNullOrEmpty
	}

	#endregion Declaration
}

using System.Collections.Generic;

namespace Eldatix.CD.SystemTools
{
	/// <summary>
	///     Helper class to compute a hash code for value types.
	/// </summary>
	public class HashCode
	{
		private const int Multiplier = 37;
		private const int InitialHash = 17;

		private readonly List<int> _hashCodes;

		/// <summary>
		///     Initializes a new instance of the <see cref="HashCode" /> class.
		/// </summary>
		public HashCode()
		{
			_hashCodes = new List<int>();
		}

		/// <summary>
		///     Adds a value.
		/// </summary>
		/// <typeparam name="T">The type of the value.</typeparam>
		/// <param name="value">The value.</param>
		public void Add<T>(T value)
		{
			// Null counts as 0, so null and a value whose hash is 0 add the same element.
			_hashCodes.Add(value == null ? 0 : value.GetHashCode());
		}

		/// <summary>
		///     Adds the specified string.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="ignoreCase">If true value will be ignored case */</param>
		/// <param name="handleEmptyStringAsNull">Set is value to be treated as if its null</param>
		public void Add(string value, bool ignoreCase, bool handleEmptyStringAsNull)
		{
			Add(Normalize(value, ignoreCase, handleEmptyStringAsNull));
		}

		/// <summary>
		///     Computes the has code based on the list of added values.
		/// </summary>
		/// <returns>The hash code.</returns>
		public int Compute()
		{
			// Order of Add calls matters. No values gives 17; adding 1 then 2 gives (17*37+1)*37+2
			// = 23312.
			var hash = InitialHash;
			foreach (var hashCode in _hashCodes)
			{
				hash = (hash * Multiplier) + hashCode;
			}

			return hash;
		}

		/// <summary>
		///     Normalize's string values with case insens and empty as null
		/// </summary>
		public static string Normalize(string value, bool ignoreCase, bool handleEmptyStringAsNull)
		{
			// Done before lowercasing, so "" and null both end up as null and hash to 0.
			if (handleEmptyStringAsNull && value == string.Empty) value = null;
			// Invariant culture keeps the result the same on every machine locale.
			if (ignoreCase) value = value?.ToLowerInvariant();

			return value;
		}
	}
}

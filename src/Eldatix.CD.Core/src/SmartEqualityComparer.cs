/*
 * Builds an equality comparer for T from registered member selectors, each registration adding one
 * comparison and one hash term. Two non-null values are equal only if every comparison holds, so
 * with nothing registered all non-null values are equal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Eldatix.CD.Core
{
	public class SmartEqualityComparer<T> : IEqualityComparer<T>
	{
		#region Fields

		private const int Multiplier = 37;
		private const int InitialHash = 17;
		private readonly List<Func<T, int>> _hashCodeFunctions;
		private readonly List<Func<T, T, bool>> _compareFunctions;

		#endregion

		#region Constructors

		public SmartEqualityComparer() {
			_hashCodeFunctions = new List<Func<T, int>>();
			_compareFunctions = new List<Func<T, T, bool>>();
		}

		#endregion

		#region Methods
		
		public void ByReference<V>(Func<T, V> property) {
			// Identity hash that ignores any GetHashCode override, matching the reference
			// comparison below.
			_hashCodeFunctions.Add(x => {
				V value = property(x);
				return value == null ? 0 : RuntimeHelpers.GetHashCode(value);
			});
			_compareFunctions.Add((x, y) => (object)property(x) == (object)property(y));
		}

		public void ByValue<V>(Func<T, V> property) {
			_hashCodeFunctions.Add(x => {
				V value = property(x);
				return value == null ? 0 : value.GetHashCode();
			});
			_compareFunctions.Add((x, y) => object.Equals(property(x), property(y)));
		}

		/// <summary>
		/// Empty strings are not treated as null.
		/// </summary>
		public void ByValue(Func<T, string> property, bool ignoreCase) {
			ByValue(property, ignoreCase, false);
		}

		/// <summary>
		/// Must specify if empty string is equal to null by processEmptyStringAsNull
		/// </summary>
		public void ByValue(Func<T, string> property, bool ignoreCase, bool processEmptyStringAsNull) {
			// With processEmptyStringAsNull, "" is mapped to null before hashing and comparing, so
			// "" and null both hash to 0 and compare equal.
			Func<T, string> getValue = x => {
				string value = property(x);
				if (processEmptyStringAsNull && string.IsNullOrEmpty(value)) {
					value = null;
				}

				return value;
			};

			_hashCodeFunctions.Add(x => {
				string value = getValue(x);
				if (value == null) {
					return 0;
				}
				// The same ordinal comparer, case-insensitive or not, serves hashing and equality,
				// so equal strings get equal hashes.
				return ignoreCase ? StringComparer.OrdinalIgnoreCase.GetHashCode(value) : StringComparer.Ordinal.GetHashCode(value);
			});
			_compareFunctions.Add((x, y) => !ignoreCase ? StringComparer.Ordinal.Equals(getValue(x), getValue(y)) : StringComparer.OrdinalIgnoreCase.Equals(getValue(x), getValue(y)));
		}

		#endregion

		#region Implementation Of IEqualityComparer<T>

		public bool Equals(T x, T y) {
			if (x == null && y == null) {
				return true;
			}
			if (x == null || y == null) {
				return false;
			}
			foreach (Func<T, T, bool> func in _compareFunctions) {
				if (!func(x, y)) {
					return false;
				}
			}
			return true;
		}

		public int GetHashCode(T obj) {
			int hash = InitialHash;
			foreach (Func<T, int> funcHash in _hashCodeFunctions) {
				// E.g. member hashes 5 then 3 give (17*37+5)*37+3 = 23461; in the default
				// unchecked context the arithmetic wraps on overflow.
				hash = (hash * Multiplier) + funcHash(obj);
			}
			return hash;
		}

		#endregion
	}
}

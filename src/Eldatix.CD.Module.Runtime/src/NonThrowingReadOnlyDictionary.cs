/*
 * Wraps an IDictionary as a read-only view whose indexer returns default(TValue) for a missing key
 * instead of throwing. All other members pass straight through. It keeps a reference, not a copy,
 * so later changes to the wrapped dictionary show through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace Eldatix.CD.Module.Runtime
{
	[ExcludeFromCodeCoverage]
	internal sealed class NonThrowingReadOnlyDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
	{
		public NonThrowingReadOnlyDictionary([NotNull] IDictionary<TKey, TValue> value)
		{
			if (value == null) throw new ArgumentNullException(nameof(value));

			_impl = value;
		}

		#region IReadOnlyDictionary[TKey,TValue] members
		public TValue this[TKey key]
		{
			get
			{
				// For reference types a missing key gives null, which ConfigurationAccessor uses
				// to skip unmatched placeholders.
				TValue result;
				_impl.TryGetValue(key, out result);
				return result;
			}
		}

		public int Count => _impl.Count;

		public IEnumerable<TKey> Keys => _impl.Keys;

		public IEnumerable<TValue> Values => _impl.Values;

		public bool ContainsKey(TKey key)
		{
			return _impl.ContainsKey(key);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _impl.GetEnumerator();
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return _impl.TryGetValue(key, out value);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _impl.GetEnumerator();
		}

		#endregion

		private readonly IDictionary<TKey, TValue> _impl;
	}
}

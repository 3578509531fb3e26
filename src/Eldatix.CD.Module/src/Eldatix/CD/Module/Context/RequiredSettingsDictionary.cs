/*
 * Read-only view over a settings dictionary whose indexer refuses blank values, throwing
 * CDModuleContextException for null, empty or whitespace-only entries. Count, ContainsKey,
 * enumeration, Keys and Values pass straight through to the wrapped dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Eldatix.CD.Module.Context
{
    public struct RequiredSettingsDictionary : IReadOnlyDictionary<String, String>
    {
        private IReadOnlyDictionary<String, String> InnerDictionary { get; }

        internal RequiredSettingsDictionary([NotNull] IReadOnlyDictionary<String, String> innerDictionary)
        {
            if (innerDictionary == null)
                throw new ArgumentNullException(nameof(innerDictionary));

            InnerDictionary = innerDictionary;
        }

        public IEnumerator<KeyValuePair<String, String>> GetEnumerator()
        {
            return InnerDictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Int32 Count => InnerDictionary.Count;

        public Boolean ContainsKey(String key)
        {
            return InnerDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Explicit implementation, reachable only through the interface; it returns the raw value
        /// without the blank check.
        /// </summary>
        Boolean IReadOnlyDictionary<String, String>.TryGetValue(String key, out String value)
        {
            return InnerDictionary.TryGetValue(key, out value);
        }

        public String this[String key]
        {
            get
            {
                // A missing key fails here with whatever the inner dictionary throws, before the
                // blank check is reached.
                var value = InnerDictionary[key];

                // For example, a value of "  " throws here even though ContainsKey for that key
                // returns true.
                if (String.IsNullOrWhiteSpace(value))
                    throw new CDModuleContextException($"Required setting '{key}' is not set or is an empty string.");

                return value;
            }
        }

        public IEnumerable<String> Keys => InnerDictionary.Keys;

        public IEnumerable<String> Values => InnerDictionary.Values;
    }
}

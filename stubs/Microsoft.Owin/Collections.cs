// Stand-in for Microsoft.Owin's header, query and path types (not the real library).
namespace Microsoft.Owin
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public interface IReadableStringCollection : IEnumerable<KeyValuePair<string, string[]>>
    {
        string this[string key] { get; }

        string Get(string key);

        IList<string> GetValues(string key);
    }

    public interface IHeaderDictionary : IReadableStringCollection, IDictionary<string, string[]>
    {
        new string this[string key] { get; set; }

        void Append(string key, string value);

        void Set(string key, string value);
    }

    public class ReadableStringCollection : IReadableStringCollection
    {
        private readonly IDictionary<string, string[]> _store;

        public ReadableStringCollection(IDictionary<string, string[]> store)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
        }

        public string this[string key] => Get(key);

        /// <summary>Values given more than once are joined with a comma.</summary>
        public string Get(string key) => _store.TryGetValue(key, out var values) && values != null ? string.Join(",", values) : null;

        public IList<string> GetValues(string key) => _store.TryGetValue(key, out var values) ? values : null;

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator() => _store.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal static IDictionary<string, string[]> ParseQuery(string query)
        {
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (query ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var name = Uri.UnescapeDataString((index < 0 ? pair : pair.Substring(0, index)).Replace('+', ' '));
                var value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
                if (!result.TryGetValue(name, out var list))
                {
                    result[name] = list = new List<string>();
                }

                list.Add(value);
            }

            return result.ToDictionary(x => x.Key, x => x.Value.ToArray(), StringComparer.OrdinalIgnoreCase);
        }
    }

    public class HeaderDictionary : IHeaderDictionary
    {
        private readonly IDictionary<string, string[]> _store;

        public HeaderDictionary(IDictionary<string, string[]> store)
        {
            _store = store ?? throw new ArgumentNullException(nameof(store));
        }

        public string this[string key]
        {
            get => Get(key);
            set => Set(key, value);
        }

        string[] IDictionary<string, string[]>.this[string key]
        {
            get => _store[key];
            set => _store[key] = value;
        }

        public ICollection<string> Keys => _store.Keys;

        public ICollection<string[]> Values => _store.Values;

        public int Count => _store.Count;

        public bool IsReadOnly => _store.IsReadOnly;

        public string Get(string key) => _store.TryGetValue(key, out var values) && values != null ? string.Join(",", values) : null;

        public IList<string> GetValues(string key) => _store.TryGetValue(key, out var values) ? values : null;

        public void Append(string key, string value)
        {
            _store[key] = _store.TryGetValue(key, out var values) && values != null ? values.Concat(new[] { value }).ToArray() : new[] { value };
        }

        public void Set(string key, string value)
        {
            if (value == null)
            {
                _store.Remove(key);
            }
            else
            {
                _store[key] = new[] { value };
            }
        }

        public void Add(string key, string[] value) => _store.Add(key, value);

        public void Add(KeyValuePair<string, string[]> item) => _store.Add(item);

        public bool ContainsKey(string key) => _store.ContainsKey(key);

        public bool Contains(KeyValuePair<string, string[]> item) => _store.Contains(item);

        public bool Remove(string key) => _store.Remove(key);

        public bool Remove(KeyValuePair<string, string[]> item) => _store.Remove(item);

        public bool TryGetValue(string key, out string[] value) => _store.TryGetValue(key, out value);

        public void Clear() => _store.Clear();

        public void CopyTo(KeyValuePair<string, string[]>[] array, int arrayIndex) => _store.CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator() => _store.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct HostString
    {
        public HostString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        public override string ToString() => Value ?? string.Empty;
    }

    public struct PathString
    {
        /// <summary>
        /// A non-empty value that does not start with '/' is stored as given in this stub, unlike
        /// Microsoft.Owin, which throws an ArgumentException.
        /// </summary>
        public PathString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        public override string ToString() => Value ?? string.Empty;
    }

    public struct QueryString
    {
        public QueryString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        public override string ToString() => HasValue ? "?" + Value : string.Empty;
    }
}

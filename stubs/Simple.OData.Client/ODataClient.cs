// Stand-in for the Simple.OData.Client package (not the real library).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public Uri BaseUri { get; set; }

        public Action<HttpRequestMessage> BeforeRequest { get; set; }

        public TimeSpan RequestTimeout { get; set; }
    }

    public interface IODataClient
    {
        IBoundClient<IDictionary<string, object>> For(string collectionName);

        IBoundClient<T> For<T>(string collectionName = null) where T : class;

        Task<IDictionary<string, object>> FindEntryAsync(string commandText);

        Task<IEnumerable<IDictionary<string, object>>> FindEntriesAsync(string commandText);
    }

    public interface IBoundClient<T>
    {
        IBoundClient<T> Filter(string filter);

        IBoundClient<T> Key(object key);

        IBoundClient<T> Function(string functionName);

        IBoundClient<T> Action(string actionName);

        IBoundClient<T> Set(object value);

        IBoundClient<T> Select(params string[] columns);

        Task<T> InsertEntryAsync();

        Task<T> ExecuteAsSingleAsync();

        Task<TResult> ExecuteAsScalarAsync<TResult>();

        Task<T> FindEntryAsync();

        Task<IEnumerable<T>> FindEntriesAsync();

        Task<T> InsertEntryAsync(CancellationToken cancellationToken);

        Task ExecuteAsync();

        Task<IEnumerable<T>> ExecuteAsEnumerableAsync();

        IBoundClient<T> Filter(Expression<Func<T, bool>> expression);

        IBoundClient<T> Filter(ODataExpression expression);

        IBoundClient<T> Select(Expression<Func<T, object>> expression);

        IBoundClient<T> Expand(params string[] associations);

        IBoundClient<T> Expand(Expression<Func<T, object>> expression);

        /// <summary>
        /// Asks for the number of matching entries ($count) instead of the entries.
        /// </summary>
        IBoundClient<T> Count();

        /// <summary>
        /// The count (after Count()), else the first value of the first entry.
        /// </summary>
        Task<TResult> FindScalarAsync<TResult>();

        /// <summary>
        /// PATCH of the Set value to the entry with the given key (or the value's own Id).
        /// </summary>
        Task<T> UpdateEntryAsync();

        Task<TResult> ExecuteAsScalarAsync<TResult>(CancellationToken cancellationToken);

        Task<TResult[]> ExecuteAsArrayAsync<TResult>();
    }

    /// <summary>
    /// Sends OData v4 requests as JSON and returns entries as dictionaries (nested objects as
    /// dictionaries, arrays as lists). A non-success status throws WebRequestException (an HttpRequestException)
    /// holding the service's answer.
    /// </summary>
    public class ODataClient : IODataClient
    {
        private readonly ODataClientSettings _settings;

        public ODataClient(ODataClientSettings settings)
        {
            _settings = settings;
        }

        public IBoundClient<IDictionary<string, object>> For(string collectionName) => new BoundClient(this, collectionName);

        /// <summary>
        /// The collection name is the type's name as it stands in this stub; the library instead
        /// matches the name against the service metadata, so plural or differently cased set names
        /// also resolve there.
        /// </summary>
        public IBoundClient<T> For<T>(string collectionName = null) where T : class
            => new TypedBoundClient<T>(new BoundClient(this, collectionName ?? typeof(T).Name));

        public async Task<IDictionary<string, object>> FindEntryAsync(string commandText)
            => ToEntries(await SendAsync(HttpMethod.Get, commandText, null, CancellationToken.None).ConfigureAwait(false)).FirstOrDefault();

        public async Task<IEnumerable<IDictionary<string, object>>> FindEntriesAsync(string commandText)
            => ToEntries(await SendAsync(HttpMethod.Get, commandText, null, CancellationToken.None).ConfigureAwait(false));

        internal async Task<JToken> SendAsync(HttpMethod method, string relativeUri, object body, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(method, new Uri(_settings.BaseUri, relativeUri)))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                _settings.BeforeRequest?.Invoke(request);
                if (_settings.RequestTimeout > TimeSpan.Zero)
                {
                    client.Timeout = _settings.RequestTimeout;
                }

                using (var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new WebRequestException(response.StatusCode, content);
                    }
                    return string.IsNullOrWhiteSpace(content) ? null : JToken.Parse(content);
                }
            }
        }

        internal static IEnumerable<IDictionary<string, object>> ToEntries(JToken token)
        {
            var items = token is JObject o && o["value"] is JArray values ? values : token as JArray;
            if (items == null)
            {
                return token is JObject single ? new[] { ToEntry(single) } : new IDictionary<string, object>[0];
            }
            return items.OfType<JObject>().Select(ToEntry).ToArray();
        }

        /// <summary>
        /// Numbers come back as int (or long); a "Name@odata.type" annotation (full metadata) gives
        /// the property's own type, for example #Int16 gives a short.
        /// </summary>
        internal static IDictionary<string, object> ToEntry(JObject obj)
        {
            // Without an @odata.type annotation, numbers stay int or long here. The library
            // converts each property to the type its service metadata declares.
            var entry = obj.Properties().Where(p => !p.Name.Contains("@")).ToDictionary(p => p.Name, p => ToValue(p.Value));
            foreach (var annotation in obj.Properties().Where(p => p.Name.EndsWith("@odata.type", StringComparison.Ordinal)))
            {
                var name = annotation.Name.Substring(0, annotation.Name.Length - "@odata.type".Length);
                if (entry.TryGetValue(name, out var value) && value != null && EdmTypes.TryGetValue(((string)annotation.Value).TrimStart('#'), out var type))
                {
                    entry[name] = Convert.ChangeType(value, type);
                }
            }
            return entry;
        }

        private static readonly Dictionary<string, Type> EdmTypes = new Dictionary<string, Type>
        {
            { "Byte", typeof(byte) }, { "Int16", typeof(short) }, { "Int32", typeof(int) }, { "Int64", typeof(long) },
            { "Single", typeof(float) }, { "Double", typeof(double) }, { "Decimal", typeof(decimal) }
        };

        private static object ToValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ToEntry((JObject)token);
                case JTokenType.Array: return token.Select(ToValue).ToList();
                case JTokenType.Integer:
                    var l = token.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return ((JValue)token).Value;
            }
        }
    }

    internal sealed class BoundClient : IBoundClient<IDictionary<string, object>>
    {
        private readonly ODataClient _client;
        private readonly string _collection;
        private readonly List<string> _filters = new List<string>();
        private readonly List<string> _select = new List<string>();
        private readonly List<string> _expand = new List<string>();
        private bool _count;
        private object _key;
        private string _function;
        private string _action;
        private object _value;

        public BoundClient(ODataClient client, string collection)
        {
            _client = client;
            _collection = collection;
        }

        public IBoundClient<IDictionary<string, object>> Filter(string filter) { _filters.Add(filter); return this; }

        public IBoundClient<IDictionary<string, object>> Key(object key) { _key = key; return this; }

        public IBoundClient<IDictionary<string, object>> Function(string functionName) { _function = functionName; return this; }

        public IBoundClient<IDictionary<string, object>> Action(string actionName) { _action = actionName; return this; }

        public IBoundClient<IDictionary<string, object>> Set(object value) { _value = value; return this; }

        public IBoundClient<IDictionary<string, object>> Select(params string[] columns) { _select.AddRange(columns); return this; }

        public IBoundClient<IDictionary<string, object>> Filter(Expression<Func<IDictionary<string, object>, bool>> expression) => Filter(ExpressionFormatter.Format(expression));

        public IBoundClient<IDictionary<string, object>> Filter(ODataExpression expression) => Filter(expression.Filter);

        public IBoundClient<IDictionary<string, object>> Select(Expression<Func<IDictionary<string, object>, object>> expression) => Select(ExpressionFormatter.Members(expression));

        public IBoundClient<IDictionary<string, object>> Expand(params string[] associations) { _expand.AddRange(associations); return this; }

        public IBoundClient<IDictionary<string, object>> Expand(Expression<Func<IDictionary<string, object>, object>> expression) => Expand(ExpressionFormatter.Members(expression));

        public IBoundClient<IDictionary<string, object>> Count() { _count = true; return this; }

        public async Task<TResult> FindScalarAsync<TResult>()
        {
            if (_count)
            {
                return ToScalar<TResult>(await _client.SendAsync(HttpMethod.Get, QueryUri(top: false), null, CancellationToken.None).ConfigureAwait(false));
            }
            var entry = await FindEntryAsync().ConfigureAwait(false);
            var value = entry?.Values.FirstOrDefault();
            return value == null ? default(TResult) : JToken.FromObject(value).ToObject<TResult>();
        }

        public async Task<IDictionary<string, object>> UpdateEntryAsync()
        {
            var key = _key ?? (_value is IDictionary<string, object> values && values.TryGetValue("Id", out var id) ? id : _value?.GetType().GetProperty("Id")?.GetValue(_value));
            var path = _collection + KeySegment(key);
            var token = await _client.SendAsync(new HttpMethod("PATCH"), path, _value, CancellationToken.None).ConfigureAwait(false);
            // A service answering 204 No Content: the entry is read back.
            return token != null
                ? ODataClient.ToEntries(token).FirstOrDefault()
                : ODataClient.ToEntries(await _client.SendAsync(HttpMethod.Get, path, null, CancellationToken.None).ConfigureAwait(false)).FirstOrDefault();
        }

        public async Task<TResult> ExecuteAsScalarAsync<TResult>(CancellationToken cancellationToken)
            => ToScalar<TResult>(await ExecuteTokenAsync(cancellationToken).ConfigureAwait(false));

        public async Task<TResult[]> ExecuteAsArrayAsync<TResult>()
        {
            var token = await ExecuteTokenAsync(CancellationToken.None).ConfigureAwait(false);
            var items = token is JObject o && o["value"] is JArray values ? values : token as JArray;
            return items?.ToObject<TResult[]>() ?? (token == null || token.Type == JTokenType.Null ? null : new[] { token.ToObject<TResult>() });
        }

        private static TResult ToScalar<TResult>(JToken token)
        {
            var value = token is JObject o && o["value"] != null ? o["value"] : token;
            return value == null || value.Type == JTokenType.Null ? default(TResult) : value.ToObject<TResult>();
        }

        public Task<IDictionary<string, object>> InsertEntryAsync() => InsertEntryAsync(CancellationToken.None);

        public async Task<IDictionary<string, object>> ExecuteAsSingleAsync() => (await ExecuteAsEnumerableAsync().ConfigureAwait(false)).FirstOrDefault();

        /// <summary>
        /// A function or action answering a single value ({"value": x}) gives x converted to TResult.
        /// </summary>
        public Task<TResult> ExecuteAsScalarAsync<TResult>() => ExecuteAsScalarAsync<TResult>(CancellationToken.None);

        public async Task<IDictionary<string, object>> FindEntryAsync()
            => ODataClient.ToEntries(await _client.SendAsync(HttpMethod.Get, QueryUri(top: _key == null), null, CancellationToken.None).ConfigureAwait(false)).FirstOrDefault();

        public async Task<IEnumerable<IDictionary<string, object>>> FindEntriesAsync()
            => ODataClient.ToEntries(await _client.SendAsync(HttpMethod.Get, QueryUri(top: false), null, CancellationToken.None).ConfigureAwait(false));

        public async Task<IDictionary<string, object>> InsertEntryAsync(CancellationToken cancellationToken)
            => ODataClient.ToEntries(await _client.SendAsync(HttpMethod.Post, _collection, _value, cancellationToken).ConfigureAwait(false)).FirstOrDefault();

        public Task ExecuteAsync() => ExecuteAsEnumerableAsync();

        public async Task<IEnumerable<IDictionary<string, object>>> ExecuteAsEnumerableAsync()
            => ODataClient.ToEntries(await ExecuteTokenAsync(CancellationToken.None).ConfigureAwait(false));

        /// <summary>
        /// An action is posted to collection[(key)]/action with the Set value as its body; query options
        /// ($filter, $select, $expand) apply to what it answers.
        /// </summary>
        private Task<JToken> ExecuteTokenAsync(CancellationToken cancellationToken)
            => _action != null
                ? _client.SendAsync(HttpMethod.Post, QueryUri(top: false, action: _action), _value, cancellationToken)
                : _client.SendAsync(HttpMethod.Get, QueryUri(top: false), null, cancellationToken);

        private static string KeySegment(object key)
            => key == null ? string.Empty : key is string s ? $"('{Uri.EscapeDataString(s.Replace("'", "''"))}')" : $"({key})";

        private string QueryUri(bool top, string action = null)
        {
            var path = _collection + KeySegment(_key);
            if (action != null)
            {
                path += "/" + action;
            }
            else if (_count)
            {
                path += "/$count";
            }
            if (_function != null)
            {
                var args = _value == null ? string.Empty : string.Join(",", JObject.FromObject(_value).Properties()
                    .Select(p => p.Value.Type == JTokenType.String ? $"{p.Name}='{Uri.EscapeDataString(((string)p.Value).Replace("'", "''"))}'" : $"{p.Name}={p.Value}"));
                path += $"/{_function}({args})";
            }
            var query = new List<string>();
            if (_filters.Count > 0)
            {
                query.Add("$filter=" + Uri.EscapeDataString(string.Join(" and ", _filters.Select(f => $"({f})"))));
            }
            if (_select.Count > 0)
            {
                query.Add("$select=" + string.Join(",", _select));
            }
            if (_expand.Count > 0)
            {
                query.Add("$expand=" + string.Join(",", _expand));
            }
            if (top)
            {
                query.Add("$top=1");
            }
            return query.Count == 0 ? path : path + "?" + string.Join("&", query);
        }
    }

    /// <summary>
    /// Entries of a typed collection (named after the type unless given): read as dictionaries, then
    /// turned into T through their JSON form.
    /// </summary>
    internal sealed class TypedBoundClient<T> : IBoundClient<T> where T : class
    {
        private readonly IBoundClient<IDictionary<string, object>> _inner;

        public TypedBoundClient(IBoundClient<IDictionary<string, object>> inner)
        {
            _inner = inner;
        }

        public IBoundClient<T> Filter(string filter) { _inner.Filter(filter); return this; }

        public IBoundClient<T> Key(object key) { _inner.Key(key); return this; }

        public IBoundClient<T> Function(string functionName) { _inner.Function(functionName); return this; }

        public IBoundClient<T> Action(string actionName) { _inner.Action(actionName); return this; }

        public IBoundClient<T> Set(object value) { _inner.Set(value); return this; }

        public IBoundClient<T> Select(params string[] columns) { _inner.Select(columns); return this; }

        public async Task<T> FindEntryAsync() => ToT(await _inner.FindEntryAsync().ConfigureAwait(false));

        public async Task<IEnumerable<T>> FindEntriesAsync() => (await _inner.FindEntriesAsync().ConfigureAwait(false)).Select(ToT).ToArray();

        public async Task<T> InsertEntryAsync(CancellationToken cancellationToken) => ToT(await _inner.InsertEntryAsync(cancellationToken).ConfigureAwait(false));

        public Task<T> InsertEntryAsync() => InsertEntryAsync(CancellationToken.None);

        public Task ExecuteAsync() => _inner.ExecuteAsync();

        public async Task<IEnumerable<T>> ExecuteAsEnumerableAsync() => (await _inner.ExecuteAsEnumerableAsync().ConfigureAwait(false)).Select(ToT).ToArray();

        public async Task<T> ExecuteAsSingleAsync() => ToT(await _inner.ExecuteAsSingleAsync().ConfigureAwait(false));

        public Task<TResult> ExecuteAsScalarAsync<TResult>() => _inner.ExecuteAsScalarAsync<TResult>();

        public IBoundClient<T> Filter(Expression<Func<T, bool>> expression) => Filter(ExpressionFormatter.Format(expression));

        public IBoundClient<T> Filter(ODataExpression expression) => Filter(expression.Filter);

        public IBoundClient<T> Select(Expression<Func<T, object>> expression) => Select(ExpressionFormatter.Members(expression));

        public IBoundClient<T> Expand(params string[] associations) { _inner.Expand(associations); return this; }

        public IBoundClient<T> Expand(Expression<Func<T, object>> expression) => Expand(ExpressionFormatter.Members(expression));

        public IBoundClient<T> Count() { _inner.Count(); return this; }

        public Task<TResult> FindScalarAsync<TResult>() => _inner.FindScalarAsync<TResult>();

        public async Task<T> UpdateEntryAsync() => ToT(await _inner.UpdateEntryAsync().ConfigureAwait(false));

        public Task<TResult> ExecuteAsScalarAsync<TResult>(CancellationToken cancellationToken) => _inner.ExecuteAsScalarAsync<TResult>(cancellationToken);

        public Task<TResult[]> ExecuteAsArrayAsync<TResult>() => _inner.ExecuteAsArrayAsync<TResult>();

        private static T ToT(IDictionary<string, object> entry) => entry == null ? null : JObject.FromObject(entry).ToObject<T>();
    }
}

// Stand-in for Microsoft.AspNet.SignalR.Core (not the real library): the connections of one application, their
// groups and users, and the hub contexts that send hub invocations to them.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR.Hubs;
    using Microsoft.AspNet.SignalR.Tracing;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// One client connection: its user, query string, hubs, and the messages not yet fetched by a poll.
    /// </summary>
    internal sealed class HubConnectionState
    {
        private readonly List<KeyValuePair<long, JToken>> _messages = new List<KeyValuePair<long, JToken>>();
        private TaskCompletionSource<bool> _signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        private long _lastId;

        public HubConnectionState(string id, string[] hubs)
        {
            Id = id;
            Hubs = hubs;
            LastActive = DateTime.UtcNow;
        }

        public string Id { get; }

        public string[] Hubs { get; }

        public IPrincipal User { get; set; }

        public IDictionary<string, string> Query { get; set; } = new Dictionary<string, string>();

        public string UserId { get; set; }

        public int ActivePolls;

        public DateTime LastActive { get; set; }

        public bool Closed { get; private set; }

        public long LastId
        {
            get
            {
                lock (_messages)
                {
                    return _lastId;
                }
            }
        }

        public bool HasHub(string hub) => Hubs.Contains(hub, StringComparer.OrdinalIgnoreCase);

        public void Enqueue(JToken message)
        {
            TaskCompletionSource<bool> signal;
            lock (_messages)
            {
                _messages.Add(new KeyValuePair<long, JToken>(++_lastId, message));
                if (_messages.Count > 1000)
                {
                    _messages.RemoveAt(0);
                }

                signal = _signal;
                _signal = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            signal.TrySetResult(true);
        }

        public void Close()
        {
            TaskCompletionSource<bool> signal;
            lock (_messages)
            {
                Closed = true;
                signal = _signal;
            }

            signal.TrySetResult(false);
        }

        /// <summary>
        /// The messages after <paramref name="after"/>, waiting up to <paramref name="timeout"/> for one.
        /// </summary>
        public async Task<KeyValuePair<long, JToken[]>> ReceiveAsync(long after, TimeSpan timeout, CancellationToken cancellationToken)
        {
            var until = DateTime.UtcNow + timeout;
            while (true)
            {
                Task wait;
                lock (_messages)
                {
                    var pending = _messages.Where(m => m.Key > after).Select(m => m.Value).ToArray();
                    _messages.RemoveAll(m => m.Key <= after);
                    if (pending.Length > 0 || Closed || DateTime.UtcNow >= until || cancellationToken.IsCancellationRequested)
                    {
                        return new KeyValuePair<long, JToken[]>(_lastId, pending);
                    }

                    wait = _signal.Task;
                }

                var remaining = until - DateTime.UtcNow;
                await Task.WhenAny(wait, Task.Delay(remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero, cancellationToken)).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// The connections of one application, by id, with their groups. A connection that has not polled for the
    /// disconnect timeout is dropped, as a client gone without a word.
    /// </summary>
    internal sealed class ConnectionStore : IDisposable
    {
        private readonly ConcurrentDictionary<string, HubConnectionState> _connections = new ConcurrentDictionary<string, HubConnectionState>();
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> _groups = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>(StringComparer.OrdinalIgnoreCase);
        private readonly Timer _timeouts;

        public ConnectionStore(IDependencyResolver resolver)
        {
            Resolver = resolver;
            _timeouts = new Timer(_ => DropTimedOut(), null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        }

        public IDependencyResolver Resolver { get; }

        public TimeSpan DisconnectTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Runs a hub's OnDisconnected for a dropped connection; set by the dispatcher.
        /// </summary>
        public Func<HubConnectionState, bool, Task> Disconnected { get; set; }

        public JsonSerializer Serializer { get; } = JsonSerializer.Create(new JsonSerializerSettings());

        public HubConnectionState Get(string connectionId)
            => connectionId != null && _connections.TryGetValue(connectionId, out var state) ? state : null;

        public void Add(HubConnectionState state) => _connections[state.Id] = state;

        public HubConnectionState Remove(string connectionId)
        {
            if (!_connections.TryRemove(connectionId, out var state))
            {
                return null;
            }

            foreach (var group in _groups.Values)
            {
                group.TryRemove(connectionId, out _);
            }

            state.Close();
            return state;
        }

        public void AddToGroup(string hub, string connectionId, string groupName)
            => _groups.GetOrAdd(hub + "." + groupName, _ => new ConcurrentDictionary<string, bool>())[connectionId] = true;

        public void RemoveFromGroup(string hub, string connectionId, string groupName)
        {
            if (_groups.TryGetValue(hub + "." + groupName, out var group))
            {
                group.TryRemove(connectionId, out _);
            }
        }

        public IEnumerable<HubConnectionState> All(string hub) => _connections.Values.Where(c => c.HasHub(hub));

        public IEnumerable<HubConnectionState> Group(string hub, string groupName, string[] exclude)
            => _groups.TryGetValue(hub + "." + groupName, out var group)
                ? group.Keys.Except(exclude ?? new string[0]).Select(Get).Where(c => c != null)
                : Enumerable.Empty<HubConnectionState>();

        public IEnumerable<HubConnectionState> User(string hub, string userId)
            => All(hub).Where(c => c.UserId != null && string.Equals(c.UserId, userId, StringComparison.Ordinal));

        /// <summary>
        /// Queues the invocation of the client method on each connection, as the client reads it: hub, method, arguments.
        /// </summary>
        public void Send(string hub, IEnumerable<HubConnectionState> connections, string method, object[] args)
        {
            var message = new JObject
            {
                ["H"] = hub,
                ["M"] = method,
                ["A"] = JArray.FromObject(args ?? new object[0], Serializer),
            };
            foreach (var connection in connections.ToList())
            {
                connection.Enqueue(message);
            }

            Resolver.Resolve<ITraceManager>()["SignalR.HubDispatcher"].TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Invoking {0}.{1} on {2} connection(s)", hub, method, connections.Count());
        }

        private void DropTimedOut()
        {
            var limit = DateTime.UtcNow - DisconnectTimeout;
            foreach (var state in _connections.Values.Where(c => Volatile.Read(ref c.ActivePolls) == 0 && c.LastActive < limit).ToList())
            {
                if (Remove(state.Id) != null)
                {
                    Disconnected?.Invoke(state, false);
                }
            }
        }

        public void Dispose()
        {
            _timeouts.Dispose();
            foreach (var state in _connections.Values)
            {
                state.Close();
            }
        }
    }

    internal sealed class GroupManager : IGroupManager
    {
        private readonly ConnectionStore _connections;
        private readonly string _hub;

        public GroupManager(ConnectionStore connections, string hub)
        {
            _connections = connections;
            _hub = hub;
        }

        public Task Add(string connectionId, string groupName)
        {
            // Null or empty group names and connection ids are accepted here, whereas SignalR
            // throws an ArgumentException for them.
            _connections.AddToGroup(_hub, connectionId, groupName);
            return Task.CompletedTask;
        }

        public Task Remove(string connectionId, string groupName)
        {
            _connections.RemoveFromGroup(_hub, connectionId, groupName);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Clients of a hub, reached through the client interface <typeparamref name="T"/>: each call of one of its
    /// methods is sent to the chosen connections.
    /// </summary>
    internal sealed class HubConnectionContext<T> : IHubConnectionContext<T>
    {
        private readonly ConnectionStore _connections;
        private readonly string _hub;

        public HubConnectionContext(ConnectionStore connections, string hub)
        {
            _connections = connections;
            _hub = hub;
        }

        public T All => Proxy(() => _connections.All(_hub));

        /// <summary>
        /// A null or unknown connection id gives a proxy that reaches no one in this stub, whereas
        /// SignalR throws an ArgumentException for a null or empty id.
        /// </summary>
        public T Client(string connectionId) => Proxy(() => new[] { _connections.Get(connectionId) }.Where(c => c != null));

        public T Group(string groupName, params string[] excludeConnectionIds) => Proxy(() => _connections.Group(_hub, groupName, excludeConnectionIds));

        /// <summary>
        /// A null user id reaches no connection here, whereas SignalR throws an
        /// ArgumentNullException for it.
        /// </summary>
        public T User(string userId) => Proxy(() => _connections.User(_hub, userId));

        private T Proxy(Func<IEnumerable<HubConnectionState>> targets)
            => (T)new ClientProxy(typeof(T), _connections, _hub, targets).GetTransparentProxy();

        private sealed class ClientProxy : RealProxy
        {
            private readonly ConnectionStore _connections;
            private readonly string _hub;
            private readonly Func<IEnumerable<HubConnectionState>> _targets;

            public ClientProxy(Type type, ConnectionStore connections, string hub, Func<IEnumerable<HubConnectionState>> targets)
                : base(type)
            {
                _connections = connections;
                _hub = hub;
                _targets = targets;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                _connections.Send(_hub, _targets(), call.MethodName, call.Args);
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                // Any return type is accepted, and a non-Task method returns null. SignalR refuses
                // to build the proxy unless every client method returns Task. Its Task also
                // finishes when the message is published, not at once as here.
                return new ReturnMessage(typeof(Task).IsAssignableFrom(returnType) ? Task.CompletedTask : null, null, 0, call.LogicalCallContext, call);
            }
        }
    }

    internal sealed class HubContext<T> : IHubContext<T>
    {
        public HubContext(ConnectionStore connections, string hub)
        {
            Clients = new HubConnectionContext<T>(connections, hub);
            Groups = new GroupManager(connections, hub);
        }

        public IHubConnectionContext<T> Clients { get; }

        public IGroupManager Groups { get; }
    }
}

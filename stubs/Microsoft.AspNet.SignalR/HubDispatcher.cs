// Stand-in for Microsoft.AspNet.SignalR.Core's hub dispatcher (not the real library): the SignalR 2 protocol
// over long polling, as the Microsoft.AspNet.SignalR.Client package speaks it (negotiate, connect, start, poll,
// reconnect, send, abort). Other transports are refused, so the client falls back to long polling.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.Text;
    using System.Threading.Tasks;
    using Microsoft.AspNet.SignalR.Hubs;
    using Microsoft.AspNet.SignalR.Tracing;
    using Microsoft.Owin;
    using Newtonsoft.Json.Linq;

    internal sealed class HubDispatcherMiddleware : OwinMiddleware
    {
        private static readonly Lazy<Dictionary<string, Type>> HubTypes = new Lazy<Dictionary<string, Type>>(FindHubs);
        private static readonly TimeSpan ConnectionTimeout = TimeSpan.FromSeconds(110);

        private readonly string _path;
        private readonly HubConfiguration _configuration;
        private readonly IDependencyResolver _resolver;
        private readonly ConnectionStore _connections;
        private readonly TraceSource _trace;

        public HubDispatcherMiddleware(OwinMiddleware next, string path, HubConfiguration configuration)
            : base(next)
        {
            _path = "/" + path.Trim('/');
            _configuration = configuration ?? new HubConfiguration();
            _resolver = _configuration.Resolver ?? (_configuration.Resolver = new DefaultDependencyResolver());
            _connections = _resolver.Resolve<ConnectionStore>();
            _connections.Disconnected = (state, stopCalled) => RunLifecycleAsync(state, hub => hub.OnDisconnected(stopCalled));
            _trace = _resolver.Resolve<ITraceManager>()["SignalR.HubDispatcher"];
        }

        public override async Task Invoke(IOwinContext context)
        {
            var path = context.Request.Path.Value ?? string.Empty;
            if (!path.StartsWith(_path, StringComparison.OrdinalIgnoreCase) || (path.Length > _path.Length && path[_path.Length] != '/'))
            {
                await Next.Invoke(context).ConfigureAwait(false);
                return;
            }

            var form = string.Equals(context.Request.Method, "POST", StringComparison.OrdinalIgnoreCase) && context.Request.Body != null
                ? ParseForm(await new StreamReader(context.Request.Body, Encoding.UTF8).ReadToEndAsync().ConfigureAwait(false))
                : new Dictionary<string, string>();
            string Param(string name) => context.Request.Query.Get(name) ?? (form.TryGetValue(name, out var value) ? value : null);

            var rest = path.Substring(_path.Length).Trim('/');
            var operation = rest.Substring(rest.LastIndexOf('/') + 1).ToLowerInvariant(); // the last segment, whatever comes before it (the client's default "/signalr")
            if (operation == "negotiate")
            {
                await NegotiateAsync(context, Param).ConfigureAwait(false);
                return;
            }

            if (operation != "connect" && operation != "reconnect" && operation != "poll" && operation != "start" && operation != "send" && operation != "abort")
            {
                await WriteAsync(context, 400, "Protocol error: Unknown transport.").ConfigureAwait(false);
                return;
            }

            if (!string.Equals(Param("transport"), "longPolling", StringComparison.OrdinalIgnoreCase))
            {
                await WriteAsync(context, 400, "Protocol error: Unknown transport.").ConfigureAwait(false);
                return;
            }

            var token = Param("connectionToken") ?? string.Empty;
            var separator = token.IndexOf(':');
            var connectionId = separator < 0 ? token : token.Substring(0, separator);
            if (connectionId.Length == 0 || separator < 0 || token.Substring(separator + 1) != UserName(context.Request.User))
            {
                await WriteAsync(context, 403, "Unrecognized user identity. The user identity cannot change during an active SignalR connection.").ConfigureAwait(false);
                return;
            }

            var hubs = HubNames(Param("connectionData"));
            if (hubs == null || !Authorized(hubs, context.Request.User))
            {
                await WriteAsync(context, 403, "Forbidden").ConfigureAwait(false);
                return;
            }

            var state = _connections.Get(connectionId);
            switch (operation)
            {
                case "connect":
                    state = Open(context, connectionId, hubs);
                    _trace.TraceInformation("Connection {0} connected", connectionId);
                    await RunLifecycleAsync(state, hub => hub.OnConnected()).ConfigureAwait(false);
                    await WriteJsonAsync(context, new JObject { ["C"] = state.LastId.ToString(), ["S"] = 1, ["M"] = new JArray() }).ConfigureAwait(false);
                    return;
                case "start":
                    await WriteJsonAsync(context, new JObject { ["Response"] = "started" }).ConfigureAwait(false);
                    return;
                case "abort":
                    if (_connections.Remove(connectionId) is HubConnectionState aborted)
                    {
                        _trace.TraceInformation("Connection {0} aborted", connectionId);
                        await RunLifecycleAsync(aborted, hub => hub.OnDisconnected(true)).ConfigureAwait(false);
                    }

                    await WriteAsync(context, 200, string.Empty).ConfigureAwait(false);
                    return;
                case "send":
                    if (state == null)
                    {
                        await WriteAsync(context, 400, "The connection is not connected.").ConfigureAwait(false);
                        return;
                    }

                    Refresh(state, context);
                    await WriteJsonAsync(context, await InvokeAsync(state, Param("data")).ConfigureAwait(false)).ConfigureAwait(false);
                    return;
            }

            // poll and reconnect; a connection that was dropped meanwhile comes back as reconnected.
            if (state == null || operation == "reconnect")
            {
                state = state ?? Open(context, connectionId, hubs);
                _trace.TraceInformation("Connection {0} reconnected", connectionId);
                await RunLifecycleAsync(state, hub => hub.OnReconnected()).ConfigureAwait(false);
            }

            Refresh(state, context);
            long.TryParse(Param("messageId"), out var after);
            System.Threading.Interlocked.Increment(ref state.ActivePolls);
            try
            {
                var received = await state.ReceiveAsync(after, ConnectionTimeout, context.Request.CallCancelled).ConfigureAwait(false);
                var response = new JObject { ["C"] = received.Key.ToString(), ["M"] = new JArray(received.Value) };
                if (state.Closed)
                {
                    response["D"] = 1;
                }

                await WriteJsonAsync(context, response).ConfigureAwait(false);
            }
            finally
            {
                state.LastActive = DateTime.UtcNow;
                System.Threading.Interlocked.Decrement(ref state.ActivePolls);
            }
        }

        private Task NegotiateAsync(IOwinContext context, Func<string, string> param)
        {
            var hubs = HubNames(param("connectionData"));
            if (hubs == null || !Authorized(hubs, context.Request.User))
            {
                return WriteAsync(context, 403, "Forbidden");
            }

            var connectionId = Guid.NewGuid().ToString("D");
            // KeepAliveTimeout is null, so the client watches for no keep-alive. SignalR sends one
            // and announces 20 seconds by default. The token here is the plain id and user name;
            // SignalR sends it protected by its IProtectedData service.
            return WriteJsonAsync(context, new JObject
            {
                ["Url"] = context.Request.PathBase.Value + _path,
                ["ConnectionToken"] = connectionId + ":" + UserName(context.Request.User),
                ["ConnectionId"] = connectionId,
                ["KeepAliveTimeout"] = null,
                ["DisconnectTimeout"] = _connections.DisconnectTimeout.TotalSeconds,
                ["ConnectionTimeout"] = ConnectionTimeout.TotalSeconds,
                ["TryWebSockets"] = false,
                ["ProtocolVersion"] = param("clientProtocol") ?? "1.5",
                ["TransportConnectTimeout"] = 5.0,
                ["LongPollDelay"] = 0.0,
            });
        }

        private HubConnectionState Open(IOwinContext context, string connectionId, string[] hubs)
        {
            var state = new HubConnectionState(connectionId, hubs);
            Refresh(state, context);
            state.UserId = _resolver.Resolve<IUserIdProvider>()?.GetUserId(new ConnectionRequest(state));
            _connections.Add(state);
            return state;
        }

        private static void Refresh(HubConnectionState state, IOwinContext context)
        {
            state.User = context.Request.User;
            state.Query = context.Request.Query.ToDictionary(q => q.Key, q => string.Join(",", q.Value), StringComparer.OrdinalIgnoreCase);
            state.LastActive = DateTime.UtcNow;
        }

        /// <summary>
        /// Runs a hub method sent by the client: {"I": id, "H": hub, "M": method, "A": arguments}; answers with its
        /// result ("R") or error ("E") under the same id.
        /// </summary>
        private async Task<JObject> InvokeAsync(HubConnectionState state, string data)
        {
            var invocation = JObject.Parse(data ?? "{}");
            // Caller state ("S") is neither read nor sent back, unlike SignalR, where the caller's
            // state round-trips with each invocation.
            var result = new JObject { ["I"] = invocation.Value<string>("I") };
            var hubName = invocation.Value<string>("H");
            var methodName = invocation.Value<string>("M");
            var args = invocation["A"] as JArray ?? new JArray();
            if (hubName == null || !HubTypes.Value.TryGetValue(hubName, out var hubType) || !state.HasHub(hubName))
            {
                result["E"] = "'" + hubName + "' Hub could not be resolved.";
                return result;
            }

            var method = hubType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.DeclaringType != typeof(Hub) && m.DeclaringType != typeof(object) && !m.IsSpecialName)
                .FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Count);
            if (method == null)
            {
                result["E"] = "'" + methodName + "' method could not be resolved on hub '" + hubName + "'.";
                return result;
            }

            var values = method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType, _connections.Serializer)).ToArray();
            var hub = Activate(hubType, state);
            try
            {
                var returned = method.Invoke(hub, values);
                if (returned is Task task)
                {
                    await task.ConfigureAwait(false);
                    returned = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                }

                if (method.ReturnType != typeof(void) && method.ReturnType != typeof(Task))
                {
                    result["R"] = returned == null ? JValue.CreateNull() : JToken.FromObject(returned, _connections.Serializer);
                }
            }
            catch (Exception exception)
            {
                var error = exception is TargetInvocationException && exception.InnerException != null ? exception.InnerException : exception;
                _trace.TraceEvent(TraceEventType.Error, 0, "Error invoking {0}.{1}: {2}", hubName, methodName, error);
                // Of the hub pipeline only OnIncomingError runs. SignalR runs every registered
                // module around each invocation, connect, reconnect and disconnect.
                _resolver.Resolve<IHubPipelineInvoker>()?.OnIncomingError(new ExceptionContext(error), new HubIncomingInvokerContext(hub, method.Name, values));
                result["E"] = _configuration.EnableDetailedErrors ? error.Message : "There was an error invoking Hub method '" + hubName + "." + methodName + "'.";
            }
            finally
            {
                hub.Dispose();
            }

            return result;
        }

        private async Task RunLifecycleAsync(HubConnectionState state, Func<IHub, Task> step)
        {
            foreach (var name in state.Hubs)
            {
                if (!HubTypes.Value.TryGetValue(name, out var hubType))
                {
                    continue;
                }

                var hub = Activate(hubType, state);
                try
                {
                    await step(hub).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    _trace.TraceEvent(TraceEventType.Error, 0, "Error in {0} for connection {1}: {2}", name, state.Id, exception);
                }
                finally
                {
                    hub.Dispose();
                }
            }
        }

        private IHub Activate(Type hubType, HubConnectionState state)
        {
            var hub = (IHub)(_resolver.Resolve(hubType) ?? Activator.CreateInstance(hubType));
            hub.Context = new HubCallerContext(new ConnectionRequest(state), state.Id);
            hub.Groups = new GroupManager(_connections, hubType.Name);
            var clients = hubType.GetProperty("Clients");
            if (clients != null && clients.PropertyType.IsGenericType && clients.PropertyType.GetGenericTypeDefinition() == typeof(IHubConnectionContext<>))
            {
                clients.SetValue(hub, Activator.CreateInstance(typeof(HubConnectionContext<>).MakeGenericType(clients.PropertyType.GetGenericArguments()), _connections, hubType.Name));
            }

            return hub;
        }

        /// <summary>
        /// Only attributes on the hub class are checked. An [Authorize] on a hub method is ignored
        /// here, whereas SignalR refuses that invocation.
        /// </summary>
        private static bool Authorized(IEnumerable<string> hubs, IPrincipal user)
            => hubs.All(name => HubTypes.Value.TryGetValue(name, out var type)
                && type.GetCustomAttributes<AuthorizeAttribute>(true).All(a => a.UserAuthorized(user)));

        /// <summary>
        /// The hub names of the client's connection data, [{"name": "hub"}, ...]; null when it names none.
        /// </summary>
        private static string[] HubNames(string connectionData)
        {
            try
            {
                var names = JArray.Parse(connectionData ?? "[]").OfType<JObject>()
                    .Select(o => (string)o.GetValue("name", StringComparison.OrdinalIgnoreCase)).Where(n => n != null).ToArray();
                return names.Length == 0 ? null : names;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }

        private static string UserName(IPrincipal user) => user?.Identity?.IsAuthenticated == true ? user.Identity.Name ?? string.Empty : string.Empty;

        private static Dictionary<string, Type> FindHubs()
        {
            var hubs = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetExportedTypes();
                }
                catch (Exception)
                {
                    continue;
                }

                foreach (var type in types.Where(t => typeof(IHub).IsAssignableFrom(t) && !t.IsAbstract && t.IsClass))
                {
                    // Hubs are keyed by class name, so [HubName] is ignored and a later class with
                    // the same name replaces an earlier one; SignalR names hubs by that attribute.
                    hubs[type.Name] = type;
                }
            }

            return hubs;
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var key = Uri.UnescapeDataString((index < 0 ? pair : pair.Substring(0, index)).Replace('+', ' '));
                values[key] = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
            }

            return values;
        }

        private static Task WriteJsonAsync(IOwinContext context, JObject value) => WriteAsync(context, 200, value.ToString(Newtonsoft.Json.Formatting.None), "application/json; charset=UTF-8");

        private static async Task WriteAsync(IOwinContext context, int status, string body, string contentType = "text/plain; charset=UTF-8")
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength = bytes.Length;
            await context.Response.Body.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
        }

        /// <summary>
        /// The request of a connection as a hub sees it: the user and query string of its latest request.
        /// </summary>
        private sealed class ConnectionRequest : IRequest, INameValueCollection
        {
            private readonly HubConnectionState _state;

            public ConnectionRequest(HubConnectionState state)
            {
                _state = state;
            }

            public IPrincipal User => _state.User;

            public INameValueCollection QueryString => this;

            public string this[string key] => _state.Query.TryGetValue(key, out var value) ? value : null;
        }
    }
}

namespace Owin
{
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Infrastructure;

    public static class OwinExtensions
    {
        /// <summary>
        /// Serves the hubs under <paramref name="path"/> of the application.
        /// </summary>
        public static IAppBuilder MapSignalR(this IAppBuilder builder, string path, HubConfiguration configuration)
            => builder.Use(typeof(HubDispatcherMiddleware), path, configuration);
    }
}

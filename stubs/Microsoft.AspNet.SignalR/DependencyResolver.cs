// Stand-in for Microsoft.AspNet.SignalR.Core's dependency resolver and configuration (not the real library).
namespace Microsoft.AspNet.SignalR
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNet.SignalR.Hubs;
    using Microsoft.AspNet.SignalR.Infrastructure;
    using Microsoft.AspNet.SignalR.Tracing;

    public interface IDependencyResolver : IDisposable
    {
        object GetService(Type serviceType);

        IEnumerable<object> GetServices(Type serviceType);

        void Register(Type serviceType, Func<object> activator);

        void Register(Type serviceType, IEnumerable<Func<object>> activators);
    }

    /// <summary>
    /// Holds the SignalR services of one application (connection manager, hub pipeline, trace manager, user id
    /// provider and the connections themselves), each made once on first use; a registration replaces the default.
    /// </summary>
    public class DefaultDependencyResolver : IDependencyResolver
    {
        private readonly ConcurrentDictionary<Type, IList<Func<object>>> _resolvers = new ConcurrentDictionary<Type, IList<Func<object>>>();

        public DefaultDependencyResolver()
        {
            var connections = new Lazy<ConnectionStore>(() => new ConnectionStore(this));
            var connectionManager = new Lazy<ConnectionManager>(() => new ConnectionManager(connections.Value));
            var pipeline = new Lazy<HubPipeline>(() => new HubPipeline());
            var traceManager = new Lazy<TraceManager>(() => new TraceManager());
            var userIdProvider = new Lazy<PrincipalUserIdProvider>(() => new PrincipalUserIdProvider());
            Register(typeof(ConnectionStore), () => connections.Value);
            Register(typeof(IConnectionManager), () => connectionManager.Value);
            Register(typeof(IHubPipeline), () => pipeline.Value);
            Register(typeof(IHubPipelineInvoker), () => pipeline.Value);
            Register(typeof(ITraceManager), () => traceManager.Value);
            Register(typeof(IUserIdProvider), () => userIdProvider.Value);
        }

        public virtual object GetService(Type serviceType)
            => _resolvers.TryGetValue(serviceType, out var activators) ? activators.Last()() : null;

        public virtual IEnumerable<object> GetServices(Type serviceType)
            => _resolvers.TryGetValue(serviceType, out var activators) ? activators.Select(a => a()).ToList() : null;

        public virtual void Register(Type serviceType, Func<object> activator)
            => _resolvers[serviceType] = new List<Func<object>> { activator };

        public virtual void Register(Type serviceType, IEnumerable<Func<object>> activators)
            => _resolvers[serviceType] = activators.ToList();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _resolvers.TryGetValue(typeof(ConnectionStore), out var store))
            {
                ((ConnectionStore)store.Last()()).Dispose();
            }
        }
    }

    public static class DependencyResolverExtensions
    {
        public static T Resolve<T>(this IDependencyResolver resolver) => (T)resolver.GetService(typeof(T));

        public static object Resolve(this IDependencyResolver resolver, Type type) => resolver.GetService(type);
    }

    public class HubConfiguration
    {
        public IDependencyResolver Resolver { get; set; }

        public bool EnableDetailedErrors { get; set; }

        public bool EnableJavaScriptProxies { get; set; } = true;
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    using Microsoft.AspNet.SignalR.Hubs;

    public interface IConnectionManager
    {
        IHubContext<TClient> GetHubContext<THub, TClient>() where THub : IHub where TClient : class;
    }

    internal sealed class ConnectionManager : IConnectionManager
    {
        private readonly ConnectionStore _connections;

        public ConnectionManager(ConnectionStore connections)
        {
            _connections = connections;
        }

        public IHubContext<TClient> GetHubContext<THub, TClient>() where THub : IHub where TClient : class
            => new HubContext<TClient>(_connections, typeof(THub).Name);
    }
}

namespace Microsoft.AspNet.SignalR.Tracing
{
    using System.Collections.Concurrent;
    using System.Diagnostics;

    public interface ITraceManager
    {
        SourceSwitch Switch { get; }

        TraceSource this[string name] { get; }
    }

    /// <summary>
    /// One trace source a name, all on one switch.
    /// </summary>
    internal sealed class TraceManager : ITraceManager
    {
        private readonly ConcurrentDictionary<string, TraceSource> _sources = new ConcurrentDictionary<string, TraceSource>();

        public SourceSwitch Switch { get; } = new SourceSwitch("SignalRSwitch") { Level = SourceLevels.Off };

        public TraceSource this[string name] => _sources.GetOrAdd(name, n => new TraceSource(n) { Switch = Switch });
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Autofac.Core.Lifetime;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;
using Microsoft.AspNet.SignalR.Tracing;

namespace Eldatix.TorvaNia.Infrastructure.Notifications
{
    /// <summary>
    /// Builds a notification server's container: what the subclass registers, plus the SignalR connection
    /// manager, so controllers can reach the hubs' clients. The container's SignalR resolver makes hubs from the
    /// container and the other SignalR services itself.
    /// </summary>
    public abstract class NotificationsContainerBuilder
    {
        public NotificationsContainer Build()
        {
            var resolver = new NotificationsDependencyResolver();
            var builder = new ContainerBuilder();
            builder.Register(context => resolver.GetDefaultService<IConnectionManager>()).As<IConnectionManager>().ExternallyOwned();

            ComposeContainer(builder);

            var container = new NotificationsContainer(builder.Build().ComponentRegistry, resolver);
            resolver.Scope = container;
            return container;
        }

        protected abstract void ComposeContainer(ContainerBuilder builder);
    }

    /// <summary>
    /// The root scope of a notification server's registrations, with its SignalR resolver and the services of it
    /// that the start configures.
    /// </summary>
    public sealed class NotificationsContainer : LifetimeScope
    {
        internal NotificationsContainer(IComponentRegistry registry, NotificationsDependencyResolver resolver)
            : base(registry)
        {
            DependencyResolver = resolver;
        }

        public IDependencyResolver DependencyResolver { get; }

        public IHubPipeline HubPipeline => DependencyResolver.Resolve<IHubPipeline>();

        public ITraceManager TraceManager => DependencyResolver.Resolve<ITraceManager>();
    }

    /// <summary>
    /// SignalR services from the container first, then SignalR's own.
    /// </summary>
    internal sealed class NotificationsDependencyResolver : DefaultDependencyResolver
    {
        public ILifetimeScope Scope { get; set; }

        public T GetDefaultService<T>() => (T)base.GetService(typeof(T));

        public override object GetService(Type serviceType)
            => Scope?.ResolveOptional(serviceType) ?? base.GetService(serviceType);

        public override IEnumerable<object> GetServices(Type serviceType)
        {
            var own = Scope != null && Scope.IsRegistered(serviceType)
                ? ((IEnumerable<object>)Scope.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType))).ToList()
                : new List<object>();
            return own.Concat(base.GetServices(serviceType) ?? Enumerable.Empty<object>());
        }
    }

    public static class HubRegistrationExtensions
    {
        /// <summary>
        /// Registers each hub of the assemblies, a new one each call; the dispatcher disposes it.
        /// </summary>
        public static void RegisterHubs(this ContainerBuilder builder, params Assembly[] assemblies)
        {
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => typeof(IHub).IsAssignableFrom(t) && !t.IsAbstract)
                .AsSelf()
                .ExternallyOwned();
        }
    }
}

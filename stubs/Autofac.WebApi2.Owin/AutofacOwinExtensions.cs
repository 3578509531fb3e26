// Stand-in for Autofac.WebApi2.Owin and Autofac.Owin (not the real libraries).
namespace Owin
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Hosting;
    using Autofac;
    using Autofac.Integration.WebApi;

    public static class AutofacWebApiAppBuilderExtensions
    {
        /// <summary>
        /// Lets Web API use the lifetime scope an earlier OWIN middleware put in the request's environment
        /// ("autofac:OwinLifetimeScope"); without one, Web API begins its scope from the dependency resolver.
        /// </summary>
        public static IAppBuilder UseAutofacWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (!configuration.MessageHandlers.OfType<DependencyScopeHandler>().Any())
            {
                configuration.MessageHandlers.Insert(0, new DependencyScopeHandler());
            }

            return app;
        }

        /// <summary>
        /// Disposes the container when the host signals "host.OnAppDisposing".
        /// </summary>
        public static IAppBuilder DisposeContainerOnAppDisposing(this IAppBuilder app, IContainer container)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            if (app.Properties.TryGetValue("host.OnAppDisposing", out var value) && value is CancellationToken token && token.CanBeCanceled)
            {
                token.Register(container.Dispose);
            }

            return app;
        }

        private sealed class DependencyScopeHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var lifetimeScope = request.GetOwinContext()?.Get<ILifetimeScope>("autofac:OwinLifetimeScope");
                if (lifetimeScope != null)
                {
                    request.Properties[HttpPropertyKeys.DependencyScope] = new AutofacWebApiDependencyScope(lifetimeScope);
                }

                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
